/*
 * Scrolling credits screen. Start builds two columns of text from fixed lists plus a
 * comma-separated text file loaded through DAL: roles and section titles on the left, names on the
 * right. Update moves both columns up each frame. Skip resets the position and returns to the
 * previous screen; it runs once the text has scrolled off the top, or when A, B or Start is
 * pressed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CreditsScreen : GameScreen {
	public Texture2D Background;
	
	private Dictionary<string, string> _devTeam;
	private List<string> _businessPartners;
	private List<string> _businessContributors;
	private List<string> _characterContributors;
	private List<string> _otherContributors;
	
	private Rect _rectCreditsLeft;
	private Rect _rectCreditsRight;
	
	private string _creditsLeft;
	private string _creditsRight;
	
	private float _yPos;
	
	public float ScrollSpeed = 1f;
	
	void Start () {
		
		_yPos = GUIState.Height;
		
		_devTeam = new Dictionary<string, string>() {
			{"Sam Rivera", "Creative Lead"}, 
			{"Jordan Blake", "Technical Lead"}, 
			{"Casey Lind", "Writing/Marketing"}, 
			{"Taylor Reed", "Creative Designer"},
		};
		
		_businessPartners = new List<string>() {
			{"Polaris"}, 
			{"Scramble"}, 
			{"Mechanical Advantage"},
		};
		
		_businessContributors = new List<string>() {
			{"Inverted Gear"},
			{"Jiu-Jitsu Magazine"},
			{"Origin Gis"},
			{"Q5 Supplements"},
		};
		
		_characterContributors = new List<string>() {
			{"Chris Hale"},
			{"Drew Park"},
		};
		
		_otherContributors = new List<string>();
		string creditsText = DAL.LoadTextFile("core/credits");
		// Entries are split on commas only and are not trimmed. Spaces around names are kept, and
		// a final comma adds an empty trailing entry.
		string[] contributors = creditsText.Split(new char[] {','});
		foreach (string contributor in contributors) {
			_otherContributors.Add(contributor);
		}
		
		
		_creditsLeft = "Development Team";
		// Every append of line breaks goes to both strings, so the nth line of each column stays
		// on the same row.
		WriteToBothCredits("\n\n\n");
		
		foreach (var member in _devTeam) {
			_creditsLeft += member.Value + ":";
			_creditsRight += member.Key;
			WriteToBothCredits("\n\n");
		}
		
		WriteToBothCredits("\n\n\n");
		
		_creditsLeft += "Partners";
		WriteToBothCredits("\n");
		foreach (string partner in _businessPartners) {
			_creditsRight += partner;
			WriteToBothCredits("\n");
		}
		
		WriteToBothCredits("\n\n\n");
		
		_creditsLeft += "Sponsors";
		WriteToBothCredits("\n");
		foreach (string sponsor in _businessContributors) {
			_creditsRight += sponsor;
			WriteToBothCredits("\n");
		}
		
		WriteToBothCredits("\n\n\n");
		
		_creditsLeft += "Character Sponsors";
		WriteToBothCredits("\n");
		foreach (var contributor in _characterContributors) {
			_creditsRight += contributor;
			WriteToBothCredits("\n");
		}
		
		WriteToBothCredits("\n\n\n");
		
		_creditsLeft += "Special Thanks";
		WriteToBothCredits("\n\n");
		
		// Special thanks are laid out in pairs, even indices on the left and odd on the right.
		// With five names, the last row has only a left entry.
		for (int i = 0; i < _otherContributors.Count; i += 2) {
			_creditsLeft += _otherContributors[i];
			if (i + 1 < _otherContributors.Count) {
				_creditsRight += _otherContributors[i + 1];
			}
			WriteToBothCredits("\n");
		}
		
		float fontSize = GUIState.GuiSkin.label.fontSize;
		float totalLines = _devTeam.Count + _businessPartners.Count + 
			               _businessContributors.Count + _characterContributors.Count + 
			               _otherContributors.Count + 6;
		// Height is one font size per listed entry, plus six.
		float height = (totalLines) * fontSize;
		_rectCreditsLeft = new Rect(GUIState.ViewPort.x, 
		                           _yPos, 
		                           GUIState.Width / 2 - fontSize, 
		                           height);
		_rectCreditsRight = new Rect(GUIState.ViewPort.x + GUIState.Width / 2, 
		                            _yPos, 
		                            GUIState.Width / 2,
		                            height);
		
		gameObject.SetActive(false);
	}
	
	void Update () {
		// Speed scales with screen height. With ScrollSpeed 1 and a height of 600, the text rises
		// 6 pixels per second.
		_yPos -= Time.deltaTime * ScrollSpeed * GUIState.Height/100;
		
		_rectCreditsLeft.y = _yPos;
		_rectCreditsRight.y = _yPos;
		
		// Ends once the bottom of the column block has passed above the top of the screen.
		if (_yPos + _rectCreditsLeft.height <= 0) {
			Skip();
		}
	}
	
	void OnGUI() {
		GUI.depth = 2;
		GUI.skin = GUIState.GuiSkin;
		
		GUI.DrawTexture(GUIState.ViewPort, Background);
		
		// GUI.skin refers to the shared skin object, so these settings outlast this call. Only the
		// text color is set back at the end.
		GUI.skin.label.alignment = TextAnchor.UpperRight;
		GUI.skin.label.normal.textColor = GUIState.White;
		GUI.Label(_rectCreditsLeft, _creditsLeft);
		
		GUI.skin.label.alignment = TextAnchor.UpperLeft;
		GUI.Label(_rectCreditsRight, _creditsRight);
		
		GUI.skin.label.normal.textColor = GUIState.Black;
	}
	
	private void WriteToBothCredits(string in_value) {
		_creditsLeft += in_value;
		_creditsRight += in_value;
	}
	
	private void Skip() {
		// Resetting to the bottom lets the credits start over the next time the screen is shown.
		_yPos = GUIState.Height;
    	_rectCreditsLeft.y = _yPos;
		_rectCreditsRight.y = _yPos;
		
		GUIState.PreviousScreen();
	}
	
	public override void HandleDirection (Direction in_direction) {
		// Do nothing.
	}

	public override void HandleAButton () {
		Skip();
	}

	public override void HandleBButton () {
		Skip();
	}

	public override void HandleStartButton () {
		Skip();
	}
}
