/*
 * Pause menu drawn as a box centred on the viewport. Start lays out one row per option and then
 * deactivates the object. OnGUI draws the rows and the selector. Direction input moves the
 * selection. The A button dispatches on the selected label's text to navigation, saving, or a quit
 * confirmation.
 */
using UnityEngine;

public class InGameMenu : GameScreen {
	
	private Rect 	_rectBackground;
	private Rect 	_rectSelector;
	private Rect[]	_rectsOptions;

	private string[]	_menuOptions;
	private bool[]		_isOptionImplemented;

	private int 	_currentSelection;
	private int 	_fontSize;

	void Start ()
	{
		Type = ScreenType.InGameMenu;

		_fontSize = GUIState.GuiSkin.label.fontSize;

		_menuOptions = new string[]{"Resume", "Team", "Item", "Save", "Options", "Quit Game"};
		_isOptionImplemented = new bool[]{true, true, true, true, true, true};

		float w = GUIState.Width / 2;
		// One extra row gives a margin: six options at font 25 make 7 × 25 × 1.5 = 262.5 pixels.
		float h = (_menuOptions.Length + 1) * _fontSize * 1.5f;
		
		float x = GUIState.ViewPort.x + GUIState.ViewPort.width / 2f - w / 2f;
		float y = GUIState.ViewPort.y + GUIState.ViewPort.height / 2f - h / 2f;
		
		_rectBackground = new Rect(x, y, w, h);

		_rectsOptions = new Rect[_menuOptions.Length];

		float offsetX = _fontSize * 3f;
		
		for(int i = 0; i < _rectsOptions.Length; i++)
		{
			// Rows start one font size below the top of the box and are 1.5 font sizes apart. They
			// are indented three font sizes to leave room for the selector.
			_rectsOptions[i] = new Rect(_rectBackground.x + offsetX,
			                            _rectBackground.y + _fontSize + _fontSize * 1.5f * i ,
			                            _rectBackground.width - offsetX,
			                            _fontSize*1.5f);
		}
		
		_currentSelection = 0;
		UpdateSelectorPosition();
		
		gameObject.SetActive(false);
	}
	
	void OnGUI ()
	{
		GUI.depth = 2;
		
		GUI.skin = GUIState.GuiSkin;
		
		GUI.Box (_rectBackground, string.Empty);

		for(int i = 0 ; i < _menuOptions.Length; i++)
		{
			if(_isOptionImplemented[i])
			{
				// The color is set on the shared skin, so it stays in effect for later labels
				// drawn with that skin.
				GUI.skin.label.normal.textColor = GUIState.Black;
			}
			else
			{
				GUI.skin.label.normal.textColor = GUIState.Grey;
			}
			GUI.Label(_rectsOptions[i], _menuOptions[i]);
		}

		GUI.DrawTexture(_rectSelector, GUIState.Selector);
	}

	private void UpdateSelectorPosition()
	{
		Rect currentRect = _rectsOptions[_currentSelection];
		
		// The selector is a square half a font size wide, one font size left of the row. _fontSize
		// / 2 is integer division.
		_rectSelector = new Rect(currentRect.x - _fontSize, currentRect.y + currentRect.height / 3 - _fontSize / 4, _fontSize / 2, _fontSize / 2);
	}

	public override void HandleDirection(Direction in_direction)
	{
		// The selection stops at the first and last rows and does not wrap. Other directions leave
		// it as is.
		switch(in_direction)
		{
		case Direction.North:
			if(_currentSelection > 0)
			{
				_currentSelection--;
			}
			break;
		case Direction.South:
			if(_currentSelection < _menuOptions.Length - 1)
			{
				_currentSelection++;
			}
			break;
		}
		
		UpdateSelectorPosition();
	}
	
	public override void HandleAButton ()
	{
		if(!_isOptionImplemented[_currentSelection])
		{
			return;
		}

		// Dispatch uses the lowercased label, so renaming an entry in _menuOptions needs the
		// matching case changed too.
		var item = _menuOptions[_currentSelection].ToLower();
		switch(item)
		{
		case "team":
			GUIState.ShowScreen(ScreenType.TeamReason);
			break;
		case "item":
			GUIState.ShowScreen(ScreenType.Inventory);
			break;
		case "save":
			GameState.SaveGame();
			GUIState.Alert("Save successful!");
			break;
		case "options":
			GUIState.ShowScreen(ScreenType.Options);
			break;
		case "resume":
			GUIState.PreviousScreen();
			break;
		case "quit game":

			GUIState.Confirm("Really quit?", Quit);
			break;
		}
	}

	private void Quit()
	{
		Application.Quit();
	}
	
	public override void HandleBButton ()
	{
		GUIState.PreviousScreen();
	}

	public override void HandleStartButton ()
	{
		GUIState.PreviousScreen();
	}
}
