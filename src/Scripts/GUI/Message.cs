/*
 * Holds a message's text and display duration; the name-and-message constructor joins its parts
 * with one space, and the constructors without a duration use three seconds.
 */
using UnityEngine;

public class Message {
	
	private string _text;
	private float _duration;
	private float _defaultDuration = 3f;
	
	public Message(string in_text) {
		_text = in_text;
		_duration = _defaultDuration;
	}
	
	public Message(string in_text, float in_duration) {
		_text = in_text;
		_duration = in_duration;
	}
	
	public Message(string in_name, string in_message) {
		_text = in_name;
		_text += " " + in_message;
		_duration = _defaultDuration;
	}
	
	public string Text { get { return _text; } }
	public float Duration { get { return _duration; } }
}
