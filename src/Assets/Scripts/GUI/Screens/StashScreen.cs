/*
 * Draws the stash terminal and routes controller input through it: a three-entry menu leads into
 * either an item transfer view or a student transfer view. Each view shows the player's list in
 * the left column and the stored list in the right column. Start computes every rectangle once
 * from the viewport and font size. OnGUI only reads those rectangles plus the mode flags and
 * scroll offsets. The Handle methods change that state, move items or students between
 * GameState.player and the stash collections, and end by calling UpdateSelectorPosition so the
 * arrow drawn by OnGUI follows the cursor.
 */
using UnityEngine;

///<summary>
///Screen that provides access to the Stash - a storage network.
///Allows exchanging of inventory items and Roster moves.
///</summary>
public class StashScreen : GameScreen
{
	/// <summary>
	/// Number of rows visible per column; a column scrolls by one row when the cursor passes either
	/// edge of this window.
	/// </summary>
	private const int MAX_ITEMS_SHOWN = 6;
	private const string WELCOME_MESSAGE = "Welcome to the Internet!";
	private Rect _rectBackground;
	private Rect _rectSelector;
	private Rect _rectMessageBox;
	
	private Rect _rectMenu;
	private Rect _rectPlayerHeader;
	private Rect _rectPlayer;
	private Rect _rectStoredHeader;
	private Rect _rectStored;
	
	private Rect[] _rectsMenu;
	private Rect[] _rectsPlayer;
	private Rect[] _rectsPlayerSecondary;
	private Rect[] _rectsStored;
	private Rect[] _rectsStoredSecondary;
	
	private string[] _menuItems;
	/// <summary>
	/// Index into _menuItems, used only while the menu is shown.
	/// </summary>
	private int _currentMenuitem;
	/// <summary>
	/// First list index drawn in the left column; the rows show indices _startIndexPlayer to
	/// _startIndexPlayer + 5.
	/// </summary>
	private int _startIndexPlayer;
	private int _startIndexStored;
	/// <summary>
	/// Absolute index of the highlighted entry in whichever column _isSelectingStored picks, not a
	/// row number; the visible row is _currentItem minus that column's start index.
	/// </summary>
	private int _currentItem;
	private string _message;
	/// <summary>
	/// The managing flags are only set from the menu and are cleared again by B, so both stay false
	/// while the menu is shown.
	/// </summary>
	private bool _isManagingItems;
	private bool _isManagingStudents;
	private bool _isSelectingMenu = true;
	/// <summary>
	/// True while the cursor is in the right-hand stored column.
	/// </summary>
	private bool _isSelectingStored;
	
	private float _fontSize;
	
	private void Start()
	{
		Type = ScreenType.Stash;
		
		_fontSize = GUIState.GuiSkin.label.fontSize;
		
		float x = GUIState.ViewPort.x;
		float y = GUIState.ViewPort.y;
		float width = GUIState.ViewPort.width;
		float height = GUIState.ViewPort.height;
		
		_rectBackground = GUIState.ViewPort;
		// The message box takes the bottom quarter of the viewport, and the two list panels fill
		// the height above it.
		_rectMessageBox = new Rect(x, y + height - (height / 4), width, height / 4);
		_message = WELCOME_MESSAGE;
		
		// The menu box is six font sizes wide and is centred horizontally by starting three font
		// sizes left of the viewport midline.
		_rectMenu = new Rect(x + (width / 2) - (_fontSize * 3), _rectMessageBox.y - (height / 3) - (_fontSize * 3), _fontSize * 6, _fontSize * 7.5f);
		_menuItems = new string[] { "ITEMS", "STUDENTS", "LOG OUT" };
		_rectsMenu = new Rect[_menuItems.Length];
		for (int i = 0; i < _menuItems.Length; i++)
		{
			// Menu rows are 1.3 font sizes apart and indented 1.5 font sizes into the box.
			_rectsMenu[i] = new Rect(_rectMenu.x + (_fontSize * 1.5f), _rectMenu.y + (_fontSize * 1.3f * (i + 1)), _rectMenu.width, _fontSize * 1.5f);
		}
		_currentMenuitem = 0;
		
		_rectPlayerHeader = new Rect(x, y, width / 2, _fontSize * 2);
		_rectPlayer = new Rect(x, y + _rectPlayerHeader.height, _rectPlayerHeader.width, height - _rectPlayerHeader.height - _rectMessageBox.height);
		_rectStoredHeader = new Rect(x + _rectPlayerHeader.width, y, _rectPlayerHeader.width, _rectPlayerHeader.height);
		_rectStored = new Rect(_rectStoredHeader.x, _rectStoredHeader.y + _rectStoredHeader.height, _rectStoredHeader.width, _rectPlayer.height);
		_rectsPlayer = new Rect[MAX_ITEMS_SHOWN];
		_rectsPlayerSecondary = new Rect[MAX_ITEMS_SHOWN];
		_rectsStored = new Rect[MAX_ITEMS_SHOWN];
		_rectsStoredSecondary = new Rect[MAX_ITEMS_SHOWN];
		for (int i = 0; i < MAX_ITEMS_SHOWN; i++)
		{
			// Rows are two font sizes apart after a one font size top margin, so with a font size
			// of 16, row 2 sits 16 + 64 = 80 pixels below the panel top.
			_rectsPlayer[i] = new Rect(_rectPlayer.x + _fontSize * 2, _rectPlayer.y + _fontSize + (_fontSize * 2 * i), _rectPlayer.width - _fontSize * 2, _fontSize * 1.5f);
			// The amount or level label is a three font size wide box at the right end of its row,
			// shifted down one font size so it appears under the name.
			_rectsPlayerSecondary[i] = new Rect(_rectsPlayer[i].x + _rectsPlayer[i].width - _fontSize * 3, _rectsPlayer[i].y + _fontSize, _fontSize * 3, _fontSize * 1.5f);
			_rectsStored[i] = new Rect(_rectStored.x + _fontSize * 2, _rectStored.y + _fontSize + (_fontSize * 2 * i), _rectStored.width - _fontSize * 2, _fontSize * 1.5f);
			_rectsStoredSecondary[i] = new Rect(_rectsStored[i].x + _rectsStored[i].width - _fontSize * 3, _rectsStored[i].y + _fontSize, _fontSize * 3, _fontSize * 1.5f);
		}
		// Deactivating after layout keeps the screen hidden until it is activated from elsewhere,
		// while the rectangles already exist.
		gameObject.SetActive(false);
	}
	
	private void OnGUI()
	{
		GUI.depth = 2;
		GUI.skin = GUIState.GuiSkin;
		
		GUI.Box(_rectBackground, string.Empty);
		GUI.Box(_rectMessageBox, _message);
		if (_isSelectingMenu)
		{
			GUI.Box(_rectMenu, string.Empty);
			for (int i = 0; i < _menuItems.Length; i++)
			{
				GUI.Label(_rectsMenu[i], _menuItems[i]);
			}
		}
		else
		{
			// The header names the left column by mode and stays empty if neither flag is set.
			string headerText = string.Empty;
			if (_isManagingItems)
			{
				headerText = "Inventory";
			}
			else if (_isManagingStudents)
			{
				headerText = "Roster";
			}
			GUI.Box(_rectPlayerHeader, headerText);
			GUI.Box(_rectPlayer, string.Empty);
			GUI.Box(_rectStoredHeader, "Stored");
			GUI.Box(_rectStored, string.Empty);
			
			if (_isManagingItems)
			{
				for (int i = 0; i < MAX_ITEMS_SHOWN; i++)
				{
					//Player Inventory
					int index = i + _startIndexPlayer;
					Item item;
					int amount;
					// Rows whose lookup yields no item stay blank, which covers the slots past the
					// end of a short inventory.
					GameState.player.GetItemAndAmountAtIndex(index, out item, out amount);
					if (item != null)
					{
						GUI.Label(_rectsPlayer[i], item.Name);
						GUI.Label(_rectsPlayerSecondary[i], "x" + amount);
					}
					
					//Stash Inventory
					index = i + _startIndexStored;
					GameState.stash.GetItemAndAmountAtIndex(index, out item, out amount);
					if (item != null)
					{
						GUI.Label(_rectsStored[i], item.Name);
						GUI.Label(_rectsStoredSecondary[i], "x" + amount);
					}
				}
			}
			
			else if (_isManagingStudents)
			{
				for (int i = 0; i < MAX_ITEMS_SHOWN; i++)
				{
					//Player Roster
					int index = i + _startIndexPlayer;
					// Team is an array that may hold null slots, so both the length check and the
					// null check guard the drawing.
					if (index < GameState.player.Team.Length)
					{
						Student student = GameState.player.Team[index];
						if (student != null)
						{
							GUI.Label(_rectsPlayer[i], student.Name);
							GUI.Label(_rectsPlayerSecondary[i], "Lv " + student.Level);
						}
					}
					
					//Stash Roster
					index = i + _startIndexStored;
					if (index < GameState.stashedRoster.Count)
					{
						Student student = GameState.stashedRoster[index];
						if (student != null)
						{
							GUI.Label(_rectsStored[i], student.Name);
							GUI.Label(_rectsStoredSecondary[i], "Lv " + student.Level);
						}
					}
				}
			}
		}
		// The selector arrow is drawn last in every mode, at the position UpdateSelectorPosition
		// last computed.
		GUI.DrawTexture(_rectSelector, GUIState.Selector);
	}
	
	private void UpdateSelectorPosition()
	{
		Rect rect = new Rect();
		if (_isSelectingMenu)
		{
			rect = _rectsMenu[_currentMenuitem];
		}
		else if (_isSelectingStored)
		{
			// Subtracting the column's start index turns the absolute cursor into a visible row,
			// so the cursor must already lie inside the six-row window.
			rect = _rectsStored[_currentItem - _startIndexStored];
		}
		else
		{
			rect = _rectsPlayer[_currentItem - _startIndexPlayer];
		}
		// The arrow is a half font size square placed one font size left of the row; with font 20
		// and a row at y 200 of height 30, it lands at y 200 + 10 - 5 = 205.
		_rectSelector = new Rect(rect.x - _fontSize, rect.y + (rect.height / 3) - (_fontSize / 4), _fontSize / 2, _fontSize / 2);
	}
	
	public override void HandleDirection(Direction direction)
	{
		switch (direction)
		{
		case Direction.North:
			if (_isSelectingMenu)
			{
				if (_currentMenuitem > 0)
				{
					_currentMenuitem--;
				}
			}
			else if (_isManagingItems || _isManagingStudents)
			{
				// Both modes share North: it moves the cursor up and, if the cursor leaves the top
				// of the window, scrolls that column up by one so the cursor stays on row 0.
				if (_currentItem > 0)
				{
					_currentItem--;
					if (_isSelectingStored)
					{
						if (_currentItem < _startIndexStored)
							_startIndexStored--;
					}
					else
					{
						if (_currentItem < _startIndexPlayer)
							_startIndexPlayer--;
					}
				}
			}
			break;
		case Direction.South:
			if (_isSelectingMenu)
			{
				if (_currentMenuitem < _menuItems.Length - 1)
				{
					_currentMenuitem++;
				}
			}
			else if (_isManagingItems)
			{
				if (_isSelectingStored)
				{
					// South bounds the cursor by the length of the focused list, which differs
					// between stash items, player items, stored students and roster students.
					if (_currentItem < GameState.stash.GetNumberOfItems() - 1)
					{
						_currentItem++;
						// Once the cursor reaches the row just past the window, the window scrolls
						// down by one, keeping the cursor on the last visible row.
						if (_currentItem >= _startIndexStored + MAX_ITEMS_SHOWN)
							_startIndexStored++;
					}
				}
				else
				{
					if (_currentItem < GameState.player.GetNumberOfItems() - 1)
					{
						_currentItem++;
						if (_currentItem >= _startIndexPlayer + MAX_ITEMS_SHOWN)
							_startIndexPlayer++;
					}
				}
			}
			else if (_isManagingStudents)
			{
				if (_isSelectingStored)
				{
					if (_currentItem < GameState.stashedRoster.Count - 1)
					{
						_currentItem++;
						if (_currentItem >= _startIndexStored + MAX_ITEMS_SHOWN)
							_startIndexStored++;
					}
				}
				else
				{
					if (_currentItem < GameState.player.GetNumberOfStudentsInRoster() - 1)
					{
						_currentItem++;
						if (_currentItem >= _startIndexPlayer + MAX_ITEMS_SHOWN)
							_startIndexPlayer++;
					}
				}
			}
			break;
		case Direction.East:
			if (_isManagingItems)
			{
				// Switching columns is refused when the target list is empty, leaving focus where
				// it was.
				if (GameState.stash.GetNumberOfItems() > 0)
				{
					_isSelectingStored = true;
					// The cursor position carries over into the other column and is fitted to that
					// column's length and start index.
					DetermineCurrentItem(ref _startIndexStored, GameState.stash.GetNumberOfItems());
					GameState.soundManager.PlaySound("menu_up");
				}
			}
			else if (_isManagingStudents)
			{
				if (GameState.stashedRoster.Count > 0)
				{
					_isSelectingStored = true;
					DetermineCurrentItem(ref _startIndexStored, GameState.stashedRoster.Count);
					GameState.soundManager.PlaySound("menu_up");
				}
			}
			break;
		case Direction.West:
			if (_isManagingItems)
			{
				if (GameState.player.GetNumberOfItems() > 0)
				{
					_isSelectingStored = false;
					DetermineCurrentItem(ref _startIndexPlayer, GameState.player.GetNumberOfItems());
					GameState.soundManager.PlaySound("menu_down");
				}
			}
			else if (_isManagingStudents)
			{
				if (GameState.player.GetNumberOfStudentsInRoster() > 0)
				{
					_isSelectingStored = false;
					DetermineCurrentItem(ref _startIndexPlayer, GameState.player.GetNumberOfStudentsInRoster());
					GameState.soundManager.PlaySound("menu_down");
				}
			}
			break;
		}
		// The selector is recomputed after every direction, including ignored ones.
		UpdateSelectorPosition();
	}
	
	/// <summary>
	/// Fits _currentItem, treated here as a row within the window, into a list of totalItems
	/// entries whose window starts at startIndex, then turns it back into an absolute index. For
	/// row 2, start 3 and 4 items, the loop lowers the row to 0 (0 + 3 &lt; 4), and the last step
	/// yields 3. If the row goes negative, the window start moves to the last entry and the cursor
	/// lands on it.
	/// </summary>
	private void DetermineCurrentItem(ref int startIndex, int totalItems)
	{
		while (_currentItem + startIndex >= totalItems)
		{
			_currentItem--;
		}
		if (_currentItem < 0)
		{
			_currentItem = 0;
			startIndex = totalItems - 1;
		}
		if (_currentItem - startIndex < 0)
		{
			_currentItem += startIndex;
		}
	}
	
	public override void HandleAButton()
	{
		if (_isSelectingMenu)
		{
			// The menu text is lower-cased before matching, so the case labels must stay lower
			// case.
			switch (_menuItems[_currentMenuitem].ToLower())
			{
			case "items":
				_isManagingItems = true;
				_isSelectingMenu = false;
				break;
			case "students":
				_isManagingStudents = true;
				_isSelectingMenu = false;
				break;
			case "search":
				_message = GenerateRandomString(10);
				break;
			case "log out":
				GameState.CloseStash();
				break;
			}
		}
		else if (_isManagingItems)
		{
			if (_isSelectingStored)
			{
				Item item;
				int amount;
				// Moving from stash to player takes one unit of the highlighted stash item.
				GameState.stash.GetItemAndAmountAtIndex(_currentItem, out item, out amount);
				GameState.stash.Remove(item, 1);
				GameState.player.AddItem(item);
				
				// When the stash list empties, focus jumps to the player column. When the cursor
				// now points past the end, moving North pulls the cursor and window back onto the
				// new last entry.
				if (GameState.stash.GetNumberOfItems() == 0)
				{
					_isSelectingStored = false;
					DetermineCurrentItem(ref _startIndexPlayer, GameState.player.GetNumberOfItems());
				}
				else if (GameState.stash.GetNumberOfItems() - 1 < _currentItem)
				{
					HandleDirection(Direction.North);
				}
			}
			else if (!_isSelectingStored && GameState.player.GetNumberOfItems() > 0)
			{
				Item item;
				int amount;
				GameState.player.GetItemAndAmountAtIndex(_currentItem, out item, out amount);
				GameState.player.RemoveItem(item);
				GameState.stash.Add(item);
				
				if (GameState.player.GetNumberOfItems() == 0)
				{
					_isSelectingStored = true;
					DetermineCurrentItem(ref _startIndexStored, GameState.stash.GetNumberOfItems());
				}
				else if (GameState.player.GetNumberOfItems() - 1 < _currentItem)
				{
					HandleDirection(Direction.North);
				}
			}
		}
		else if (_isManagingStudents)
		{
			if (_isSelectingStored)
			{
				// A stored student is only taken when the roster has fewer than six members;
				// otherwise the message box reports that the roster is full.
				if (GameState.player.GetNumberOfStudentsInRoster() < 6)
				{
					Student playerStudent = GameState.stashedRoster[_currentItem];
					GameState.player.AddStudent(playerStudent, true);
					GameState.stashedRoster.RemoveAt(_currentItem);
					
					if (GameState.stashedRoster.Count == 0)
					{
						_isSelectingStored = false;
					}
					else if (GameState.stashedRoster.Count - 1 < _currentItem)
					{
						HandleDirection(Direction.North);
					}
				}
				else
				{
					_message = "Roster is full!";
				}
			}
			else if (!_isSelectingStored)
			{
				// The roster must keep at least one student, so its last member cannot be stored.
				if (GameState.player.GetNumberOfStudentsInRoster() > 1)
				{
					Student playerStudent = GameState.player.Team[_currentItem];
					// The stash receives a clone of the student before the original is removed
					// from the team.
					GameState.stashedRoster.Add(playerStudent.Clone(true));
					GameState.player.RemoveStudentAtIndex(_currentItem);
					
					// If the cursor now points past the end of the roster, North moves it back
					// onto the last student.
					if (GameState.player.GetNumberOfStudentsInRoster() - 1 < _currentItem)
					{
						HandleDirection(Direction.North);
					}
				}
				else
				{
					_message = "Must keep 1 student in roster!";
				}
			}
		}
		UpdateSelectorPosition();
	}
	
	/// <summary>
	/// B steps back one level: from a managing view to the menu, or from the menu out of the stash.
	/// In every case the cursor, scroll offsets, column focus and message are reset, so reopening a
	/// view starts at the top of the player column.
	/// </summary>
	public override void HandleBButton()
	{
		if (_isManagingItems)
		{
			_isManagingItems = false;
		}
		else if (_isManagingStudents)
		{
			_isManagingStudents = false;
		}
		else
		{
			GameState.CloseStash();
		}
		
		_currentItem = 0;
		_startIndexPlayer = 0;
		_startIndexStored = 0;
		_isSelectingStored = false;
		_isSelectingMenu = true;
		_message = WELCOME_MESSAGE;
		UpdateSelectorPosition();
	}
	
	public override void HandleStartButton()
	{
	}

	/// <summary>
	/// Puts the menu cursor and item cursor back to 0 and restores the welcome message; scroll
	/// offsets and mode flags keep their values.
	/// </summary>
	public void ResetUI()
	{
		_currentMenuitem = 0;
		_currentItem = 0;
		UpdateSelectorPosition();
		_message = WELCOME_MESSAGE;
	}
	
	private string GenerateRandomString(int length)
	{
		string randomString = string.Empty;
		System.Random random = new System.Random();
		for (int i = 0; i < length; i++)
		{
			randomString += System.Convert.ToChar(System.Convert.ToInt32(System.Math.Floor(26 * random.NextDouble() + 65)));
		}
		return randomString;
	}
}
