/*
 * Polls the keyboard and the first touch every frame and turns them into D-pad, A, B and Start
 * actions. Each action goes to the player when the overworld is showing with no dialogue,
 * transition or event active; otherwise it goes to the current GUI screen. A D-pad move in a menu
 * starts a half-second delay that blocks further D-pad input until the timer runs out or the
 * direction is released. This way a held key steps through a menu at a fixed pace rather than once
 * per frame.
 */
using UnityEngine;

public class InputManager : MonoBehaviour 
{
	private float _inputDelayTimer;
	private float _inputDelayTime = 0.5f;
	private bool _isInputOnDelay;
	
	/// <summary>
	/// Set by HandleSelectButton; the alert is shown from Update on a later frame.
	/// </summary>
	private bool _screenshotCaptured;
	
	void Update()
	{
		if (_isInputOnDelay)
		{
			_inputDelayTimer += Time.deltaTime;
			if (_inputDelayTimer >= _inputDelayTime)
			{
				_isInputOnDelay = false;
				_inputDelayTimer = 0f;
			}
			
			// Checked only while the delay is active, which HandleSelectButton always starts
			// together with this flag.
			if (_screenshotCaptured)
			{
				_screenshotCaptured = false;
				GUIState.Alert("Screenshot captured!");
			}
		}
		
		// A single if/else chain allows at most one keyboard action per frame, in this priority.
		// Directions use GetKey, so holding one repeats, subject to the delay. Buttons use
		// GetKeyDown, so they fire once per press.
		if (Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow))
		{
			HandleDirectionPad(Direction.South);
		}
		else if (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow))
		{
			HandleDirectionPad(Direction.North);
		}
		else if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow))
		{
			HandleDirectionPad(Direction.West);
		}
		else if (Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow))
		{
			HandleDirectionPad(Direction.East);
		}
		else if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.Space))
		{
			HandleAButton();
		}
		else if (Input.GetKeyDown(KeyCode.Tab))
		{
			HandleBButton();
		}
		else if (Input.GetKeyDown(KeyCode.Escape))
		{
			HandleStartButton();
		}
		
		// Releasing any direction key ends the menu delay early, so quick taps are not slowed
		// down.
		if (Input.GetKeyUp(KeyCode.S) || Input.GetKeyUp(KeyCode.DownArrow))
		{
			EndDirectionPad();
		}
		else if (Input.GetKeyUp(KeyCode.W) || Input.GetKeyUp(KeyCode.UpArrow))
		{
			EndDirectionPad();
		}
		else if (Input.GetKeyUp(KeyCode.A) || Input.GetKeyUp(KeyCode.LeftArrow))
		{
			EndDirectionPad();
		}
		else if (Input.GetKeyUp(KeyCode.D) || Input.GetKeyUp(KeyCode.RightArrow))
		{
			EndDirectionPad();
		}
		
		if (Input.touchCount > 0)
		{
			Vector2 touchPos = Input.GetTouch(0).position;
			// The y value is flipped to count from the top of the screen before it is compared
			// with the GUI rectangles.
			touchPos = new Vector2(touchPos.x, UnityEngine.Screen.height - touchPos.y);
			
			TouchPhase phase = Input.GetTouch(0).phase;
			// Buttons fire only on the first frame of a touch, while the D-pad checks keep firing
			// as long as the finger stays down.
			if (phase == TouchPhase.Began || phase == TouchPhase.Moved || phase == TouchPhase.Stationary)
			{
				// Check the button presses
				if (phase == TouchPhase.Began)
				{
					if (GUIState.RectAButton.Contains(touchPos))
					{
						HandleAButton();
					}
					else if (GUIState.RectBButton.Contains(touchPos))
					{
						HandleBButton();
					}
					else if (GUIState.RectStartButton.Contains(touchPos))
					{
						HandleStartButton();
					}
				}
				
				// Check the D-Pad input
				if (GUIState.RectUp.Contains(touchPos))
				{
					HandleDirectionPad(Direction.North);
				}
				else if (GUIState.RectDown.Contains(touchPos))
				{
					HandleDirectionPad(Direction.South);
				}
				else if (GUIState.RectLeft.Contains(touchPos))
				{
					HandleDirectionPad(Direction.West);
				}
				else if (GUIState.RectRight.Contains(touchPos))
				{
					HandleDirectionPad(Direction.East);
				}
			}
			else if (phase == TouchPhase.Ended)
			{
				if (_isInputOnDelay)
				{
					EndDirectionPad();
				}
			}
		}
	}
	
	// Controls input for movement and menu navigation in one big if/else
	public void HandleDirectionPad(Direction in_direction)
	{
		if (_isInputOnDelay)
		{
			return;
		}
		
		if (DoesPlayerHaveControl())
		{
			GameState.player.HandleDirection(in_direction);
		}
		else
		{
			if (in_direction == Direction.North)
			{
				GameState.soundManager.PlaySound("menu_up");
			}
			else if (in_direction == Direction.South)
			{
				GameState.soundManager.PlaySound("menu_down");
			}
			GUIState.CurrentScreen.HandleDirection(in_direction);
			// Only menu moves set the delay; overworld movement goes to the player on every frame.
			_isInputOnDelay = true;
		}
	}
	
	public void EndDirectionPad()
	{
		if (!DoesPlayerHaveControl())
		{
			// Pushing the timer to its limit lets the next Update clear the delay. D-pad input
			// never sets the delay while the player has control, so nothing is done in that case.
			_inputDelayTimer = _inputDelayTime;
		}
	}
			
	public void HandleSelectButton()
	{
		if (_isInputOnDelay)
		{
			return;
		}
		
		// The tick count keeps file names distinct between captures.
		Application.CaptureScreenshot("Screenshot " + System.DateTime.Now.Ticks + ".png");
		_isInputOnDelay = true;
		_screenshotCaptured = true;
	}
	
	// Controls the A button for player action (interact) and menu selection
	public void HandleAButton()
	{
		if (DoesPlayerHaveControl())
		{
			GameState.player.HandleAButton();
		}
		else
		{
			GUIState.CurrentScreen.HandleAButton();
		}
	}
	
	// Controls the B button for canceling/closing menus
	public void HandleBButton()
	{
		if (DoesPlayerHaveControl())
		{
			GameState.player.HandleBButton();
		}
		else
		{
			GUIState.CurrentScreen.HandleBButton();
		}
	}
	
	// Controls the Start button for opening the root menu
	public void HandleStartButton()
	{
		if (DoesPlayerHaveControl())
		{
			GameState.player.HandleStartButton();
		}
		else
		{
			GUIState.CurrentScreen.HandleStartButton();
		}
	}
	
	// Just defines whether the current state of the game allows the player to move or interact
	private bool DoesPlayerHaveControl()
	{
		return GUIState.CurrentScreen.Type == ScreenType.Overworld && !GameState.IsShowingDialogue && !GameState.IsTransitioning && !GameState.IsEventActive;
	}
}
