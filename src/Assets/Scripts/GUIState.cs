/*
 * Holds the GUI layout and screen navigation as static state. Initialize must run first. It sizes
 * the viewport from the screen, scales the fonts of both skins, finds each screen component in the
 * scene by object name, and starts on the splash screen. After that, ShowScreen and PreviousScreen
 * move between screens through a stack of ScreenType values. SetCurrentScreen activates the chosen
 * screen's GameObject and deactivates the others. Helper methods route messages, confirmations,
 * alerts and attack animations to the matching screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public static class GUIState  {
	
	/// <summary>
	/// Viewport height in pixels: five ninths of the screen height, truncated to int. Font and
	/// sprite sizes are derived from it.
	/// </summary>
	public static int Height;
	public static int Width;

	/// <summary>
	/// The game area starts one ninth of the way down the screen and is Height tall. On a 900-pixel
	/// screen it spans y 100 to 600. Only Initialize sets it.
	/// </summary>
	public static Rect	ViewPort
	{
		get;
		private set;
	}
	/// <summary>
	/// Chosen on every read from GameState.IsGreenMode, so a skin stored by a caller does not
	/// follow a later mode change.
	/// </summary>
	public static GUISkin GuiSkin
	{
		get
		{
			if(GameState.IsGreenMode)
			{
				return greenSkin;
			}
			else
			{
				return regularSkin;
			}
		}
	}
	public static Texture2D Selector
	{
		get
		{
			if(GameState.IsGreenMode)
			{
				return greenSelector;
			}
			else
			{
				return regularSelector;
			}
		}
	}

	public static Vector2 CombatSpriteDimensions;
	
	public static Color Black;
	public static Color White;
	public static Color Grey;

	public static Rect	RectAButton;
	public static Rect	RectBButton;
	public static Rect	RectUp;
	public static Rect	RectDown;
	public static Rect	RectLeft;
	public static Rect	RectRight;
	public static Rect RectStartButton;

	private static GUISkin			regularSkin;
	private static GUISkin			greenSkin;
	private static Texture2D		regularSelector;
	private static Texture2D		greenSelector;

	/// <summary>
	/// Stays null until Initialize calls SetCurrentScreen.
	/// </summary>
	public static GameScreen			CurrentScreen;
	/// <summary>
	/// Holds the screen types to return to, newest on top. ShowScreen pushes and PreviousScreen
	/// pops.
	/// </summary>
	private static Stack<ScreenType>	_screenStack;
	private static ScreenType			_currentType;

	/// <summary>
	/// The screens that HideAllScreens deactivates. ScreenTransition is not among them.
	/// </summary>
	private static List<GameScreen>		_allScreens;

	public static CombatScreen CombatScreen;
	public static OverworldScreen OverworldScreen;
	public static SelectFighterScreen SelectFighterScreen;
	public static SelectAbilityScreen SelectAbilityScreen;
	public static ShopScreen ShopScreen;
	public static StashScreen StashScreen;
	public static ScreenTransition ScreenTransition;
	public static InGameMenu InGameMenu;
	public static StudentInfoScreen StudentInfoScreen;
	public static InventoryScreen InventoryScreen;
	public static OptionsScreen OptionsScreen;
	public static EndOfGameScreen EndOfGameScreen;
	public static EvolveScreen EvolveScreen;
	public static MainMenuScreen MainMenuScreen;
	public static TeamReasonScreen TeamReasonScreen;
	public static ConfirmScreen ConfirmScreen;
	public static AlertScreen AlertScreen;
	public static StudentListScreen StudentListScreen;
	public static StudentHistoryScreen StudentHistoryScreen;
	public static SplashScreen SplashScreen;
	public static CreditsScreen CreditsScreen;
	
	public static Rect CloneViewPort()
	{
		return new Rect(ViewPort.x, ViewPort.y, ViewPort.width, ViewPort.height);
	}

	/// <summary>
	/// GameObject.Find only returns active objects. The scene therefore needs an active object for
	/// each name below and one named "[Screens]". If one is missing, GetComponent is called on
	/// null.
	/// </summary>
	public static void Initialize(GUISkin in_skin, Texture2D in_selector, Color in_black, Color in_white, Color in_grey, Texture2D in_selectorGreen, GUISkin in_skinGreen)
	{
		Height = (int)(Screen.height * 5f / 9f);
		Width = Screen.width;
		
		float off = Screen.height / 9f;
		ViewPort = new Rect(0f, off, Width, Height);


		regularSkin = in_skin;
		greenSkin = in_skinGreen;

		regularSelector = in_selector;
		greenSelector = in_selectorGreen;

		// Sets the font size to one twentieth of the viewport height, e.g. 25 for a 500-pixel
		// viewport. Both skins get the same size.
		regularSkin.label.fontSize = Height / 20;
		regularSkin.box.fontSize = Height / 20;

		greenSkin.label.fontSize = Height / 20;
		greenSkin.box.fontSize = Height / 20;

		Black = in_black;
		White = in_white;
		Grey = in_grey;

		CombatSpriteDimensions = new Vector2(Height / 3, Height / 3);

		CombatScreen = GameObject.Find("CombatScreen").GetComponent<CombatScreen>();
		OverworldScreen = GameObject.Find("OverworldScreen").GetComponent<OverworldScreen>();
		SelectFighterScreen = GameObject.Find("SelectFighterScreen").GetComponent<SelectFighterScreen>();
		SelectAbilityScreen = GameObject.Find("SelectAbilityScreen").GetComponent<SelectAbilityScreen>();
		ShopScreen = GameObject.Find("ShopScreen").GetComponent<ShopScreen>();
		StashScreen = GameObject.Find("StashScreen").GetComponent<StashScreen>();
		InGameMenu = GameObject.Find("InGameMenu").GetComponent<InGameMenu>();
		StudentInfoScreen = GameObject.Find("StudentInfoScreen").GetComponent<StudentInfoScreen>();
		InventoryScreen = GameObject.Find("InventoryScreen").GetComponent<InventoryScreen>();
		OptionsScreen = GameObject.Find("OptionsScreen").GetComponent<OptionsScreen>();
		EndOfGameScreen = GameObject.Find("EndOfGameScreen").GetComponent<EndOfGameScreen>();
		EvolveScreen = GameObject.Find("EvolveScreen").GetComponent<EvolveScreen>();
		MainMenuScreen = GameObject.Find("MainMenuScreen").GetComponent<MainMenuScreen>();
		TeamReasonScreen = GameObject.Find("TeamReasonScreen").GetComponent<TeamReasonScreen>();
		ConfirmScreen = GameObject.Find("ConfirmScreen").GetComponent<ConfirmScreen>();
		AlertScreen = GameObject.Find("AlertScreen").GetComponent<AlertScreen>();
		StudentListScreen = GameObject.Find("StudentListScreen").GetComponent<StudentListScreen>();
		StudentHistoryScreen = GameObject.Find("StudentHistoryScreen").GetComponent<StudentHistoryScreen>();
		SplashScreen = GameObject.Find("SplashScreen").GetComponent<SplashScreen>();
		CreditsScreen = GameObject.Find("CreditsScreen").GetComponent<CreditsScreen>();
		ScreenTransition = GameObject.Find("[Screens]").GetComponent<ScreenTransition>();
		// Stays disabled until ShowScreen enters combat or a teleport fade enables it.
		ScreenTransition.enabled = false;

		_allScreens = new List<GameScreen>();
		_allScreens.Add(CombatScreen);
		_allScreens.Add(OverworldScreen);
		_allScreens.Add(SelectFighterScreen);
		_allScreens.Add(SelectAbilityScreen);
		_allScreens.Add(ShopScreen);
		_allScreens.Add(StashScreen);
		_allScreens.Add(InGameMenu);
		_allScreens.Add(StudentInfoScreen);
		_allScreens.Add(InventoryScreen);
		_allScreens.Add(OptionsScreen);
		_allScreens.Add(EndOfGameScreen);
		_allScreens.Add(EvolveScreen);
		_allScreens.Add(MainMenuScreen);
		_allScreens.Add(TeamReasonScreen);
		_allScreens.Add(ConfirmScreen);
		_allScreens.Add(AlertScreen);
		_allScreens.Add(StudentListScreen);
		_allScreens.Add(StudentHistoryScreen);
		_allScreens.Add(SplashScreen);
		_allScreens.Add(CreditsScreen);

		_screenStack = new Stack<ScreenType>();

		// Hides every listed screen, activates only the splash screen and sets CurrentScreen.
		SetCurrentScreen(ScreenType.Splash);

		// Then activates every screen so that its Start runs. InGameMenu and InventoryScreen, for
		// example, lay themselves out in Start and then deactivate themselves.
		foreach(var screen in _allScreens)
		{
			screen.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// The current type is pushed before switching so PreviousScreen can return to it. Combat is
	/// entered through the transition, not SetCurrentScreen, but its push still happens.
	/// </summary>
	public static void ShowScreen(ScreenType in_type)
	{
		_screenStack.Push(_currentType);
		if(in_type == ScreenType.Combat)
		{
			ScreenTransition.enabled = true;
			ScreenTransition.TransitionToCombat();
		}
		else
		{
			SetCurrentScreen(in_type);
		}
	}

	/// <summary>
	/// Must follow a matching ShowScreen, because Stack.Pop throws InvalidOperationException on an
	/// empty stack.
	/// </summary>
	public static void PreviousScreen()
	{
		_currentType = _screenStack.Pop();

		SetCurrentScreen(_currentType);
	}

	public static void FadeToTeleport()
	{
		ScreenTransition.enabled = true;
		ScreenTransition.FadeOutTeleport();
	}

	public static void FadeFromTeleport()
	{
		ScreenTransition.enabled = true;
		ScreenTransition.FadeInTeleport();
	}

	public static Rect FullScreenRect()
	{
		return new Rect(ViewPort.x, ViewPort.y, ViewPort.width, ViewPort.height);
	}

	/// <summary>
	/// Activates the screen for in_type and makes it CurrentScreen. The stack is left unchanged.
	/// </summary>
	public static void SetCurrentScreen(ScreenType in_type)
	{
		// Alert skips hiding, so the alert draws over the screen that raised it, e.g. the menu
		// after saving.
		if(in_type != ScreenType.Alert)
		{
			HideAllScreens();
		}

		_currentType = in_type;
	
		switch(in_type)
		{
		case ScreenType.Combat:
			CurrentScreen = CombatScreen;
			break;
		case ScreenType.Overworld:
			CurrentScreen = OverworldScreen;
			break;
		case ScreenType.SelectAbility:
			CurrentScreen = SelectAbilityScreen;
			break;
		case ScreenType.SelectFighter:
			CurrentScreen = SelectFighterScreen;
			break;
		case ScreenType.Shop:
			CurrentScreen = ShopScreen;
			break;
		case ScreenType.Stash:
			CurrentScreen = StashScreen;
			break;
		case ScreenType.InGameMenu:
			CurrentScreen = InGameMenu;
			break;
		case ScreenType.StudentInfo:
			CurrentScreen = StudentInfoScreen;
			break;
		case ScreenType.Inventory:
			CurrentScreen = InventoryScreen;
			// The inventory recomputes its selection every time it is shown, so an item used up
			// elsewhere is not left selected.
			InventoryScreen.UpdateUI();
			break;
		case ScreenType.Options:
			CurrentScreen = OptionsScreen;
			break;
		case ScreenType.EndOfGame:
			CurrentScreen = EndOfGameScreen;
			break;
		case ScreenType.Evolve:
			CurrentScreen = EvolveScreen;
			break;
		case ScreenType.MainMenu:
			CurrentScreen = MainMenuScreen;
			break;
		case ScreenType.TeamReason:
			CurrentScreen = TeamReasonScreen;
			break;
		case ScreenType.Confirm:
			CurrentScreen = ConfirmScreen;
			break;
		case ScreenType.Alert:
			CurrentScreen = AlertScreen;
			break;
		case ScreenType.StudentList:
			CurrentScreen = StudentListScreen;
			break;
		case ScreenType.StudentHistory:
			CurrentScreen = StudentHistoryScreen;
			break;
		case ScreenType.Splash:
			CurrentScreen = SplashScreen;
			break;
		case ScreenType.Credits:
			CurrentScreen = CreditsScreen;
			break;
		}

		CurrentScreen.gameObject.SetActive(true);
	}

	public static void HideAllScreens()
	{
		foreach(var screen in _allScreens)
		{
			screen.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// True for ten types, Inventory among them. InGameMenu, Confirm, Alert, Shop and the other
	/// types return false.
	/// </summary>
	public static bool IsWholeViewport(ScreenType in_type)
	{
		return 
			in_type == ScreenType.Combat || 
			in_type == ScreenType.Overworld ||
			in_type == ScreenType.SelectFighter ||
			in_type == ScreenType.StudentInfo ||
			in_type == ScreenType.Inventory ||
			in_type == ScreenType.Options ||
			in_type == ScreenType.MainMenu ||
			in_type == ScreenType.StudentList ||
			in_type == ScreenType.StudentHistory ||
			in_type == ScreenType.Splash;
	}

	public static void AddCombatMessage(Message in_message)
	{
		CombatScreen.AddMessage(in_message);
	}

	/// <summary>
	/// Routes by CurrentScreen.Type. Combat and fighter selection have their own handlers, and
	/// every other type goes to the overworld screen.
	/// </summary>
	public static void AddMessage(Message in_message)
	{
		if(CurrentScreen.Type == ScreenType.Combat)
		{
			AddCombatMessage(in_message);
		}
		else if(CurrentScreen.Type == ScreenType.SelectFighter)
		{
			SelectFighterScreen.AddMessage(in_message);
		}
		else
		{
			OverworldScreen.AddMessage(in_message);
		}
	}

	public static void AddMessage(string in_message)
	{
		Message message = new Message(in_message);
		
		AddMessage(message);
	}

	/// <summary>
	/// Replaces every %AS% with the attacker's name and every %DS% with the defender's. For
	/// example, "%AS% hit %DS%" with names Red and Blue becomes "Red hit Blue".
	/// </summary>
	public static string ReplaceNameTags(string in_text, Student in_attacker, Student in_defender)
	{
		string text = in_text;
		text = text.Replace("%AS%", in_attacker.Name);
		text = text.Replace("%DS%", in_defender.Name);

		return text;
	}

	public static void ShowAttackAnimation(int in_animation)
	{
		CombatScreen.ShowAttackAnimation(in_animation);
	}

	/// <summary>
	/// Goes through ShowScreen, so the current screen is pushed and can be returned to.
	/// </summary>
	public static void Confirm(string in_title, System.Action in_confirmationFunction)
	{
		ConfirmScreen.Setup(in_title, in_confirmationFunction);
		GUIState.ShowScreen(ScreenType.Confirm);
	}

	public static void Alert(string in_alertText)
	{
		AlertScreen.Setup(in_alertText);
		GUIState.ShowScreen(ScreenType.Alert);
	}

	/// <summary>
	/// Overwrites the colors that Initialize received. Turning the mode off restores Unity's
	/// built-in black, white and gray, not those inputs. The skin and selector are not touched
	/// here.
	/// </summary>
	public static void SetGreenMode(bool enabled)
	{
		if(enabled)
		{
			Black = new Color(0.11f,0.12f,0.07f);
			White = new Color(0.64f,0.69f,0.43f);
			Grey = new Color(0.2f,0.22f,0.11f);
		}
		else
		{
			Black = Color.black;
			White = Color.white;
			Grey = Color.gray;
		}

		Camera.main.backgroundColor = Black;

		CombatScreen.UpdateForGreenMode(enabled);
	}
}
