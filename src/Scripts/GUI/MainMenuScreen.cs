/*
 * Title screen with two modes. In the attract mode "Press Start" blinks and a random student walks
 * in from the left, pauses two-thirds of the way across, then walks off the right edge. In the
 * menu mode, which Start opens and B leaves, the player picks one of five options. Start builds
 * every rect once from the viewport and the label font size. Update moves the blink and the walk
 * only outside the menu, OnGUI draws whichever mode is active, and A dispatches on the lowercased
 * option text.
 */
using UnityEngine;
using System.Collections.Generic;

public class MainMenuScreen : GameScreen {
	
	public Texture2D titleTexture;
	public Texture2D titleTextureGreen;
	public float StartBlinkTime = 0.5f;
	public float StudentSpeed = 100f;
	public float StudentStopTime = 2f;
	
	private Rect _rectBackground;
	private Rect _rectTitle;
	private Rect _rectPressStart;
	private Rect _rectCopyright;
	private Rect _rectStudent;
	
	private Student _currentStudent;
	
	private bool _showPressStart = true;
	private float _timer;
	private float _studentStopPosition;
	private float _studentStopTimer;
	
	/// <summary>
	/// _isStudentStopped and _isStudentPostPause form the walk cycle: both are false while walking
	/// in, both are true while paused, and only post-pause is true while walking off.
	/// </summary>
	private bool _isStudentStopped;
	private bool _isStudentPostPause;
	
	// Main Menu
	private bool _isShowingMenu;
	private Rect _rectMenu;
	private Rect _rectSelector;
	private Rect[] _rectsOptions;
	/// <summary>
	/// HandleAButton matches these labels lowercased, so renaming an entry means changing its case
	/// label in that switch as well, and index 1 must stay "Load Game" for the preselection in
	/// Start.
	/// </summary>
	private string[] _menuOptions = new string[] { "New Game", "Load Game", "Options", "Credits", "Quit Game" };
	private int _currentSelection;
	
	// Students
	private List<Student> _studentsLoaded;

	private void Start() {
		Type = ScreenType.MainMenu;
		var rect = GUIState.ViewPort;
		var fontSize = GUIState.GuiSkin.label.fontSize;
		
		// setup background rect
		_rectBackground = GUIState.CloneViewPort();
		
		// setup title rect
		_rectTitle = new Rect(rect.x, rect.y, rect.width, rect.width / 3f);

		// Setup Press Start Rect
		_rectPressStart = new Rect(rect.x, rect.y + (rect.height / 2f) - (fontSize / 2f), rect.width, fontSize * 1.5f);
		
		// Setup Copyright notice rect
		_rectCopyright = new Rect(rect.x, rect.y + rect.height - fontSize * 3f, rect.width, fontSize * 3f);
		
		// Setup student rect
		var spriteDimensions = GUIState.CombatSpriteDimensions.x;
		_rectStudent = new Rect(rect.x, _rectCopyright.y - spriteDimensions, spriteDimensions, spriteDimensions);
		
		// other student stuff
		_studentsLoaded = new List<Student>();
		_currentStudent = PickRandomStudent();
		// The stop point puts the sprite's centre at the two-thirds mark: viewport x 0, width 900
		// and sprite 96 give 600 − 48 = 552.
		_studentStopPosition = rect.x + (rect.width * 2f / 3f - spriteDimensions / 2f);
		
		// Setup main menu rect
		_rectMenu = new Rect(rect.x + rect.width / 2 - fontSize * 5, _rectTitle.y + _rectTitle.height + fontSize * 2, fontSize * 10, fontSize * 10);
		// There is one row per option, 1.5 font sizes tall and indented three font sizes; with
		// font size 20 the rows start 20, 50, 80, 110 and 140 below the menu top.
		_rectsOptions = new Rect[_menuOptions.Length];
		var xDiff = fontSize * 3;
		for (int i = 0; i < _rectsOptions.Length; ++i) {
			_rectsOptions[i] = new Rect(_rectMenu.x + xDiff, _rectMenu.y + fontSize + ((fontSize * 1.5f) * i), _rectMenu.width - xDiff, fontSize * 1.5f);
		}
		
		// Preselect "Load Game" if there is saved game data
		if (!GameState.saveLoadManager.DoesSaveExist()) {
			_currentSelection = 0;
		}
		else {
			_currentSelection = 1;	
		}
		
		UpdateSelectorPosition();
	}

	private void Update() {
		
		// The blink and the walk freeze while the menu is open and resume from the same state
		// after B.
		if (!_isShowingMenu) {
			// Press Start Blink
			_timer += Time.deltaTime;
			if (_timer >= StartBlinkTime) {
				_timer = 0f;
				_showPressStart = !_showPressStart;
			}
		
			// Student Movement Update
			if (!_isStudentStopped) {
				var x = _rectStudent.x + Time.deltaTime * StudentSpeed * ((GUIState.Width / 100));
				_rectStudent.x = x;
				
				if (_isStudentPostPause) {
					// Move off screen
		            if (x > GUIState.ViewPort.width + GUIState.ViewPort.x) {
		                // The new student is swapped in out of view and placed one sprite width
		                // left of the viewport, so it walks in from off-screen.
		                _currentStudent = PickRandomStudent();
		                _rectStudent.x = GUIState.ViewPort.x - _rectStudent.width;
		                _isStudentPostPause = false;
		            }
				}
				else {
		            // Move into position
		            if (x > _studentStopPosition) {
		                // Setting post-pause here means that once the pause ends the student heads
		                // off-screen instead of stopping again.
		                _isStudentStopped = true;
		                _isStudentPostPause = true;
		            }
				}
	            
	        }
			// student is stopped
			// wait to start again
	        else {
	            _studentStopTimer += Time.deltaTime;
	            if (_studentStopTimer >= StudentStopTime) {
	                _isStudentStopped = false;
	                _studentStopTimer = 0f;
	            }
	        }
        }
	}
	
	private void OnGUI() {
		GUI.depth = 2;
		GUI.skin = GUIState.GuiSkin;
        
        GUI.Box(_rectBackground, string.Empty);

        if (GameState.IsGreenMode) {
            GUI.DrawTexture(_rectTitle, titleTextureGreen);
        }
        else {
            GUI.DrawTexture(_rectTitle, titleTexture);
        }
        
        if (_isShowingMenu) {
        	
        	// Draw options
        	for (int i = 0; i < _menuOptions.Length; ++i) {
        		// GUI.skin is the shared GUIState.GuiSkin, so this colour and the alignments below
        		// stay on that skin for later drawing; the other branch sets UpperLeft back before
        		// drawing the student.
        		GUI.skin.label.normal.textColor = GUIState.Black;
        		GUI.Label(_rectsOptions[i], _menuOptions[i]);
        	}
        	
        	// Draw selector
        	GUI.DrawTexture(_rectSelector, GUIState.Selector);
        }
        else {
			GUI.skin.label.alignment = TextAnchor.MiddleCenter;
			
			if (_showPressStart) {
				// Draw press start
	        	GUI.Label(_rectPressStart, "Press Start");
			}
        	
			
        	// Draw copyright
			GUI.Box(_rectCopyright, "Copyright Drasarel Media\nand Talvito Studio");
			
			// Draw student
			GUI.skin.label.alignment = TextAnchor.UpperLeft;
			GUI.DrawTexture(_rectStudent, _currentStudent.FrontFacingSprite.texture);
        }
        
	}
	
	private void UpdateSelectorPosition() {
		var r = _rectsOptions[_currentSelection];
		float fontSize = GUIState.GuiSkin.label.fontSize;
		// The selector is a half-font square one font size left of the row, a third of the way
		// down it; font 20 with row height 30 puts it at the row top + 10 − 5.
		_rectSelector = new Rect(r.x - fontSize, r.y + r.height / 3f - fontSize / 4f, fontSize / 2, fontSize / 2);	
	}
	
	private Student PickRandomStudent() {
		
		// Unload the last student's sprites if we have 10 or more loaded
		if (_studentsLoaded.Count >= 10) {
			// Eviction takes the most recently added entry, which keeps the list at ten entries at
			// most after the add below; the same student can appear twice.
			_studentsLoaded[_studentsLoaded.Count - 1].UnloadSprites(true);
			_studentsLoaded.RemoveAt(_studentsLoaded.Count - 1);
		}
		
		// The integer Random.Range excludes its max, so any valid index can come out; an empty
		// DAL.students makes the indexer throw.
		var randomStudentIndex = Random.Range(0, DAL.students.Count);
		var randomStudent = DAL.students[randomStudentIndex];
		_studentsLoaded.Add(randomStudent);
		
		return randomStudent;
	}
	
	#region GameScreen Overrides
	
	public override void HandleDirection(Direction in_direction) {
		if (_isShowingMenu) {
			switch (in_direction) {
				case Direction.North:
					// move up to next menu item
					if (_currentSelection > 0) {
						--_currentSelection;
					}
					break;
				case Direction.South:
					// move down to prev menu item
					if (_currentSelection < _menuOptions.Length - 1) {
						++_currentSelection;	
					}
					break;	
			}
			UpdateSelectorPosition();
		}
	}
	
	public override void HandleAButton() {
		if (_isShowingMenu) {
			var option = _menuOptions[_currentSelection].ToLower();
			switch (option) {
				case "new game":
					GameState.PlaySong("indoor", true);
					GUIState.ShowScreen(ScreenType.Overworld);
					break;
				case "load game":
					GameState.LoadGame();
					GUIState.ShowScreen(ScreenType.Overworld);
					break;
				case "options":
					GUIState.ShowScreen(ScreenType.Options);
					break;
				case "credits":
					GUIState.ShowScreen(ScreenType.Credits);
					break;
				case "quit game":
					Application.Quit();
					break;
					
			}
			
		}
	}
	
	public override void HandleBButton() {
		_isShowingMenu = false;
	}
	
	public override void HandleStartButton() {
		// unload sprites of loaded students
		foreach(var student in _studentsLoaded) {
			student.UnloadSprites(true);
		}
		
		_isShowingMenu = true;
	}
	
	#endregion GameScreen Overrides
	
}
