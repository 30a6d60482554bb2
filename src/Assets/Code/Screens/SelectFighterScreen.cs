/*
 * Shows the player's team of up to six students as rows with sprite, name, level and HP, moves a
 * selector arrow over filled slots, and acts on the confirm button according to the reason set by
 * SetSelectionReason. Start builds every row rectangle once from the font size and viewport, then
 * hides the object; after that the screen is driven by HandleDirection and the button handlers.
 * _currentFighter is a 1-based slot number, so each use subtracts one to index Team and the
 * rectangle arrays. Closing or cancelling unloads the team's sprites and returns control through
 * GameState.FinishedSelectingFighter, with Cancelled telling the caller which of the two happened.
 */
using UnityEngine;

public class SelectFighterScreen : GameScreen
{
	public Student SelectedFighter
	{
	    get;
	    private set;
	}
	
	public int SelectedFighterIndex
	{
		get
		{
			return _currentFighter;
		}
	}
	
	public FighterSelectReason Reason
	{
		get;
		private set;
	}
	
	public bool Cancelled
	{
		get;
		private set;
	}


	
	private Rect[] _rectsFighter;
	private Rect[] _rectsFighterLevel;
	private Rect[] _rectsFighterSprite;
	private Rect[] _rectsFighterHP;
	private Rect _rectFighterMessage;
	private Rect _rectCurrentFighter;
	private Rect _rectSelector;
	private Message _message;
	private bool _isTimedMessage;
	private bool _closeAfterDelay;
	private float _timer;
	private int _fontSize;
	/// <summary>
	/// 1-based slot of the highlighted row, so 1 is Team[0]; OnEnable puts it back to 1 each time
	/// the screen is shown.
	/// </summary>
	private int _currentFighter = 1;
	private int _firstFighterIndex;
	/// <summary>
	/// Rearrange alternates between a first and a second pick; _firstFighterIndex holds the 0-based
	/// index of the first pick until the swap is made.
	/// </summary>
	private bool _isSelectingFirstStudent = true;
	
	void Start()
	{
		Type = ScreenType.SelectFighter;
		_fontSize = GUIState.GuiSkin.label.fontSize;
		
		_rectsFighter = new Rect[6];
		_rectsFighterLevel = new Rect[6];
		_rectsFighterSprite = new Rect[6];
		_rectsFighterHP = new Rect[6];
		
		for(int i=0; i<6; i++)
		{
			// Rows are 2.5 font sizes apart; with font size 20, row i=2 starts 20 + 2.5*20*2 = 120
			// pixels below the viewport top.
			Rect rectFighter = new Rect(GUIState.ViewPort.x + _fontSize * 2, GUIState.ViewPort.y + _fontSize + _fontSize * 2.5f * i, GUIState.ViewPort.width, _fontSize * 2);
			_rectsFighterSprite[i] = new Rect(rectFighter.x, rectFighter.y, _fontSize * 2, _fontSize * 2);
			_rectsFighter[i] = new Rect(rectFighter.x + _fontSize * 3, rectFighter.y, _fontSize * 15, _fontSize * 2);
			_rectsFighterLevel[i] = new Rect(rectFighter.x + _fontSize * 15, rectFighter.y, _fontSize * 5, _fontSize * 2);
			// The HP line starts one font size below the name line, inside the lower half of the
			// same row.
			_rectsFighterHP[i] = new Rect(rectFighter.x + _fontSize * 4, rectFighter.y + _fontSize, _fontSize * 10, _fontSize *2);
		}
		
		// The message box starts 2.5 font sizes below the sixth row, where a seventh row would
		// begin.
		_rectFighterMessage = new Rect(_rectsFighterSprite[5].x, _rectsFighterSprite[5].y + _fontSize * 2.5f, GUIState.ViewPort.width - _fontSize * 4, _fontSize * 3);
		
		_message = new Message("Choose a student!");
		
		// Has to come after the loop, because it reads _rectsFighterSprite.
		UpdateSelectorPosition(); 

		// Gives the Combat "already in battle" check a student to compare against before
		// SetSelectionReason supplies one.
		this.SelectedFighter = GameState.player.Team[0];

		this.gameObject.SetActive(false); 
	}
	
	void OnEnable()
	{
		// Unity runs OnEnable before Start on first activation; since _currentFighter starts at 1,
		// that first call skips UpdateSelectorPosition while the rectangle arrays are still null.
		if (_currentFighter != 1)
		{
			_currentFighter = 1;
			UpdateSelectorPosition();	
		}
	}
	
	void Update()
	{
		// check to see if message is a timed message
		// if so increment timer and close/reset as necessary
		if (_isTimedMessage)
		{
			_timer += Time.deltaTime;
			// Only messages added through AddMessage are timed; when the duration runs out the
			// flag clears, and the screen closes only if an item was used successfully.
			if(_timer >= _message.Duration)
			{
				_timer = 0;
				_isTimedMessage = false;
				if (_closeAfterDelay)
				{
					CloseScreen();
				}
			}
		}
	}
	
	private void OnGUI()
	{
		GUI.depth = 2;
		GUI.skin = GUIState.GuiSkin;
		GUI.Box(GUIState.ViewPort, string.Empty);
		
		Student[] team = GameState.player.Team;
		for (int i = 0; i < 6; i++)
		{
			// Slots past the array end, null slots and students with an empty name are drawn as
			// blank rows.
			if (team.Length >= ( i + 1 ) && team[i] != null && !string.IsNullOrEmpty( team[i].Name ) )
			{
				Student fighter = GameState.player.Team[i];
				GUI.DrawTexture( _rectsFighterSprite[ i ], fighter.FrontFacingSprite.texture );
				GUI.Label( _rectsFighter[ i ], fighter.Name );
				GUI.Label( _rectsFighterLevel[ i ], ": L" + fighter.Level );
				GUI.Label( _rectsFighterHP[ i ], "HP : " + fighter.CurrentHealth + " / " + fighter.MaxHealth );
			}
		}
		
		GUI.Box( _rectFighterMessage, _message.Text );
		DrawSelector();
	}
	
	private void DrawSelector()
	{
		GUI.DrawTexture(_rectSelector, GUIState.Selector);
	}
	private void UpdateSelectorPosition()
	{
		// Converts the 1-based slot to an array index; the arrow sits 1.5 font sizes left of the
		// sprite and is vertically centred, so with font size 20 its top is 40/2 - 10 = 10 pixels
		// below the sprite's top.
		_rectCurrentFighter = _rectsFighterSprite[_currentFighter - 1];
		_rectSelector = new Rect(_rectCurrentFighter.x - (_fontSize * 1.5f), 
		                         _rectCurrentFighter.y + (_rectCurrentFighter.height / 2) - (_fontSize / 2),
		                         _fontSize,
		                         _fontSize);
	}
	
	public override void HandleDirection(Direction in_direction)
	{
		// if get north direction
		// if current fighter is 2+, decrement fighter
		// if get south direction
		// if current fighter < 6, and player has anyone who isn't blank in that slot, increment fighter
		// update selector position
		
		switch(in_direction)
		{
		case Direction.North:
			if (_currentFighter > 1)
			{
				_currentFighter--;
			}
			break;
		case Direction.South:
			// Because the slot is 1-based, Team[_currentFighter] is the next slot down; moving
			// south is allowed only into a slot holding a named student.
			if (_currentFighter < 6 && GameState.player.Team[_currentFighter] != null && !string.IsNullOrEmpty(GameState.player.Team[_currentFighter].Name))
			{
				_currentFighter++;
			}
			break;
		}
		UpdateSelectorPosition();
	}
	
	public override void HandleAButton()
	{
		// close the screen whether or not there actually was a message up
		// Will feel off to player to press a when waiting on the timed message to disappear, if we don't
		if (_closeAfterDelay)
		{
			CloseScreen();
			return;
		}
		
		// confirm pushed while a message is entering/leaving screen
		// changing that message to default, and reloading
		if (_isTimedMessage)
		{
			_isTimedMessage = false;
			UpdateMessageToDefault();
			return;
		}
		
		// Combat choices that pass the checks, and reasons with no branch here such as Replace and
		// LearnAbility, fall through to selecting the student and closing.
		Student currentFighter = GameState.player.Team[_currentFighter - 1];
		if (Reason == FighterSelectReason.Combat)
		{
			// In combat a student with no health or the one already fighting is refused with a
			// message, and the screen stays open.
			if (currentFighter.CurrentHealth <= 0)
			{
				_message = new Message(currentFighter.Name + " already tapped out!");
				return;
			}
			else if (currentFighter == SelectedFighter)
			{
				_message = new Message(currentFighter.Name + " is already in battle!");
				return;
			}
		}
		else if(Reason == FighterSelectReason.Inspect)
		{
			// Inspect opens the student info screen and leaves this screen's state as it is.
			GUIState.StudentInfoScreen.SetStudent(currentFighter);
			GUIState.ShowScreen(ScreenType.StudentInfo);
			return;
		}
		else if(Reason == FighterSelectReason.UseItem)
		{
			// Applies the inventory screen's selected item to this student; if it fails the screen
			// stays open, and if it succeeds it closes on the next confirm or when a timed message
			// expires.
			if (GameState.player.UseItem(GUIState.InventoryScreen.SelectedItem, currentFighter))
			{
				_closeAfterDelay = true;
			}
			
			return;
		}
		else if(Reason == FighterSelectReason.Rearrange)
		{
			if(_isSelectingFirstStudent)
			{
				_firstFighterIndex = _currentFighter - 1;
				_isSelectingFirstStudent = false;	
				_message = new Message ("Select second student.");	
			}
			else
			{
				// Swaps the two picked slots; picking the same slot twice swaps it with itself and
				// leaves the team unchanged.
				Student tempFighter = GameState.player.Team[_firstFighterIndex];

				GameState.player.Team[_firstFighterIndex] = GameState.player.Team[_currentFighter - 1]; 
				GameState.player.Team[_currentFighter - 1] = tempFighter;	
				
				_isSelectingFirstStudent = true;
				_message = new Message("Select first student.");
			}
			return;
		}
	
		this.SelectedFighter = currentFighter;
		CloseScreen();
	}
	
	public override void HandleBButton()
	{
		// While the active combat student is dead, backing out is refused so a replacement has to
		// be chosen.
		if( GameState.IsInCombat &&  GUIState.CombatScreen.CurrentPlayerStudent.IsDead )
		{
			_message = new Message("Choose a student to replace " + GUIState.CombatScreen.CurrentPlayerStudent.Name + "!");
			return;
		}
		
		
		// Tells the code reacting to FinishedSelectingFighter that no student was chosen.
		Cancelled = true;
		UnloadStudents();
		GameState.FinishedSelectingFighter();
	}
	
	public void SetSelectionReason(FighterSelectReason in_reason, Student in_currentFighter = null)
	{
		// Only Combat records the student currently in battle; other reasons keep the previous
		// SelectedFighter.
		if (in_reason == FighterSelectReason.Combat && in_currentFighter != null)
		{
			this.SelectedFighter = in_currentFighter;
		}
		
		Reason = in_reason;
		// Clears timed-message and close-after-use state left over from the previous time the
		// screen was used.
		_timer = 0;
		_isTimedMessage = false;
		_closeAfterDelay = false;
		UpdateMessageToDefault();
	}
	
	private void UpdateMessageToDefault()
	{
		switch(Reason)
		{
		case FighterSelectReason.Replace:
			_message = new Message("Choose student to replace!");
			break;
		case FighterSelectReason.Combat:
			_message = new Message("Choose a student!");
			break;
		case FighterSelectReason.LearnAbility:
			_message = new Message("Who will learn the ability?");
			break;
		case FighterSelectReason.Inspect:
			_message = new Message("Inspect which student?");
			break;
		case FighterSelectReason.UseItem:
			_message = new Message("Use item on which student?");
			break;
		case FighterSelectReason.Rearrange:
			_message = new Message("Select first student.");
			// Also restarts a half-finished swap, so it is dropped whenever the reason is set
			// again or confirm cancels a timed message.
			_isSelectingFirstStudent = true;
			break;
		}
	}
	
	public override void HandleStartButton()
	{

	}
	
	/// <summary>
	/// Messages from outside are timed: Update clears the flag after the message's Duration in
	/// seconds.
	/// </summary>
	public override void AddMessage(Message in_message)
	{
		_message = in_message;
		_isTimedMessage = true;
	}
	
	private void CloseScreen()
	{
		// Resets the prompt so the next opening starts with the default text before
		// SetSelectionReason changes it.
		_message = new Message("Choose a student!");
		Cancelled = false;
		UnloadStudents();
		GameState.FinishedSelectingFighter();	
	}
	
	private void UnloadStudents()
	{
		// Every non-null team member's sprites are unloaded, whichever row was chosen.
		foreach(Student student in GameState.player.Team)
		{
			if(student != null)
			{
				student.UnloadSprites( true );
			}	
		}
	}
}
