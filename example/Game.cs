using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// Does Unity's part for the game: builds the scene's objects in code, runs the frame loop, turns typed
/// commands into input and prints what a player would see.
/// </summary>
public class Game
{
	public const float FrameTime = 0.02f;      // One frame, in seconds.
	public const float SettleTime = 0.3f;      // Time given after each command: a step or a menu's input delay.

	private TextWriter _output;
	/// <summary>
	/// Both start empty, so the first frame prints its place and any non-empty text.
	/// </summary>
	private string _lastText = string.Empty;
	private string _lastPlace = string.Empty;

	public InputManager InputManager { get; private set; }

	/// <summary>
	/// Builds the scene and loads it. The Random seed makes a run repeatable.
	/// </summary>
	public Game(int in_seed, TextWriter in_output, Action<Game> in_beforeLoad = null)
	{
		_output = in_output;
		// Clears objects, pending destroys, held keys and the quit flag left by an earlier Game,
		// so several games can run one after another in one process.
		Engine.Reset();
		UnityEngine.Random.InitState(in_seed);
		Screen.width = 480;
		Screen.height = 800;

		// Created first, so that its Start runs before the screens' (the scene's script execution order).
		GameInitializer initializer = Add<GameInitializer>("GameInitializer");
		// These fields are filled before LoadScene sends Awake, so they already hold values when
		// the scripts first run.
		initializer.guiSkin = new GUISkin();
		initializer.guiSkinGreen = new GUISkin();
		initializer.selector = Blank();
		initializer.selectorGreen = Blank();
		initializer.Black = Color.black;
		initializer.White = Color.white;
		initializer.Grey = Color.gray;

		GameObject camera = new GameObject();
		camera.name = "Main Camera";
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();

		CombatScreen combat = Add<CombatScreen>("CombatScreen");
		combat.backgroundScreenWhite = combat.backgroundScreenGreen = Blank();
		combat.infoBackgroundEnemyWhite = combat.infoBackgroundEnemyGreen = Blank();
		combat.infoBackgroundPlayerWhite = combat.infoBackgroundPlayerGreen = Blank();
		combat.playerSpriteWhite = combat.playerSpriteGreen = BlankSprite();
		combat.FlyerWhite = combat.FlyerGreen = Blank();
		combat.FlyerSmokeWhite = combat.FlyerSmokeGreen = new Texture2D(96, 96);
		combat.FlyerAnimationWhite = combat.FlyerAnimationGreen = new Texture2D(96, 96);
		combat.FlyerSpeed = 2f;
		combat.FlyerSize = 10f;
		Add<OverworldScreen>("OverworldScreen");
		Add<SelectFighterScreen>("SelectFighterScreen");
		Add<SelectAbilityScreen>("SelectAbilityScreen");
		Add<ShopScreen>("ShopScreen");
		Add<StashScreen>("StashScreen");
		Add<InGameMenu>("InGameMenu");
		Add<StudentInfoScreen>("StudentInfoScreen");
		Add<InventoryScreen>("InventoryScreen");
		Add<OptionsScreen>("OptionsScreen");
		EndOfGameScreen endOfGame = Add<EndOfGameScreen>("EndOfGameScreen");
		endOfGame.endGameTexture = endOfGame.endGameTextureGreen = Blank();
		Add<EvolveScreen>("EvolveScreen");
		MainMenuScreen mainMenu = Add<MainMenuScreen>("MainMenuScreen");
		mainMenu.titleTexture = mainMenu.titleTextureGreen = Blank();
		Add<TeamReasonScreen>("TeamReasonScreen");
		Add<ConfirmScreen>("ConfirmScreen");
		Add<AlertScreen>("AlertScreen");
		StudentListScreen studentList = Add<StudentListScreen>("StudentListScreen");
		studentList.UnknownStudentTexture = studentList.UnknownStudentTextureGreen = Blank();
		Add<StudentHistoryScreen>("StudentHistoryScreen");
		SplashScreen splash = Add<SplashScreen>("SplashScreen");
		splash.Type = ScreenType.Splash;
		splash.Screens = new Texture2D[] { Blank(), Blank() };
		splash.ScreensGreen = new Texture2D[] { Blank(), Blank() };
		splash.BlackScreen = splash.GreenScreen = Blank();
		splash.FadeTime = 0.5f;
		CreditsScreen credits = Add<CreditsScreen>("CreditsScreen");
		credits.Type = ScreenType.Credits;
		credits.Background = Blank();

		Add<ScreenTransition>("[Screens]").TeleportTransitionTexture = Blank();
		Add<TileMap>("TileMap");
		Add<SaveLoadManager>("[SaveLoadManager]");

		GameObject playerObject = new GameObject();
		playerObject.name = "Player";
		playerObject.tag = "Player";
		playerObject.AddComponent<SpriteRenderer>();
		playerObject.AddComponent<Animator>();
		Player player = playerObject.AddComponent<Player>();
		player.movementSpeed = 64f;
		player.TimWhite = player.TimGreen = BlankSprite();

		GameObject sound = new GameObject();
		sound.name = "SoundManager";
		sound.AddComponent<AudioSource>();
		SoundManager soundManager = sound.AddComponent<SoundManager>();
		soundManager.IndoorMaps = new string[] { "club" };
		soundManager.NumberOfCombatSongs = 2;

		Add<EventManager>("EventManager");
		InputManager = Add<InputManager>("InputManager");
		MainGUI mainGUI = Add<MainGUI>("MainGUI");
		mainGUI.topTexture = mainGUI.bottomTexture = mainGUI.directionalPadTexture = Blank();
		mainGUI.aButtonTexture = mainGUI.bButtonTexture = mainGUI.startButtonTexture = mainGUI.linePixelTexture = Blank();
		Add<DebugHelper>("DebugHelper");

		// The callback runs after every object exists but before any Awake, so a caller can change
		// fields or add objects that the scripts then see from the start.
		if (in_beforeLoad != null)
		{
			in_beforeLoad(this);
		}
		Engine.LoadScene();
		// This frame runs each due Start and the first Update and OnGUI, and prints the opening
		// screen.
		Frame();
	}

	/// <summary>
	/// Plays one typed command; false once the game has quit.
	/// </summary>
	public bool Run(string in_command)
	{
		// Repeated or trailing spaces don't count, and the command word is matched in any case.
		string[] words = in_command.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
		{
			// A blank line plays no frame and only reports whether the game is still running.
			return !Application.quitRequested;
		}
		switch (words[0].ToLowerInvariant())
		{
		case "up": Press(KeyCode.UpArrow); break;
		case "down": Press(KeyCode.DownArrow); break;
		case "left": Press(KeyCode.LeftArrow); break;
		case "right": Press(KeyCode.RightArrow); break;
		case "a": Press(KeyCode.Return); break;
		case "b": Press(KeyCode.Tab); break;
		case "start": Press(KeyCode.Escape); break;
		// key taps a named key. hold and release only change that key's state and then let frames
		// run, so a held key stays down over later commands.
		case "key": Press(Key(words)); break;
		case "hold":
			Input.SetKey(Key(words), true);
			Wait(SettleTime);
			break;
		case "release":
			Input.SetKey(Key(words), false);
			Wait(SettleTime);
			break;
		case "touch":
			// Coordinates use '.' as the decimal point, in Unity's screen space with the origin at
			// the bottom left.
			Vector2 point = new Vector2(Number(words[1]), Number(words[2]));
			Input.AddTouch(point, TouchPhase.Began);
			// Each engine step clears touches, so Began is seen for one frame and Ended goes in
			// for the next.
			Frame();
			Input.AddTouch(point, TouchPhase.Ended);
			Wait(SettleTime);
			break;
		case "select":
			InputManager.HandleSelectButton();
			Wait(SettleTime);
			break;
		case "wait":
			Wait(Number(words[1]));
			break;
		default:
			_output.WriteLine("unknown command: " + in_command);
			break;
		}
		return !Application.quitRequested;
	}

	/// <summary>
	/// Runs the game for the given time, or until it quits.
	/// </summary>
	public void Wait(float in_seconds)
	{
		// The half-frame margin absorbs float error in the summed time. Wait(0.3) stops once time
		// reaches about 0.30 against a limit of 0.29, so it runs exactly 15 frames. Zero or
		// negative seconds run none.
		for (float time = 0f; time < in_seconds - FrameTime / 2 && !Application.quitRequested; time += FrameTime)
		{
			Frame();
		}
	}

	private void Press(KeyCode in_key)
	{
		// The key is down for one frame, so GetKeyDown is true once. A key already held gives no
		// key-down and ends up released.
		Input.SetKey(in_key, true);
		Frame();
		Input.SetKey(in_key, false);
		Wait(SettleTime);
	}

	private static float Number(string in_word)
	{
		return float.Parse(in_word, System.Globalization.CultureInfo.InvariantCulture);
	}

	private static KeyCode Key(string[] in_words)
	{
		return (KeyCode)Enum.Parse(typeof(KeyCode), in_words[1], true);
	}

	private void Frame()
	{
		Engine.Step(FrameTime);
		ShowPlace();
		ShowText();
	}

	// A line whenever the player stands on another tile or map, faces another way, or is hidden or shown.
	private void ShowPlace()
	{
		Vector2 position = GameState.player.CurrentPosition;
		// Nothing is printed while the player is between tiles, that is, while either coordinate
		// is fractional, or before a tile map exists.
		if (position.x != (int)position.x || position.y != (int)position.y || GameState.tilemap == null)
		{
			return;
		}
		// y is printed negated, so a position of (3, -5) reads 3,5.
		string place = "[player] " + GameState.tilemap.CurrentMapName + " " + position.x + "," + (-position.y) + " facing " + GameState.player.FacingDirection;
		if (!GameState.player.GetComponent<SpriteRenderer>().enabled)
		{
			place += " (hidden)";
		}
		if (place != _lastPlace)
		{
			_lastPlace = place;
			_output.WriteLine(place);
		}
	}

	// The frame's labels and boxes top to bottom whenever their text changes; "> " marks what the selector points at.
	private void ShowText()
	{
		List<GUIDrawing> texts = new List<GUIDrawing>();
		List<GUIDrawing> selectors = new List<GUIDrawing>();
		// A drawing with text becomes lines to print. A drawing counts as a selector only when its
		// texture is the selector texture itself.
		foreach (GUIDrawing drawing in GUI.drawings)
		{
			if (!string.IsNullOrEmpty(drawing.text))
			{
				texts.Add(drawing);
			}
			else if (drawing.texture != null && drawing.texture == GUIState.Selector)
			{
				selectors.Add(drawing);
			}
		}
		// Sorted by top edge, then left edge, so texts in one row read left to right.
		texts.Sort((a, b) => a.rect.y != b.rect.y ? a.rect.y.CompareTo(b.rect.y) : a.rect.x.CompareTo(b.rect.x));

		Dictionary<GUIDrawing, int> marked = new Dictionary<GUIDrawing, int>();
		foreach (GUIDrawing selector in selectors)
		{
			// Each selector points at the nearest text at or right of it whose row holds the
			// selector's vertical middle.
			float centerY = selector.rect.y + selector.rect.height / 2;
			GUIDrawing pointedAt = null;
			foreach (GUIDrawing text in texts)
			{
				bool inRow = centerY >= text.rect.y && centerY < text.rect.y + text.rect.height;
				if (inRow && text.rect.x >= selector.rect.x && (pointedAt == null || text.rect.x < pointedAt.rect.x))
				{
					pointedAt = text;
				}
			}
			if (pointedAt != null)
			{
				int fontSize = Math.Max(1, GUIState.GuiSkin.label.fontSize);
				marked[pointedAt] = (int)((centerY - pointedAt.rect.y) / fontSize);
			}
		}

		StringBuilder screen = new StringBuilder();
		foreach (GUIDrawing text in texts)
		{
			string[] lines = text.text.Split('\n');
			int markedLine = -1;
			if (marked.ContainsKey(text))
			{
				markedLine = lines.Length == 1 ? 0 : Math.Min(marked[text], lines.Length - 1);
			}
			for (int i = 0; i < lines.Length; i++)
			{
				screen.Append(i == markedLine ? "> " : "  ").Append(lines[i]).Append('\n');
			}
		}
		string shown = screen.ToString();
		// The whole screen is printed under a "----" line, and only when it differs from the last
		// print.
		if (shown != _lastText)
		{
			_lastText = shown;
			_output.Write("----\n" + shown);
		}
	}

	private static T Add<T>(string in_name) where T : Component
	{
		GameObject gameObject = new GameObject();
		gameObject.name = in_name;
		return gameObject.AddComponent<T>();
	}

	// Blank placeholder art, as the scene's textures and sprites.
	private static Texture2D Blank()
	{
		return new Texture2D(16, 16);
	}

	private static Sprite BlankSprite()
	{
		return Sprite.Create(Blank(), new Rect(0, 0, 16, 16), new Vector2(0.5f, 0.5f), 16f);
	}
}
