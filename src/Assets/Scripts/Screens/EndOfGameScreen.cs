/*
 * Full-screen closing screen. It draws a title image, using a green variant when
 * GameState.IsGreenMode is set, with a short line above it and a closing message below. Any of the
 * A, B or Start buttons returns to the previous screen.
 */
using UnityEngine;

public class EndOfGameScreen : GameScreen {
	public Texture2D endGameTexture;
	public Texture2D endGameTextureGreen;
	
	private Rect _rectBackground;
	private Rect _rectMainLabel;
	private Rect _rectDescription;
	private Rect _rectPrefix;
	
	private int _fontSize;
	
	void Start () {
		Type = ScreenType.EndOfGame;
		
		_fontSize = GUIState.GuiSkin.label.fontSize;
		
		float spacingBetweenLabels = _fontSize; 
		
		_rectBackground = GUIState.FullScreenRect();
		float width = _rectBackground.width;
		float height = width / 3;
		// The image spans the full width, is a third of that in height, and is centered 30% down.
		// A 900 by 600 screen gives a 300-high image with its top at y 30.
		_rectMainLabel = new Rect(_rectBackground.x, _rectBackground.y + (_rectBackground.height * 6 / 20) - (height / 2), width, height);
		
		_rectDescription = new Rect(_rectMainLabel.x + spacingBetweenLabels,
		                            _rectMainLabel.y + (_rectMainLabel.height) + spacingBetweenLabels,
		                            _rectMainLabel.width - (spacingBetweenLabels * 2),
		                            _fontSize * 20);
		
		// Starts one font size above the image, so its three-line height overlaps the image top.
		_rectPrefix = new Rect(_rectMainLabel.x, _rectMainLabel.y - _fontSize, _rectMainLabel.width, _fontSize * 3);
		
		gameObject.SetActive(false);
	}
	
	void OnGUI() {
		GUI.depth = 2;
		GUI.skin = GUIState.GuiSkin;
		
		GUI.Box(_rectBackground, string.Empty);
		
		// Alignment is changed on the shared skin, so it is set back to UpperLeft at the end of
		// OnGUI.
		GUI.skin.label.alignment = TextAnchor.UpperCenter;
		GUI.Label(_rectPrefix, "Drasarel & Talvito present...");
		
		if (GameState.IsGreenMode) {
			GUI.DrawTexture(_rectMainLabel, endGameTextureGreen);
		} else {
			GUI.DrawTexture(_rectMainLabel, endGameTexture);
		}
		GUI.Label(_rectDescription, "The End\n\nThank you for playing SBJJDS:CE!\n\n" + 
		          "Congratulations on defeating the McDojo Virus!  " + 
		          "Feel free to continue playing, and recruit as many students as you can!");
		
		GUI.skin.label.alignment = TextAnchor.UpperLeft;
	}
	
	public override void HandleDirection (Direction in_direction) {
		// Do nothing.
	}

	public override void HandleAButton () {
		GUIState.PreviousScreen();
	}

	public override void HandleBButton () {
		GUIState.PreviousScreen();
	}

	public override void HandleStartButton () {
		GUIState.PreviousScreen();
	}
}
