/*
 * Covers ways into the game besides plain play: debug keys, running with shift, touches on the
 * on-screen pad and buttons, the screenshot, analytics messages and the mod folder. Most tests
 * drive a Play by commands, while some call GameState.Teleport, AnalyticsManager or Input
 * directly. Touch and Png build inputs: Touch turns a GUI rectangle into touch coordinates, and
 * Png writes the few header bytes the engine reads for an image's size.
 */
using System.IO;
using UnityEngine;
using Xunit;

// Debug keys, touch, the screenshot, analytics and the mod folder.
public class ExtrasTests
{
	[Fact]
	public void DebugKeysTeleportAndChangeTheTeam()
	{
		using (Play play = new Play())
		{
			play.Run(Play.ToOverworld);
			// Alpha6 and Alpha1 teleport; the position printed after the move shows where the
			// player stands.
			Assert.Contains("[player] lowerside_club 28,13", play.Run("key Alpha6", "wait 1"));
			string shown = play.Run("key Alpha1", "wait 1", "left");
			Assert.Contains("[player] mudsville_ext 19,20", shown);
			// No Error event may appear here, unlike for the map that is not shipped in the next
			// test.
			Assert.DoesNotContain("[analytics] Error", shown);
			Assert.Equal("mudsville_ext", GameState.tilemap.CurrentMapName);
			Assert.Equal(22, GameState.tilemap.Width);

			Student rookie = GameState.player.Team[0];
			play.Run("key O");
			// O takes 10 health and H restores it; K gives item 11 and L sets the level to 100.
			Assert.Equal(rookie.MaxHealth - 10, rookie.CurrentHealth);
			play.Run("key H");
			Assert.Equal(rookie.MaxHealth, rookie.CurrentHealth);
			play.Run("key K");
			Assert.True(GameState.player.HasItem(DAL.GetItemByID(11)));
			play.Run("key L");
			Assert.Equal(100, rookie.Level);
		}
	}

	[Fact]
	public void AMapThatIsNotShippedEndsInTheErrorPath()
	{
		using (Play play = new Play())
		{
			play.Run(Play.ToOverworld);
			// This map name has no shipped map, so loading it ends in the error path: the null
			// reference is reported as an analytics Error while the map name still changes.
			GameState.Teleport("mudsville_int", new Vector2(5, 5));
			string shown = play.Run("wait 1");
			Assert.Contains("[analytics] Teleport mapName=mudsville_int", play.Output);
			Assert.Contains("[analytics] Error message=Object reference not set to an instance of an object.", shown);
			Assert.Equal("mudsville_int", GameState.tilemap.CurrentMapName);
			play.Run("left", "left");
			// Map row 5 shows as y -5, as the position's y counts down with the rows; the two
			// lefts leave x at 5.
			Assert.Equal(new Vector2(5, -5), GameState.player.CurrentPosition);                // an empty map, not the last one's tiles
		}
	}

	[Fact]
	public void ShiftMakesStepsFiveTimesFaster()
	{
		using (Play play = new Play())
		{
			play.Run(Play.ToOverworld);
			play.Run("hold LeftShift");
			// Shift raises the speed from 64 to 320, five times.
			Assert.Equal(320f, GameState.player.movementSpeed);
			Input.SetKey(KeyCode.DownArrow, true);
			// The key is held by hand for exactly 0.1 seconds; starting from row 10, at y -10, one
			// step reaches -11.
			play.Game.Wait(0.1f);
			Input.SetKey(KeyCode.DownArrow, false);
			Assert.True(GameState.player.CurrentPosition.y <= -11);                             // a step in less than a tenth of a second
			play.Run("release LeftShift");
			Assert.Equal(64f, GameState.player.movementSpeed);
		}
	}

	// The centre of one of MainGUI's rects, in Unity's touch coordinates (origin bottom left).
	static string Touch(Rect in_rect)
	{
		// GUI rectangles count y down from the top, touches count up from the bottom: with a
		// screen 480 high, a rect at y 400 of height 40 has its centre at 420, so the touch goes
		// to y 60.
		return "touch " + (int)(in_rect.x + in_rect.width / 2) + " " + (int)(UnityEngine.Screen.height - in_rect.y - in_rect.height / 2);
	}

	[Fact]
	public void TouchesOnThePadAndButtonsActAsTheKeys()
	{
		using (Play play = new Play())
		{
			play.Run(Play.ToOverworld);
			// From 10,10 a touch on up steps north to 10,9, and on left to 9,9.
			Assert.Contains("[player] start_level 10,9 facing North", play.Run(Touch(GUIState.RectUp)));
			Assert.Contains("[player] start_level 9,9 facing West", play.Run(Touch(GUIState.RectLeft)));
			play.Run(Touch(GUIState.RectStartButton));
			Assert.Equal(ScreenType.InGameMenu, GUIState.CurrentScreen.Type);
			// Down and A in the menu open the team screen; B's touch returns to the menu.
			play.Run(Touch(GUIState.RectDown), Touch(GUIState.RectAButton));
			Assert.Equal(ScreenType.TeamReason, GUIState.CurrentScreen.Type);
			play.Run(Touch(GUIState.RectBButton));
			Assert.Equal(ScreenType.InGameMenu, GUIState.CurrentScreen.Type);
		}
	}

	[Fact]
	public void SelectCapturesAScreenshotAndSaysSo()
	{
		Play.InNewFolder(folder => {
			using (Play play = new Play())
			{
				play.Run(Play.ToMainMenu);
				// The screenshot file holds the text of the last frame, so the main menu's New
				// Game is in it.
				play.Run("select");
				string[] shots = Directory.GetFiles(folder, "Screenshot *.png");
				Assert.Single(shots);
				Assert.Contains("New Game", File.ReadAllText(shots[0]));
				Assert.Contains("Screenshot captured!", play.Screen);
			}
		});
	}

	[Fact]
	public void AnalyticsTrimsMapNamesAndCutsLongErrors()
	{
		using (Play play = new Play())
		{
			// The .tmx extension is cut from the map name, and a 450-character error is cut to its
			// first 400.
			AnalyticsManager.TrackTeleport("route19.tmx");
			AnalyticsManager.TrackError(new string('x', 450));
			Assert.Contains("[analytics] Teleport mapName=route19\n", play.Output);
			Assert.Contains("[analytics] Error message=" + new string('x', 400) + "\n", play.Output);
		}
	}

	// A PNG's signature and header: all the engine's stand-in reads of an image.
	static byte[] Png(int in_width, int in_height)
	{
		// 33 bytes: the 8-byte signature, the header's length 13 and the name IHDR, then the
		// header's 13 bytes and a 4-byte checksum, all left zero but the size.
		byte[] png = new byte[33];
		new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R' }.CopyTo(png, 0);
		for (int i = 0; i < 4; i++)
		{
			// Big-endian: i from 0 to 3 shifts by 24, 16, 8 and 0, so 200 becomes 0, 0, 0, 200.
			png[16 + i] = (byte)(in_width >> (24 - 8 * i));
			png[20 + i] = (byte)(in_height >> (24 - 8 * i));
		}
		return png;
	}

	[Fact]
	public void TheModFolderOverridesTheBuiltInDataAndArt()
	{
		Play.InNewFolder(folder => {
			string mod = DAL.modFolder;
			// The folders are joined by plain concatenation, so modFolder must end in a separator.
			Directory.CreateDirectory(mod + "core");
			Directory.CreateDirectory(mod + "students");
			Directory.CreateDirectory(mod + "animations");
			string students = File.ReadAllText(Path.Combine(Resources.folder, "data/core/students.xml"));
			File.WriteAllText(mod + "core/students.xml", students.Replace("<name>Rookie</name>", "<name>Modded Rookie</name>"));
			File.WriteAllBytes(mod + "students/rookie.png", Png(200, 100));
			File.WriteAllBytes(mod + "animations/attackanim_2.png", Png(300, 300));

			using (Play play = new Play())
			{
				Assert.Equal("Modded Rookie", GameState.player.Team[0].Name);
				// The 200 by 100 file gives a texture 100 wide, which shows the mod's image
				// replaced the built-in one.
				Assert.Equal(100, GameState.player.Team[0].FrontFacingSprite.texture.width);
				Assert.Equal(300, DAL.attackAnimations[2].width);
				// Only animation 2 is overridden; animation 1 keeps the built-in image, 96 wide.
				Assert.Equal(96, DAL.attackAnimations[1].width);
			}
		});
	}
}
