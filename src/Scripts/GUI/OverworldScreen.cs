/*
 * Overworld message box that shows queued messages one at a time. For a choice, it lists the
 * options under the front message with a selector beside the current one. AddMessage and AddChoice
 * enqueue a message, raise the display flags and move the box to its bottom position. A dequeues
 * the front message, clears IsDisplayingMessage once the queue is empty, and reports the
 * highlighted choice through GameState.SelectChoice.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class OverworldScreen : GameScreen {
	
	private bool _isMessageOnTop;
	
	// TextBox
	private Rect _rectBackground;
	private Rect _rectMessage;
	private float yPosBackgroundTop;
	private float yPosBackgroundBottom;
	private float yPosMessageTop;
	private float yPosMessageBottom;
	private Queue<Message> _messages;
	
	// Choices
	private int _currentChoice;
	private List<string> _choices;
	private float choiceSelectorStartY;
	private Rect _rectChoiceSelector; // back to HQ, view assignments
	
	#region Getters and Setters
	public bool IsDisplayingMessage { get; private set; }
	public bool IsDisplayingChoice { get; private set; }
	#endregion Getters and Setters
	
	private void Start() {
		Type = ScreenType.Overworld;
		var fontSize = GUIState.GuiSkin.label.fontSize;
		yPosBackgroundTop = GUIState.ViewPort.y;
		// The box covers one third of the viewport height, so its lower position starts two-thirds
		// down; viewport y 0 and height 600 give a box at 400, 200 tall, whose text sits at 420
		// and is 160 tall with font 20.
		yPosBackgroundBottom = GUIState.ViewPort.y + GUIState.ViewPort.height * 2f/3f;
		yPosMessageTop = yPosBackgroundTop + fontSize;
		yPosMessageBottom = yPosBackgroundBottom + fontSize;
		
		_rectBackground = new Rect(GUIState.ViewPort.x, yPosBackgroundTop, GUIState.ViewPort.width, GUIState.ViewPort.height / 3f);
		_rectMessage = new Rect(_rectBackground.x + fontSize, yPosMessageTop, _rectBackground.width - fontSize * 2, _rectBackground.height - fontSize * 2);
		
		choiceSelectorStartY = _rectMessage.y + _rectMessage.height / 4f;
		_rectChoiceSelector = new Rect(GUIState.ViewPort.x, choiceSelectorStartY, fontSize, fontSize);
			
		_messages = new Queue<Message>();
		
		IsDisplayingMessage = false; // starts with no message	
		IsDisplayingChoice = false;
		
		_choices = new List<string>();
		
		// Start hidden
		gameObject.SetActive(false);
	}
	
	private void OnGUI() {
		GUI.depth = 2;
		GUI.skin = GUIState.GuiSkin;
		// IsDisplayingMessage is true only while the queue is non-empty, which keeps Peek below
		// from throwing.
		if (IsDisplayingMessage) {
			GUI.Box(_rectBackground, string.Empty);
			
			if (IsDisplayingChoice == false) {
				// Show a single message
				GUI.Label(_rectMessage, _messages.Peek().Text);
			}
			else {
				// Show single message and choices
				var text = _messages.Peek().Text;
				// Choices are appended as extra lines of the front message, so they appear with
				// whichever message is currently at the head of the queue.
				foreach(var choice in _choices) {
					text += "\n" + choice;
				}
				GUI.Label(_rectMessage, text);
				GUI.DrawTexture(new Rect(_rectChoiceSelector.x, choiceSelectorStartY + _currentChoice * _rectChoiceSelector.height, _rectChoiceSelector.width, _rectChoiceSelector.height), GUIState.Selector);
			}
		}
	}
	
	public override void AddMessage(Message in_message) {
		_messages.Enqueue(in_message);
		IsDisplayingMessage = true;
		
		PlaceMessageOnTopOrBottom();
	}
	
	public void PlaceMessageOnTopOrBottom() {
		_isMessageOnTop = false; // always on bottom
		if (_isMessageOnTop) {
			_rectBackground = new Rect(_rectBackground.x, yPosBackgroundTop, _rectBackground.width, _rectBackground.height);
			_rectMessage = new Rect(_rectMessage.x, yPosMessageTop, _rectMessage.width, _rectMessage.height);
		}
		else {
			_rectBackground = new Rect(_rectBackground.x, yPosBackgroundBottom, _rectBackground.width, _rectBackground.height);
			_rectMessage = new Rect(_rectMessage.x, yPosMessageBottom, _rectMessage.width, _rectMessage.height);
		}
		
		// In the example above the selector starts at 420 + 160 / 4 = 460, and each later choice
		// is drawn one font size lower.
		choiceSelectorStartY = _rectMessage.y + _rectMessage.height / 4f;
	}
	
	public void AddChoice(string in_text, List<string> in_options) {
		var m = new Message(in_text);
		AddMessage(m);
		// This keeps the caller's list itself, not a copy.
		_choices = in_options;
		_currentChoice = 0;
		IsDisplayingChoice = true;
		
	}
	
	#region GameScreen Overrides
	
	public override void HandleAButton() {
		if (IsDisplayingMessage) {
			_messages.Dequeue();
			if (_messages.Count <= 0) {
				IsDisplayingMessage = false;
			}
			// The choice is reported when A dismisses the message it is shown with, after the
			// dequeue above.
			if (IsDisplayingChoice) {
				GameState.SelectChoice(_currentChoice);
				IsDisplayingChoice = false;
			}
		}
	}
	
	public override void HandleDirection(Direction in_direction) {
		if (IsDisplayingMessage && IsDisplayingChoice) {
			switch (in_direction) {
				case Direction.North:
					if (_currentChoice > 0) {
						--_currentChoice;	
					}
					break;
				case Direction.South:
					if (_currentChoice < _choices.Count - 1) {
						++_currentChoice;	
					}
					break;
			}
		}
	}
	
	public override void HandleBButton() {
		
	}
	
	public override void HandleStartButton() {
		
	}
	
	#endregion GameScreen Overrides
	
}
