/*
 * Controls the player character on the map and holds the party, inventory and money. Input arrives
 * through the Handle methods. Move either turns in place, possibly interacting with a
 * touch-triggered NPC in the way, or commits to the next tile, and Update then slides the sprite
 * there whenever combat is not running. When a step ends, Update first looks for a line-of-sight
 * NPC and counts toward a random encounter only if none fires. Positions are kept in world space
 * with y negated, and tilemap rows are recovered as -_yPos.
 */
using UnityEngine;
using System.Collections.Generic;

public class Player : MonoBehaviour
{
	/// <summary>
	/// World units per second before Update divides it by 16; NPCGameObject also reads it for NPC
	/// speed.
	/// </summary>
	public float movementSpeed = 1.0f;
	/// <summary>
	/// Bounds for the random step count between encounters. Integer Random.Range excludes the
	/// maximum, so the defaults give 10 to 29 steps.
	/// </summary>
	public int MinRandomEncounterSteps = 10;
	public int MaxRandomEncounterSteps = 30;
	
	Vector2 _movementEachFrame;
	bool _isMoving;
	/// <summary>
	/// Lasts exactly one Update, which gives a brief turn animation and blocks Move in the
	/// meantime.
	/// </summary>
	bool _isTurning;
	Vector2 _currentPosition;
	Vector2 _newPosition;
	
	/// <summary>
	/// Target tile in world coordinates: _yPos is zero or negative, and the tilemap row is -_yPos.
	/// Move updates these at the start of a step, not at its end.
	/// </summary>
	int _xPos;
	int _yPos;
	
	Inventory _inventory;
	
	public Direction FacingDirection { get; private set; }
	public Vector2 CurrentPosition { get { return _currentPosition; } }
	public Student[] Team { get; private set; }
	public Student StudentToObtain { get; private set; }
	Animator _animator;
	
	public int CurrentMoney { get; private set; }
	public int CurrentRandomEncounterSteps { get; set; }
	public StudentHistory StudentHistory { get; protected set; }
	
	/// <summary>
	/// Set when a turn or step finishes; from then on, idle frames in Update disable the animator.
	/// </summary>
	bool _stopAnimation;
	
	/// <summary>
	/// Steps on encounter tiles needed before the next random encounter; rerolled after each one.
	/// </summary>
	int _nextRandomEncounter;
	
	public Sprite TimWhite;
	public Sprite TimGreen;
	public RuntimeAnimatorController ControllerWhite;
	public RuntimeAnimatorController ControllerGreen;
	
	public void Initialize(Vector2 in_startPosition)
	{
		CurrentMoney = 150;
		
		InitializeTeam();
		InitializeItems();
				
		_xPos = (int)in_startPosition.x;
		// The start position comes in tilemap coordinates and is turned into world space by
		// negating y.
		_yPos = -(int)in_startPosition.y;
		
		transform.position = new Vector3(_xPos, _yPos, -1f);
		_currentPosition = transform.position;
		
		FacingDirection = Direction.South;
		
		_animator = GetComponent<Animator>();
		
		_animator.speed = .5f;
		
		StopAnimation();
		
		_nextRandomEncounter = Random.Range(MinRandomEncounterSteps, MaxRandomEncounterSteps);
	}
	
	void InitializeTeam()
	{
		StudentHistory = new StudentHistory();
		
		Team = new Student[6];
		
		// The first member is a clone of student 5, cloned again inside AddStudent, raised to
		// level 3 and then given experience one point short of the next level. For example, at 60
		// of 100 it gains 39 and ends at 99.
		AddStudent(DAL.GetStudentByID(5).Clone(false));
		Team[0].SetLevel(3, true);
		Team[0].GainExperience(Team[0].NextLevelExperience - Team[0].Experience - 1);
	}

	/// <summary>
	/// Stores a clone in the first empty slot and records the student's ID in StudentHistory. When
	/// all six slots are full, the uncloned student is kept in StudentToObtain and GameState is
	/// asked to let the player pick a slot, which AddObtainedStudent later fills.
	/// </summary>
	public void AddStudent(Student in_student, bool in_cloneAbilities = false)
	{
		bool addedStudentToRoster = false;
		for (int i = 0; i < Team.Length; i++)
		{
			if (Team[i] == null)
			{
				Team[i] = in_student.Clone(in_cloneAbilities);
				addedStudentToRoster = true;
				StudentHistory.AddStudentCaptured(in_student.ID);
				break;
			}
		}
		
		if (!addedStudentToRoster)
		{
			StudentToObtain = in_student;
			GameState.SelectFighterToReplace();
		}
	}
	
	/// <summary>
	/// Completes a capture with a full team: the student being displaced goes to
	/// GameState.stashedRoster, and a clone of StudentToObtain takes its slot.
	/// </summary>
	public void AddObtainedStudent(int in_index)
	{
		if (Team[in_index] != null)
		{
			GameState.stashedRoster.Add(Team[in_index]);
		}
		
		Team[in_index] = StudentToObtain.Clone(false);
		StudentHistory.AddStudentCaptured(StudentToObtain.ID);
	}
	
	/// <summary>
	/// Splits in_amount evenly over the filled slots by integer division, with at least 1 each: 100
	/// over 3 gives 33 apiece, and 2 over 3 gives 1 apiece. An empty team gains nothing and no
	/// division happens.
	/// </summary>
	public void GainExperience(int in_amount)
	{
		int currentNumberOfStudents = 0;
		for (int i = 0; i < Team.Length; i++)
		{
			if (Team[i] != null)
			{
				currentNumberOfStudents += 1;
			}
		}
		
		for (int i = 0; i < Team.Length; i++)
		{
			if (Team[i] != null)
			{
				int amountForStudent = in_amount / currentNumberOfStudents;
				if (amountForStudent <= 0)
				{
					amountForStudent = 1;
				}
				
				Team[i].GainExperience(amountForStudent);
			}
		}
	}
	
	/// <summary>
	/// Split over the listed slots without the floor of 1: 5 over two indices gives 2 each, and 1
	/// over two gives 0. Every index must name a filled slot.
	/// </summary>
	public void GainExperience(int in_amount, int[] in_indices)
	{
		foreach (var index in in_indices)
		{
			Team[index].GainExperience(in_amount / in_indices.Length);
		}
	}

	public void LearnAbility(Ability in_ability, int in_studentIndex)
	{
		Team[in_studentIndex].AddAbility(in_ability, false);
	}
	
	public void ReplaceAbility(int in_oldAbilityIndex, Ability in_newAbility, int in_studentIndex)
	{
		Student student = Team[in_studentIndex];
		
		// Overwrites the entry directly in KnownAbilities instead of going through AddAbility.
		student.KnownAbilities[in_oldAbilityIndex] = in_newAbility;
	}
	
	public int GetNumberOfStudentsInRoster()
	{
		int count = 0;
		for (int i = 0; i < Team.Length; i++)
		{
			if (Team[i] != null)
			{
				count += 1;
			}
		}
		return count;
	}
	
	public void RemoveStudentAtIndex(int in_index)
	{
		// Shifts later slots left and clears the last one, keeping the team packed at the front:
		// removing slot 1 of [A,B,C,null,...] gives [A,C,null,...].
		for (int i = in_index; i < Team.Length - 1; i++)
		{
			Team[i] = Team[i + 1];
		}
		
		Team[Team.Length - 1] = null;
	}
	
	public void RemoveAllStudents()
	{
		for (int i = 0; i < Team.Length; i++)
		{
			Team[i] = null;
		}
	}
	
	public Student GetFirstAvailableStudent()
	{
		// Returns the first filled slot with health above zero, or null when every member is down
		// or the team is empty.
		for (int i = 0; i < Team.Length; i++)
		{
			if (Team[i] != null && Team[i].CurrentHealth > 0)
			{
				return Team[i]; 
			}
		}
		
		return null;
	}
	
	public int GetIndexOfStudent(Student in_student)
	{
		// Matching uses in_student.Equals; when nothing matches the result stays 0, the same as a
		// match in slot 0.
		int index = 0;
		for (int i = 0; i < Team.Length; i++)
		{
			if (in_student.Equals(Team[i]))
			{
				index = i;
				break;
			}
		}
		return index;
	}

	public bool HasAbilityAvailable(Ability in_ability)
	{
		// True when any team member knows an ability with the same ID; the loop does not stop at
		// the first match.
		bool hasAbility = false;
		
		foreach (var current_student in Team)
		{
			if (current_student == null)
			{
				continue;
			}
			
			foreach (var abil in current_student.KnownAbilities)
			{
				if (abil.ID == in_ability.ID)
				{
					hasAbility = true;
				}
			}
		}
		return hasAbility;
	}
	
	public bool IsAtLeastLevel(int in_level)
	{
		bool isAtLeast = false;
		
		foreach (var current_student in Team)
		{
			if (current_student == null)
			{
				continue;
			}
			
			if (current_student.Level >= in_level)
			{
				isAtLeast = true;
			}
		}
		
		return isAtLeast;
	}
	
	public bool HasStudentInParty(Student in_student)
	{
		bool hasStudent = false;
		
		foreach (var current_student in Team)
		{
			if (current_student == null)
			{
				continue;
			}
			
			// Compared by ID, so any member with the same ID counts, not only the same object.
			if (current_student.ID == in_student.ID)
			{
				hasStudent = true;
			}
		}
		
		return hasStudent;
	}
	
	// Restores all the party members to full health and
	// gets rid of their status effects.
	public void FullHealAllStudents()
	{
		foreach (var current_student in Team)
		{
			if (current_student != null)
			{
				current_student.HealFull();
				current_student.RemoveAllStatusEffects();
			}
		}
	}

	
	void InitializeItems()
	{
		_inventory = new Inventory();
		
		// Starting items: one each of entries 20 and 0 in DAL.items.
		_inventory.Add(DAL.items[20], 1);
		_inventory.Add(DAL.items[0], 1);
	}
	
	public void GetItemAndAmountAtIndex(int in_index, out Item out_item, out int out_amount)
	{
		_inventory.GetItemAndAmountAtIndex(in_index, out out_item, out out_amount);
	}
	
	public int GetNumberOfItems()
	{
		return _inventory.GetNumberOfItems();
	}
	
	public bool UseItem(int in_index, Student in_fighter, Student in_currentEnemy = null)
	{
		Item item = _inventory.GetItemAtIndex(in_index);
		
		// An item that fails CanUse shows a message and reports false without touching the
		// inventory; otherwise the inventory's result is returned.
		if (item.CanUse())
		{
			return _inventory.UseItemAtIndex(in_index, in_fighter, in_currentEnemy);
		}
		
		GUIState.AddMessage("Can't use that now!");
		return false;
	}
	
	public bool UseItem(Item in_item, Student in_student)
	{
		// Looks up the item's inventory slot and uses it with no enemy given.
		return UseItem(_inventory.GetItemIndex(in_item), in_student);
	}
	
	public void AddItem(Item in_item)
	{
		_inventory.Add(in_item);
	}
	
	public void AddItem(int in_ID, int in_amount)
	{
		Item item = DAL.GetItemByID(in_ID);
		_inventory.Add(item, in_amount);
	}
	
	public void ClearAllItems()
	{
		_inventory.Reset();
	}
	
	public void RemoveItem(Item in_item)
	{
		_inventory.Remove(in_item, 1);
	}
	
	public void AddMoney(int in_amount)
	{
		CurrentMoney += in_amount;
	}
	
	public void SubtractMoney(int in_amount)
	{
		CurrentMoney -= in_amount;
		
		// Money is clamped at zero here, while AddMoney and SetMoney apply no limit.
		if (CurrentMoney < 0)
		{
			CurrentMoney = 0;
		}
	}
	
	public void SetMoney(int in_amount)
	{
		CurrentMoney = in_amount;
	}
	
	public bool HasItem(Item in_item)
	{
		bool value = false;
		
		foreach (var inventoryItem in _inventory.Items.Keys)
		{
			// True only if the item is a key in the inventory with a count above zero.
			if (inventoryItem == in_item && _inventory.Items[inventoryItem] > 0)
			{
				value = true;
			}
		}
		
		return value;
	}
	
	
	void Update()
	{
		// Nothing moves during combat. The branches are exclusive: a turn, a step, or an idle
		// frame that disables the animator once a move or turn has ended.
		if (!GameState.IsInCombat)
		{
			if (_isTurning)
			{
				_isTurning = false;
				
				_stopAnimation = true;
			}
			else if (_isMoving)
			{
			
				// The velocity is divided by 16, the same scale NPCGameObject uses for NPCs.
				_currentPosition += _movementEachFrame / 16 * Time.deltaTime;
				
				// Stops once the target is reached or passed on the travel axis, then snaps to it
				// so the player never rests between tiles.
				if (FacingDirection == Direction.North)
				{
					_isMoving = !(_currentPosition.y >= _newPosition.y);
				}
				else if (FacingDirection == Direction.South)
				{
					_isMoving = !(_currentPosition.y <= _newPosition.y);
				}
				else if (FacingDirection == Direction.East)
				{
					_isMoving = !(_currentPosition.x >= _newPosition.x);
				}
				else if (FacingDirection == Direction.West)
				{
					_isMoving = !(_currentPosition.x <= _newPosition.x);
				}
				
				if (!_isMoving)
				{
					_currentPosition = _newPosition;
					
					_stopAnimation = true;
					
					// A line-of-sight NPC takes precedence; the encounter counter advances only
					// when none is triggered.
					if (!CheckForLOSTriggerNPC())
					{
						CheckForRandomEncounter();
					}
				}
				
				transform.position = _currentPosition;
			}
			else if (_stopAnimation)
			{
				StopAnimation();
			}
		}
	}
	
	void CheckForRandomEncounter()
	{
		// Queried with -_yPos to turn world y back into a tilemap row. Only steps that end on
		// encounter tiles count.
		if (GameState.tilemap.HasRandomEncounter(_xPos, -_yPos))
		{
			CurrentRandomEncounterSteps += 1;
			
			if (CurrentRandomEncounterSteps >= _nextRandomEncounter)
			{
				// The counter and threshold reset before combat starts.
				CurrentRandomEncounterSteps = 0;
				_nextRandomEncounter = Random.Range(MinRandomEncounterSteps, MaxRandomEncounterSteps);
				
				Student student = GameState.tilemap.GetStudentForRandomEncounter(_xPos, -_yPos);
				
				GameState.EnterCombat(student);
			}
		}
	}
	
	/// <summary>
	/// Scans one to four tiles away, nearest first, checking right, left, below and above at each
	/// distance. An NPC fires only if it is line-of-sight triggered, its CurrentEvent is 1 and it
	/// faces the player (an NPC to the right must face West). The first match is interacted with
	/// and ends the whole scan.
	/// </summary>
	bool CheckForLOSTriggerNPC()
	{
		bool didActivateLOSNPC = false;
		
		int startX = _xPos;
		int startY = 0 - _yPos;
		
		for (int i = 1; i < 5; i++)
		{
			// Check to the right
			NPC npc = GameState.tilemap.GetNPCAtLocation(startX + i, startY);
			
			if (npc != null)
			{
				if (npc.TriggeredByLOS && npc.CurrentEvent == 1 && npc.FacingDirection == Direction.West)
				{
					didActivateLOSNPC = true;
					GameState.tilemap.Interact(startX + i, startY);
					break;
				}
			}
			
			// Check to the left
			npc = GameState.tilemap.GetNPCAtLocation(startX - i, startY);
			
			if (npc != null)
			{
				if (npc.TriggeredByLOS && npc.CurrentEvent == 1 && npc.FacingDirection == Direction.East)
				{
					didActivateLOSNPC = true;
					GameState.tilemap.Interact(startX - i, startY);
	
					break;
				}
			}
			
			// Check below
			npc = GameState.tilemap.GetNPCAtLocation(startX, startY + i);
			
			if (npc != null)
			{
				if (npc.TriggeredByLOS && npc.CurrentEvent == 1 && npc.FacingDirection == Direction.North)
				{
					didActivateLOSNPC = true;
					GameState.tilemap.Interact(startX, startY + i);
	
					break;
				}
			}
			
			// Check above
			npc = GameState.tilemap.GetNPCAtLocation(startX, startY - i);
			
			if (npc != null)
			{
				if (npc.TriggeredByLOS && npc.CurrentEvent == 1 && npc.FacingDirection == Direction.South)
				{
					didActivateLOSNPC = true;
					GameState.tilemap.Interact(startX, startY - i);
	
					break;
				}
			}
		}
		
		return didActivateLOSNPC;
	}
	
	public void StopMoving()
	{
		_isMoving = false;
	}
	
	public void Move(Direction in_direction)
	{
		// Ignored while a step or turn is in progress. A blocked direction only turns the player,
		// interacting with a touch-triggered NPC in the way; otherwise the target tile is
		// committed at once and Update performs the slide.
		if (!_isMoving && !_isTurning)
		{
			FacingDirection = in_direction;
			NPC npcInWay;
			
			if (!CanWalk(in_direction, out npcInWay))
			{
				_isTurning = true;
				
				StartAnimation();
				UpdateAnimationDirection();
				
				if (npcInWay != null && npcInWay.TriggeredByTouch)
				{
					Interact();
				}
				
				return;
			}
			
			_isMoving = true;
			StartAnimation();
			UpdateAnimationDirection();
			
			switch (in_direction)
			{
			case Direction.North:
				// North raises world y, so the tilemap row, -_yPos, drops by one.
				_yPos += 1;
				_movementEachFrame = new Vector2(0, movementSpeed);
				break;
			case Direction.South:
				_yPos -= 1;
				_movementEachFrame = new Vector2(0, -movementSpeed);
				break;
			case Direction.West:
				_xPos -= 1;
				_movementEachFrame = new Vector2(-movementSpeed, 0);
				break;
			case Direction.East:
				_xPos += 1;
				_movementEachFrame = new Vector2(movementSpeed, 0);
				break;
			}
			
			_newPosition = new Vector2(_xPos, _yPos);
		}
	}
	
	public void SetPositionOnTilemap(Vector2 in_position)
	{
		_xPos = (int)in_position.x;
		// y is forced to zero or negative, so a row given as either 5 or -5 ends at world y -5; z
		// is kept as it was.
		_yPos = -Mathf.Abs((int)in_position.y);
		
		transform.position = new Vector3(_xPos, _yPos, transform.position.z);
		_currentPosition = transform.position;
	}
	
	void UpdateAnimationDirection()
	{
		// The Animator's Direction parameter is written only when it differs from the facing.
		if (_animator.GetInteger("Direction") != (int)FacingDirection)
		{
			_animator.SetInteger("Direction", (int)FacingDirection);
		}
	}
	
	public void SetFacingDirection(Direction in_direction)
	{
		FacingDirection = in_direction;
		
		UpdateAnimationDirection();
		StartAnimation();
		
		// Marks a turn so the next Update ends the animation with the new facing shown and Move is
		// blocked until then.
		_isTurning = true;
	}
	
	public void StartAnimation()
	{
		_animator.enabled = true;
	}
	
	public void StopAnimation()
	{
		_animator.enabled = false;
	}
	
	bool CanWalk(Direction in_direction, out NPC npcInWay)
	{
		int newX = _xPos;
		// Works in tilemap coordinates. A target off the map is refused with no NPC reported;
		// otherwise the tilemap decides and may report a blocking NPC.
		int newY = 0 - _yPos;
		
		switch (in_direction)
		{
		case Direction.North:
			newY -= 1;
			break;
		case Direction.South:
			newY += 1;
			break;
		case Direction.West:
			newX -= 1;
			break;
		case Direction.East:
			newX += 1;
			break;
		}
		
		if (newX < 0 || newX >= GameState.tilemap.Width || newY < 0 || newY >= GameState.tilemap.Height)
		{
			npcInWay = null;
			return false;
		}
		
		return GameState.tilemap.CanWalk(newX, newY, out npcInWay);
	}
	
	void Interact()
	{
		// Targets the tile in front of the player and skips it when it lies outside the map.
		int newX = _xPos;
		int newY = 0 - _yPos;

		switch (FacingDirection)
		{
		case Direction.North:
			newY -= 1;
			break;
		case Direction.South:
			newY += 1;
			break;
		case Direction.West:
			newX -= 1;
			break;
		case Direction.East:
			newX += 1;
			break;
		}
		
		if (newX >= 0 && newX < GameState.tilemap.Width && newY >= 0 && newY < GameState.tilemap.Height)
		{
			GameState.tilemap.Interact(newX, newY);
		}
	}
	
	public void HandleDirection(Direction in_direction)
	{
		Move(in_direction);
	}
	
	public void HandleAButton()
	{
		Interact();
	}
	
	public void HandleBButton()
	{
	}
	
	public void HandleStartButton()
	{
		GUIState.ShowScreen(ScreenType.InGameMenu);
	}
	
	public void UpdateForGreenMode(bool isGreenMode)
	{
		// Swaps both the idle sprite and the animator controller so the two match the chosen mode.
		if (isGreenMode)
		{
			GetComponent<SpriteRenderer>().sprite = TimGreen;
			GetComponent<Animator>().runtimeAnimatorController = ControllerGreen;
		}
		else
		{
			GetComponent<SpriteRenderer>().sprite = TimWhite;
			GetComponent<Animator>().runtimeAnimatorController = ControllerWhite;
		}
	}
}
