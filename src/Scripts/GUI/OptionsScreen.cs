/*
 * Options screen with three fixed rows: sound, green mode and return. Start lays out the rows once
 * and hides the object. OnGUI rebuilds both status strings each frame from AudioListener.volume
 * and GameState, so a toggle shows without any extra refresh. HandleAButton dispatches on the
 * selected row index, so the rect order and that switch must match.
 */
using UnityEngine;

public class OptionsScreen : GameScreen {
	
	private Rect _rectBackground;
	private Rect _rectSelector;
	private Rect[] _rectsOptions;
	private int _numberOfOptions = 3;
	private int _currentSelection;
	private int _fontSize;
	
	private void Start() {
		Type = ScreenType.Options;
		_fontSize = GUIState.GuiSkin.label.fontSize;
		var boxMargin = _fontSize;
		
		_rectBackground = new Rect(GUIState.ViewPort.x, GUIState.ViewPort.y, GUIState.ViewPort.width, GUIState.ViewPort.height);
		
		// Sound
		_rectsOptions = new Rect[_numberOfOptions];
		// Rows are inset two margins from the top-left; the green-mode row sits two margins lower,
		// and Return is pinned one margin above the bottom edge.
		_rectsOptions[0] = new Rect(_rectBackground.x + (boxMargin) * 2, _rectBackground.y + (boxMargin) * 2, _rectBackground.width - boxMargin, _fontSize * 1.5f);
		
		// Green Mode
		_rectsOptions[1] = new Rect(_rectsOptions[0].x, _rectsOptions[0].y + (boxMargin) * 2, _rectsOptions[0].width, _rectsOptions[0].height);
		
		// Back
		_rectsOptions[2] = new Rect(_rectsOptions[0].x, _rectBackground.y + _rectBackground.height - _rectsOptions[0].height - boxMargin, _rectsOptions[0].width, _rectsOptions[0].height);
		
		_currentSelection = 0;
		UpdateSelectorPosition();
		
		gameObject.SetActive(false);
	}
	
	private void OnGUI() {
		GUI.depth = 2;
		GUI.skin = GUIState.GuiSkin;
		
		GUI.Box(_rectBackground, string.Empty);
		
		string soundStatus = string.Empty;
		// Any volume at or below zero counts as off; the capitalised word marks the active state.
		if (AudioListener.volume <= 0f) {
			soundStatus = "on / OFF";
		}
		else {
			soundStatus = "ON / off";
		}
		
		string greenModeStatus = string.Empty;
		if (GameState.IsGreenMode) {
			greenModeStatus = "ON / off";
		}
		else {
			greenModeStatus = "on / OFF";
		}
		
		GUI.Label(_rectsOptions[0], "Sound:      " + soundStatus);
		GUI.Label(_rectsOptions[1], "Green Mode: " + greenModeStatus);
		GUI.Label(_rectsOptions[2], "Return");
		
		GUI.DrawTexture(_rectSelector, GUIState.Selector);
	}


	private void UpdateSelectorPosition() {
		var r = _rectsOptions[_currentSelection];
		// _fontSize is an int, so the quarter and the half divide as integers; font size 18 gives
		// an offset of 4 and a 9-unit selector.
		_rectSelector = new Rect(r.x - _fontSize, r.y + r.height / 3f - _fontSize / 4, _fontSize / 2, _fontSize / 2);	
	}
	
	#region GameScreen Overrides

	public override void HandleDirection(Direction in_direction) {
		switch (in_direction) {
			case Direction.North:
				if (_currentSelection > 0) {
					--_currentSelection;
				}
				break;
			case Direction.South:
				if (_currentSelection < _numberOfOptions - 1) {
					++_currentSelection;
				}
				break;	
		}
		UpdateSelectorPosition();
	}
	
	public override void HandleAButton() {
		switch (_currentSelection) {
			case 0:
				GameState.ToggleSound();
				break;
			case 1:
				GameState.ToggleGreenMode();
				break;
			case 2:
				GUIState.PreviousScreen();
				break;	
		}
	}
	
	public override void HandleBButton() {
		GUIState.PreviousScreen();
	}
	
	public override void HandleStartButton() {
		
	}
	
	#endregion GameScreen Overrides
}
