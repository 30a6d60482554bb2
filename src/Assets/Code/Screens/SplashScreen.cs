using UnityEngine;

/// <summary>
/// Shows each of Screens in turn, then the main menu. In green mode ScreensGreen is read at the
/// same index.
/// </summary>
public class SplashScreen : GameScreen
{
	public Texture2D[] Screens;
	public Texture2D[] ScreensGreen;
	public Texture2D BlackScreen;
	public Texture2D GreenScreen;
	public float FadeTime;
	
	private Rect _rectFullScreen;
	private float _timer;
	private float _alpha;
	private int _currentScreen;
	private bool _isFadingIn = true;
	private bool _isSteady = true;
	
	void Start()
	{
		_rectFullScreen = GUIState.FullScreenRect();
	}
	
	void Update()
	{
		_timer += Time.deltaTime;
		
		// Fade-in, steady and fade-out each last FadeTime, so with FadeTime 1 each screen takes 3
		// s.
		if(_timer >= FadeTime)
		{
			_timer = 0;
			// finished fading in
			// now is steady
			if(_isFadingIn)
			{
				_isFadingIn = false;
			}
			// finished being steady, time to fade out
			else if(_isSteady)
			{
				_isSteady = false;
			}
			// finished fading out, need to start current screen fade
			// and if we are on the last screen, time to load the menu
			else
			{
				_currentScreen++;
				if(_currentScreen >= Screens.Length)
				{
					GUIState.ShowScreen(ScreenType.MainMenu);
				}
				else
				{
					_isFadingIn = true;
					_isSteady = true;
				}
			}
		}
		
		// used as alpha for Gui.color in OnGui
		if(_isFadingIn)
		{
			// Alpha rises 0 to 1 while fading in and falls 1 to 0 while fading out. During the
			// steady phase it keeps its last fade-in value, just under 1.
			_alpha = _timer/FadeTime;
		}
		else if(!_isSteady)
		{
			_alpha = 1 - (_timer/FadeTime);
		}
	}
	
	void OnGUI()
	{
		GUI.depth = 2;
		if(GameState.IsGreenMode)
		{
			GUI.DrawTexture(_rectFullScreen, GreenScreen);
			GUI.color = new Color( 1f, 1f, 1f, _alpha);
			GUI.DrawTexture(_rectFullScreen, ScreensGreen[_currentScreen]);
			// Restored to opaque so later GUI drawing is not faded.
			GUI.color = new Color(1f, 1f, 1f, 1f);
		}
		else
		{
			GUI.DrawTexture(_rectFullScreen, BlackScreen);
			GUI.color = new Color( 1f, 1f, 1f, _alpha);
			GUI.DrawTexture(_rectFullScreen, Screens[_currentScreen]);
			GUI.color = new Color(1f, 1f, 1f, 1f);
		}
		
	}
	
	public override void HandleDirection(Direction in_direction)
	{
		
	}
	
	public override void HandleAButton()
	{
		
	}
	
	public override void HandleBButton()
	{
		
	}
	
	public override void HandleStartButton()
	{
		
	}
}
