/*
 * Modal yes/no dialog: a centered box with a title, two options and a selector texture beside the
 * highlighted one. Start lays out every rectangle once from the skin font size and viewport, then
 * hides the object. Callers pass the title and callback through Setup. Direction input moves the
 * selection, and A either runs the callback or returns to the previous screen.
 */
using UnityEngine;
using System;

public class ConfirmScreen : GameScreen {
	
	private Rect _rectBackground;
	
	private Rect _rectSelector;
	
	private Rect _rectTitle;
	
	private Rect[] _rectsOptions;
	
	private string[] _menuOptions;
	
	private int _currentSelection;
	
	private int _fontSize;
	
	private string _title;
	
	private Action _confirmationFunction;
	
	void Start () {
		Type = ScreenType.Confirm;
		
		_fontSize = GUIState.GuiSkin.label.fontSize;
		
		_menuOptions = new string[] {"Yes", "No"};
		
		float width = GUIState.Width / 2;
		// Two option rows plus two rows of padding, each 1.5 font sizes tall, so a font size of 20
		// gives a box 120 high.
		float height = _fontSize * (_menuOptions.Length + 2) * 1.5f;
		
		float x = GUIState.ViewPort.x + GUIState.ViewPort.width / 2 - (width / 2);
		float y = GUIState.ViewPort.y + GUIState.ViewPort.height / 2 - (height / 2);
		
		_rectBackground = new Rect(x, y, width, height);
		
		_rectTitle = new Rect(_rectBackground.x + _fontSize, 
		                      _rectBackground.y + _fontSize, 
		                      _rectBackground.width - _fontSize, 
		                      _fontSize * 1.5f);
		
		_rectsOptions = new Rect[_menuOptions.Length];
		
		float indentionAmount = _fontSize * 3;
		
		for (int i = 0; i < _rectsOptions.Length; i++) {
			// Rows start just below the title. With font size 20, option 0 sits 50 below the box
			// top and option 1 sits 80 below it.
			_rectsOptions[i] = new Rect(_rectBackground.x + indentionAmount, 
			                            _rectBackground.y + _fontSize + (_fontSize * 1.5f * (i + 1)), 
			                            _rectBackground.width - indentionAmount, 
			                            _fontSize * 1.5f);
		}
		
		UpdateSelectorPosition();
		
		gameObject.SetActive(false);
	}
	
	void OnGUI () {
		GUI.depth = 2;
		GUI.skin = GUIState.GuiSkin;
		
		GUI.Box(_rectBackground, string.Empty);
		
		for (int i = 0; i < _menuOptions.Length; i++) {
			GUI.Label(_rectsOptions[i], _menuOptions[i]);
		}
		
		GUI.Label(_rectTitle, _title);
		
		GUI.DrawTexture(_rectSelector, GUIState.Selector);
	}
	
	private void UpdateSelectorPosition() {
		Rect rectOption = _rectsOptions[_currentSelection];
		
		// _fontSize is an int, so the divisions truncate. A size of 18 gives a 9-pixel square
		// placed 18 pixels left of the option text.
		_rectSelector = new Rect(rectOption.x - _fontSize, 
		                         rectOption.y + (rectOption.height / 3) - (_fontSize/4), 
		                         _fontSize/2, 
		                         _fontSize/2);
	}
	
	public override void HandleDirection (Direction in_direction) {
		switch (in_direction) {
		case Direction.North:
			if (_currentSelection > 0) { 
				_currentSelection--;
			}
			break;
		
		case Direction.South:
			if (_currentSelection < _menuOptions.Length-1) { 
				_currentSelection++;
			}
			break;
		}
		
		UpdateSelectorPosition();
	}

	public override void HandleAButton () {
		// Dispatch is by the lowercased label text, so an option renamed without matching these
		// cases does nothing. Yes runs the callback and does not leave the screen itself.
		string optionChoice = _menuOptions[_currentSelection].ToLower();
		
		switch(optionChoice) {
		case "yes": 
			_confirmationFunction();
			break;
			
		case "no":
			GUIState.PreviousScreen();
			break;
		}
	}

	public override void HandleBButton () {
		GUIState.PreviousScreen();
	}

	public override void HandleStartButton () {
		// Empty, do nothing...
	}
	
	/// <summary>
	/// The callback must be set here before Yes is chosen, because HandleAButton invokes it
	/// directly. Setup does not reset the selection, so the cursor stays where it was last left.
	/// </summary>
	public void Setup(string in_title, Action in_confirmationFunction) {
		_title = in_title;
		_confirmationFunction = in_confirmationFunction; 
	}
}
