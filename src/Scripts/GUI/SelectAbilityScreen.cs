/*
 * Ability picker drawn as a centred box with a prompt above it, listing up to four abilities.
 * NewSelection must run first: it supplies the list, resets the cursor and the cancel flag, and
 * picks the prompt. A records the highlighted index and ability, and B sets DidCancel. Both hand
 * control back through GameState.FinishedSelectingAbility, where the caller reads these
 * properties.
 */
using UnityEngine;
using System.Collections.Generic;

public class SelectAbilityScreen : GameScreen {
	
	private Rect _rectBackground;
	private Rect _rectSelector;
	private Rect _rectMessage;
	private Rect[] _rectsAbilities;
	private string _message;
	private List<Ability> _abilities;
	private int _currentAbility;
	private int _fontSize;
	
	public Ability SelectedAbility {get; private set;}
	/// <summary>
	/// This dereferences SelectedAbility, so it only has meaning after A; a cancel leaves any
	/// earlier selection in place.
	/// </summary>
	public int SelectedAbilityID { get { return SelectedAbility.ID; } }
	public int SelectedAbilityIndex { get; private set; }
	public bool DidCancel { get; private set; }
	
	private void Start() {
		Type = ScreenType.SelectAbility;
		_fontSize = GUIState.GuiSkin.label.fontSize;
		var width = GUIState.Width / 2;
		var height = GUIState.Height / 3;
		var x = GUIState.ViewPort.x + GUIState.ViewPort.width / 2f - width / 2f;
		var y = GUIState.ViewPort.y + GUIState.ViewPort.height / 2f - height / 2f;
		_rectBackground = new Rect(x, y, width, height);
		
		// message rect
		_rectMessage = new Rect(_rectBackground.x, _rectBackground.y - _fontSize * 2, _rectBackground.width, _fontSize * 3);
		
		// Ability Rects
		_rectsAbilities = new Rect[4];
		// Only four row rects exist, so the list can hold at most four abilities. Rows are 1.5
		// font sizes tall but only 1.2 apart, which is 24 units at font size 20.
		_rectsAbilities[0] = new Rect(_rectBackground.x + (_fontSize * 1.5f), _rectMessage.y + _rectMessage.height + _fontSize/2, _fontSize * 20, _fontSize * 1.5f);
		_rectsAbilities[1] = new Rect(_rectsAbilities[0].x, _rectsAbilities[0].y + _fontSize * 1.2f, _rectsAbilities[0].width, _rectsAbilities[0].height);
		_rectsAbilities[2] = new Rect(_rectsAbilities[1].x, _rectsAbilities[1].y + _fontSize * 1.2f, _rectsAbilities[1].width, _rectsAbilities[1].height);
		_rectsAbilities[3] = new Rect(_rectsAbilities[2].x, _rectsAbilities[2].y + _fontSize * 1.2f, _rectsAbilities[2].width, _rectsAbilities[2].height);
		
		gameObject.SetActive(false);
	}
	
	private void OnGUI() {
		GUI.depth = 2;
		GUI.skin = GUIState.GuiSkin;
		GUI.Box(_rectBackground, string.Empty);
		
		GUI.Box(_rectMessage, _message);
		
		for (int i = 0; i < _abilities.Count; ++i) {
			GUI.Label(_rectsAbilities[i], _abilities[i].Name);
		}
		
		GUI.DrawTexture(_rectSelector, GUIState.Selector);
	}
	
	private void UpdateSelectorPosition() {
		var r = _rectsAbilities[_currentAbility];
		_rectSelector = new Rect(r.x - _fontSize, r.y + r.height / 3f - _fontSize / 4, _fontSize / 2, _fontSize / 2);	
	}
	
	#region GameScreen Overrides
	
	public override void HandleDirection(Direction in_direction) {
		switch (in_direction) {
			case Direction.North:
				if (_currentAbility > 0) {
					--_currentAbility;
				}
				break;
			case Direction.South:
				if (_currentAbility < _abilities.Count - 1) {
					++_currentAbility;
				}
				break;	
		}
		UpdateSelectorPosition();
	}
	
	public override void HandleAButton() {
		// Select Ability and go back to combat screen
		SelectedAbilityIndex = _currentAbility;
		// An empty list makes this index out of range, so at least one ability is required.
		SelectedAbility = _abilities[SelectedAbilityIndex];
		GameState.FinishedSelectingAbility();
	}
	
	public override void HandleBButton() {
		DidCancel = true;
		GameState.FinishedSelectingAbility();
	}
	
	public override void HandleStartButton() {
		
	}
	
	#endregion GameScreen Overrides
	
	// Custom Functions
	public void NewSelection(List<Ability> in_abilities, string in_newAbilityName = "") {
		_abilities = in_abilities;
		_currentAbility = 0;
		UpdateSelectorPosition();
		
		if (string.IsNullOrEmpty(in_newAbilityName)) {
			_message = "Select ability to replace.";
		}
		else {
			_message = "To learn \"" + in_newAbilityName + "\", replace a move:";
		}
		
		DidCancel = false;
	}
	
}
