/*
 * Drives one map NPC's on-screen object. SetupGameObject loads the NPC record by ID and places the
 * sprite, and for animated NPCs it also cuts walking and standing frames from the sprite sheet.
 * Move writes the destination tile into the NPC record and the tilemap at once, and Update then
 * slides the sprite there frame by frame and reports to GameState when it arrives.
 * ActivateLineOfSight turns toward the player, walks to the adjacent tile and starts the NPC's
 * event. SetupGameObject has to run first, since most members read the NPC record it loads.
 */
using UnityEngine;

public class NPCGameObject : MonoBehaviour
{
	/// <summary>
	/// NPC record loaded in SetupGameObject; FacingDirection reads and writes straight through it.
	/// </summary>
	NPC _npc;
	/// <summary>
	/// Velocity in world units per second for the current move; Update multiplies it by
	/// Time.deltaTime.
	/// </summary>
	Vector3 _movementEachFrame;
	float _movementSpeed;
	/// <summary>
	/// World-space target of the current move, used both for the overshoot test and to snap the
	/// final position.
	/// </summary>
	Vector3 _newPosition;
	Vector3 _currentPosition;
	
	/// <summary>
	/// Indexed [(int)Direction][frame] with two walk frames per direction; filled only when the NPC
	/// is animated.
	/// </summary>
	Sprite[][] _animationFrames;
	Sprite[] _stillFrames;
	
	bool _isAnimationRunning;
	float _animationTimer;
	float _animationFrameTime;
	
	int _currentFrame;
	
	/// <summary>
	/// Set by ActivateLineOfSight so the NPC's event starts once the approach walk ends, then
	/// cleared.
	/// </summary>
	bool _shouldAutoPlayFirstEvent;
	
	
	public bool IsMoving { get; private set; }
	
	public bool IsAnimated
	{
		get
		{
			return _npc.IsAnimated;
		}
	}
	
	public bool TriggeredByLOS
	{
		get
		{
			return _npc.TriggeredByLOS;
		}
	}
	
	public Direction FacingDirection
	{
		get
		{
			return _npc.FacingDirection;
		}
		private set
		{
			_npc.FacingDirection = value;
		}
	}
	
	public void SetupGameObject(Transform in_parent, int in_npcID)
	{
		_npc = DAL.GetNPCByID(in_npcID);
		
		// The sprite starts as the whole NPC sprite; animated NPCs swap it for a cut still frame
		// in SetUpAnimations.
		gameObject.AddComponent<SpriteRenderer>();
		gameObject.GetComponent<SpriteRenderer>().sprite = _npc.Sprite;
		
		transform.parent = in_parent;
		// Tilemap rows grow downward while world y grows upward, so the row is negated; z of -1
		// matches the player's z.
		transform.localPosition = new Vector3(_npc.LocationOnTilemap.x, -_npc.LocationOnTilemap.y, -1f);
		
		gameObject.name = "NPC:" + _npc.ID;
		
		// Same rate the player uses, since Player.Update also divides its speed by 16.
		_movementSpeed = GameState.player.movementSpeed / 16f;
		_movementEachFrame = new Vector2();
		_newPosition = new Vector2();
		
		_currentPosition = transform.localPosition;
		
		if (_npc.IsAnimated)
		{
			SetUpAnimations();
		}
	}
	
	void Update()
	{
		// Cycles the facing direction's walk frames every _animationFrameTime seconds; the timer
		// resets to zero rather than carrying leftover time.
		if (_isAnimationRunning)
		{
			_animationTimer += Time.deltaTime;
			
			if (_animationTimer >= _animationFrameTime)
			{
				_animationTimer = 0f;
				
				_currentFrame += 1;
				
				// Every direction has the same frame count, so row 0's length serves as the wrap
				// point: after frame 1 it returns to 0.
				if (_currentFrame >= _animationFrames[0].Length)
				{
					_currentFrame = 0;
				}
				
				GetComponent<SpriteRenderer>().sprite = _animationFrames[(int)FacingDirection][_currentFrame];
			}
		}
		
		if (IsMoving)
		{
			_currentPosition = _currentPosition + _movementEachFrame * Time.deltaTime;
			
			// The move ends once the position reaches or passes the target on the travel axis. For
			// example, going north from y -3 to -2, a step to -1.98 ends it and the snap below
			// restores -2.
			if (FacingDirection == Direction.North)
			{
				IsMoving = !(_currentPosition.y >= _newPosition.y);
			}
			else if (FacingDirection == Direction.South)
			{
				IsMoving = !(_currentPosition.y <= _newPosition.y);
			}
			else if (FacingDirection == Direction.East)
			{
				IsMoving = !(_currentPosition.x >= _newPosition.x);
			}
			else if (FacingDirection == Direction.West)
			{
				IsMoving = !(_currentPosition.x <= _newPosition.x);
			}
			
			if (!IsMoving)
			{
				_currentPosition = _newPosition;
				
				StopAnimation();
				
				// The position is snapped and the move is reported to GameState before any queued
				// event is activated.
				GameState.DoneMovingNPC();
				
				if (_shouldAutoPlayFirstEvent)
				{
					GameState.eventManager.ActivateNPC(_npc.ID);
					_shouldAutoPlayFirstEvent = false;
				}
			}
			
			// Applied on every moving frame, including the last, so the sprite lands exactly on
			// the snapped target.
			transform.localPosition = _currentPosition;
		}
	}
	
	/// <summary>
	/// Calls made while a move is running are ignored. in_distance is in tiles, and in_isPermanent
	/// is passed on to the NPC record's SetLocation. The record and the tilemap get the destination
	/// tile before the sprite arrives.
	/// </summary>
	public void Move(Direction in_direction, int in_distance, bool in_isPermanent = true)
	{
		if (!IsMoving)
		{
			FacingDirection = in_direction;
			
			IsMoving = true;
		
			StartAnimation();
			
			var xTemp = _currentPosition.x;
			var yTemp = _currentPosition.y;
			// Tilemap coordinates run opposite to world y: north adds to world y but subtracts
			// from the tilemap row.
			int xInt = (int)_npc.LocationOnTilemap.x;
			int yInt = (int)_npc.LocationOnTilemap.y;
			
			switch (in_direction)
			{
			case Direction.North:
				yTemp += in_distance;
				yInt -= in_distance;
				_movementEachFrame = new Vector3(0, _movementSpeed);
				break;
			case Direction.South:
				yTemp -= in_distance;
				yInt += in_distance;
				_movementEachFrame = new Vector3(0, -_movementSpeed);
				break;
			case Direction.West:
				xTemp -= in_distance;
				xInt -= in_distance;
				_movementEachFrame = new Vector3(-_movementSpeed, 0);
				break;
			case Direction.East:
				xTemp += in_distance;
				xInt += in_distance;
				_movementEachFrame = new Vector3(_movementSpeed, 0);
				break;
			}
			
			_newPosition = new Vector3(xTemp, yTemp, -1f);
			
			_npc.SetLocation(new Vector2(xInt, yInt), in_isPermanent);
			GameState.tilemap.SetNPCLocation(_npc.ID, xInt, yInt);
		}
	}
	
	public void FacePlayer(Player in_player)
	{
		// Player.CurrentPosition is in world space with y negative or zero, so negating y gives
		// tilemap coordinates that can be compared with the NPC's location.
		Vector2 playerTilemapPosition = in_player.CurrentPosition;
		playerTilemapPosition.y = -playerTilemapPosition.y;
		
		Vector2 differenceBetweenPositions = _npc.LocationOnTilemap - playerTilemapPosition;
		
		// A horizontal offset wins over a vertical one. An NPC at (3,5) with the player at (6,5)
		// gives an x difference of -3, so it faces East. If the two positions match, the facing is
		// left unchanged.
		if (differenceBetweenPositions.x < 0)
		{
			FacingDirection = Direction.East;
		}
		else if (differenceBetweenPositions.x > 0)
		{
			FacingDirection = Direction.West;
		}
		else if (differenceBetweenPositions.y > 0)
		{
			FacingDirection = Direction.North;
		}
		else if (differenceBetweenPositions.y < 0)
		{
			FacingDirection = Direction.South;
		}
		
		// _stillFrames exists only after SetUpAnimations, so this requires an animated NPC.
		GetComponent<SpriteRenderer>().sprite = _stillFrames[(int)FacingDirection];
	}
	
	public void ActivateLineOfSight(Player in_player)
	{
		FacePlayer(in_player);
		
		Vector2 playerTilemapPosition = in_player.CurrentPosition;
		playerTilemapPosition.y = -playerTilemapPosition.y;
		
		Vector2 differenceBetweenPositions = _npc.LocationOnTilemap - playerTilemapPosition;
		
		int distance = 0;
		
		if (differenceBetweenPositions.x != 0)
		{
			distance = (int)Mathf.Abs(differenceBetweenPositions.x);
		}
		else if (differenceBetweenPositions.y != 0)
		{
			distance = (int)Mathf.Abs(differenceBetweenPositions.y);
		}
		
		// One tile is subtracted so the NPC stops beside the player. An NPC at column 7 with the
		// player at column 3 gives 4, so it walks 3 tiles. The x offset is used when it is
		// nonzero, otherwise the y offset.
		distance -= 1;
		
		if (distance > 0)
		{
			_shouldAutoPlayFirstEvent = true;
			// The walk is not permanent, and the event waits until Update sees the walk end
			// through _shouldAutoPlayFirstEvent.
			GameState.MoveNPC(_npc.ID, FacingDirection, distance, false);
		}
		else
		{
			// Already adjacent (a distance of 0 or less), so the event starts at once.
			GameState.eventManager.ActivateNPC(_npc.ID);
		}
	}
	
	void StartAnimation()
	{
		_isAnimationRunning = true;
		// The timer is preloaded with a full frame time so the first Update after starting
		// switches to a walk frame immediately.
		_animationTimer = _animationFrameTime;
	}
	
	void StopAnimation()
	{
		_isAnimationRunning = false;
	}
	
	/// <summary>
	/// Cuts 16x16 cells from the NPC's sheet: one still frame and two walk frames per direction.
	/// The South and West walk frames reuse the still cells at (16,16) and (0,16).
	/// </summary>
	void SetUpAnimations()
	{
		_animationTimer = 0f;
		_animationFrameTime = .35f;
		
		_animationFrames = new Sprite[4][];
		const int FRAMES_TO_MAKE = 2;
		
		for (int i = 0; i < _animationFrames.Length; i++)
		{
			_animationFrames[i] = new Sprite[FRAMES_TO_MAKE];
		}
		
		_stillFrames = new Sprite[4];
		
		// Since the still frames aren't part of the animations, it's easier to create
		// them and assign them directly rather than putting them into the _animationFrames array.
		_stillFrames[(int)Direction.North] = CreateSprite(0, 64);
		_stillFrames[(int)Direction.East] = CreateSprite(16, 64);
		_stillFrames[(int)Direction.South] = CreateSprite(16, 16);
		_stillFrames[(int)Direction.West] = CreateSprite(0, 16);
		
		// Update the sprite to its still position for the current facing direction.
		GetComponent<SpriteRenderer>().sprite = _stillFrames[(int)FacingDirection];
		
		_animationFrames[(int)Direction.North][0] = CreateSprite(0, 32);
		_animationFrames[(int)Direction.North][1] = CreateSprite(16, 32);
		_animationFrames[(int)Direction.East][0] = CreateSprite(0, 48);
		_animationFrames[(int)Direction.East][1] = CreateSprite(16, 48);
		_animationFrames[(int)Direction.South][0] = CreateSprite(16, 0);
		_animationFrames[(int)Direction.South][1] = CreateSprite(16, 16);
		_animationFrames[(int)Direction.West][0] = CreateSprite(0, 0);
		_animationFrames[(int)Direction.West][1] = CreateSprite(0, 16);
	}
	
	Sprite CreateSprite(int x, int y)
	{
		// Create sprite
		Vector2 center = new Vector2(.5f, .5f);
		// Copies the 16x16 pixel block whose lower-left corner is (x, y) in the sheet into a new
		// texture; GetPixels requires the sheet texture to be readable. Point filtering keeps
		// pixel edges hard, and 16 pixels per unit makes each frame one world unit, the length of
		// one tile step.
		Texture2D texture = new Texture2D(16, 16);
		texture.SetPixels(_npc.Sprite.texture.GetPixels(x, y, 16, 16));
		texture.filterMode = FilterMode.Point;
		texture.wrapMode = TextureWrapMode.Clamp;
		texture.Apply();
		
		Sprite sprite = Sprite.Create(texture, new Rect(0, 0, 16, 16), center, 16f);
		
		return sprite;
	}
	
	/// <summary>
	/// The NPC record's Destroy runs at once; the GameObject itself is removed after in_delay
	/// seconds.
	/// </summary>
	public void DestroyNPC(int in_delay)
	{
		_npc.Destroy();
		Destroy(gameObject, in_delay);
	}
}
