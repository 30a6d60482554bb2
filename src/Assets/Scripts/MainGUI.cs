/*
 * Draws the device-style frame around the viewport: top and bottom panels, a directional pad, A, B
 * and Start buttons, and divider lines. Start computes every rectangle from the screen size and
 * GUIState's viewport, so GUIState.Initialize must already have run. It also publishes the pad's
 * direction hit areas and the button rectangles on GUIState.
 */
using UnityEngine;

public class MainGUI : MonoBehaviour {
	
	public Texture2D topTexture;
	public Texture2D bottomTexture;
	public Texture2D directionalPadTexture;
	public Texture2D aButtonTexture;
	public Texture2D bButtonTexture;
	public Texture2D startButtonTexture;
	public Texture2D linePixelTexture;
	
	private Rect _topRect;
	private Rect _bottomRect;
	private Rect _leftRect;
	private Rect _rightRect;
	private Rect _topLine;
	private Rect _bottomLine;

	private Rect _directionalPadRect;
	private Rect _aButtonRect;
	private Rect _bButtonRect;
	private Rect _startButtonRect;
	
	// Use this for initialization
	void Start () {

		// The bottom panel starts where the viewport ends: on a 900-pixel screen, 100 + 500 = 600.
		float bottomY = GUIState.ViewPort.y + GUIState.Height;

		_bottomRect = new Rect(0, bottomY, Screen.width, Screen.height / 2);
		_topRect = new Rect(0, 0, Screen.width, Screen.height / 9);
		
		_bottomLine = new Rect(0, bottomY, Screen.width, 1);
		_topLine = new Rect(0, _topRect.y + _topRect.height, Screen.width, 1);

		// Integer division happens before the conversion to float. A 600-pixel-wide screen gives a
		// 200-pixel pad centred on x 150, so its left edge is at x 50.
		float directionalPadDimension = Screen.width / 3;
		float offset = GUIState.GuiSkin.label.fontSize;
		_directionalPadRect = new Rect(Screen.width / 4 - (directionalPadDimension / 2), _bottomRect.y + offset, directionalPadDimension, directionalPadDimension);

		// Each direction's hit area covers a third of the pad and reaches one font size past the
		// pad's outer edge.
		GUIState.RectUp = new Rect(_directionalPadRect.x + _directionalPadRect.width / 4, _directionalPadRect.y - offset, _directionalPadRect.width / 2, _directionalPadRect.height / 3 + offset);
		GUIState.RectDown = new Rect(GUIState.RectUp.x, _directionalPadRect.y + _directionalPadRect.height * 2f / 3, _directionalPadRect.width / 2 , _directionalPadRect.height / 3 + offset);
		GUIState.RectLeft = new Rect(_directionalPadRect.x - offset, _directionalPadRect.y + _directionalPadRect.height / 4, _directionalPadRect.width / 3 + offset, _directionalPadRect.height / 2);
		GUIState.RectRight = new Rect(_directionalPadRect.x + _directionalPadRect.width * 2f / 3, _directionalPadRect.y + _directionalPadRect.height / 4, _directionalPadRect.width / 3 + offset, _directionalPadRect.height / 2);

		float buttonDimension = Screen.width / 6;
		// A sits at three quarters of the width. B is one button width left of A and one button
		// height lower.
		_aButtonRect = new Rect(Screen.width * 3 / 4, _directionalPadRect.y, buttonDimension, buttonDimension);
		_bButtonRect = new Rect(Screen.width * 3 / 4 - buttonDimension, _aButtonRect.y + _aButtonRect.height, buttonDimension, buttonDimension);
		GUIState.RectAButton = _aButtonRect;
		GUIState.RectBButton = _bButtonRect;



		_startButtonRect = new Rect(Screen.width / 2 - buttonDimension / 2, Screen.height - buttonDimension, buttonDimension, buttonDimension);
		GUIState.RectStartButton = _startButtonRect;
	}
	
	void OnGUI ()
	{ 
		// Lower GUI depth draws in front. Depth 0 therefore puts this frame over the screens,
		// which use depth 2.
		GUI.depth = 0;
		GUI.DrawTexture(_topRect, topTexture);
		GUI.DrawTexture(_bottomRect, bottomTexture);
		
		GUI.DrawTexture(_directionalPadRect, directionalPadTexture);
		
		GUI.DrawTexture(_aButtonRect, aButtonTexture);
		GUI.DrawTexture(_bButtonRect, bButtonTexture);
		
		GUI.DrawTexture(_startButtonRect, startButtonTexture);

		GUI.DrawTexture(_topLine, linePixelTexture);
		GUI.DrawTexture(_bottomLine, linePixelTexture);
	}
}
