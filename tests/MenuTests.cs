/*
 * Drives the game through Play with typed button commands and checks the menus by the printed
 * screen text and by the GUIState and GameState statics. Each test opens its own Play, which sets
 * the scripts' static fields back to their first values and points PlayerPrefs at a new temporary
 * file. The options and save tests pass one Play's PrefsPath to a second Play to act as a restart.
 * Play.Screen keeps only the lines after the last "----" that begin with two spaces or "> ", so
 * expected strings list menu lines with the cursor marked by "> ". Saved flattens everything a
 * save should keep into text, so a loaded game can be compared with the one saved.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The main menu, credits, the in-game menu, save and load, options and quitting.
public class MenuTests
{
	[Fact]
	public void CreditsScrollTheNamesAndGoBack()
	{
		using (Play play = new Play())
		{
			play.Run(Play.ToMainMenu);
			// Three downs from the first entry reach Credits; the options test takes two downs and
			// the quit test four, so these counts follow the main menu's order.
			play.Run("down", "down", "down", "a");
			Assert.Equal(ScreenType.Credits, GUIState.CurrentScreen.Type);
			foreach (string name in new[] { "Alex Moreno", "Bea Santos", "Chen Wu", "Dana Kowalski", "Eli Brooks" })
			{
				Assert.Contains(name, play.Screen);
			}
			// B leaves the credits for the main menu.
			play.Run("b");
			Assert.Equal(ScreenType.MainMenu, GUIState.CurrentScreen.Type);
		}
	}

	[Fact]
	public void QuitGameFromTheMainMenuEndsTheProgram()
	{
		using (Play play = new Play())
		{
			play.Run(Play.ToMainMenu);
			play.Run("down", "down", "down", "down");
			// Game.Run is called directly because Play.Run drops its result, which is false once
			// the program is to end.
			Assert.False(play.Game.Run("a"));
			Assert.True(Application.quitRequested);
		}
	}

	[Fact]
	public void ResumeClosesTheInGameMenu()
	{
		using (Play play = new Play())
		{
			play.Run(Play.ToOverworld);
			play.Run("start");
			// The cursor opens on Resume, and the other tests count downs from this order: one for
			// Team, two for Item, three for Save, four for Options, five for Quit Game.
			Assert.Equal("> Resume\n  Team\n  Item\n  Save\n  Options\n  Quit Game", play.Screen);
			play.Run("a");
			Assert.Equal(ScreenType.Overworld, GUIState.CurrentScreen.Type);
			// Input moves the player again: down from the start tile 10,10 prints 10,11.
			Assert.Contains("[player] start_level 10,11", play.Run("down"));
		}
	}

	[Fact]
	public void InspectShowsTheStudentsInfo()
	{
		using (Play play = new Play())
		{
			play.Run(Play.ToOverworld);
			// The first A opens Team and the second picks its first entry, which asks which
			// student to inspect.
			play.Run("start", "down", "a", "a");
			Assert.Contains("Inspect which student?", play.Screen);
			play.Run("a");
			Student rookie = GameState.player.Team[0];
			string info = play.Screen;
			// The expected text is built from the rookie's live health and stats, so only the
			// level 3, 55/56 XP and type are fixed here.
			Assert.Contains("HP:     " + rookie.CurrentHealth + "/" + rookie.MaxHealth + "\n  TYPE:  Brawler\n  LVL:    3\n  XP:     55/56", info);
			Assert.Contains("  Attack:\n  Defense:\n  Special:\n  Speed:\n  " + rookie.CurrentStats.Attack + "\n  " + rookie.CurrentStats.Defense, info);
			Assert.Contains("  Jab\n  Headbutt\n  Elbow Slice\n  Sand Toss", info);
			play.Run("b");
			// B from the info screen goes back one step, to choosing a student, not to the menu.
			Assert.Equal(ScreenType.SelectFighter, GUIState.CurrentScreen.Type);
		}
	}

	[Fact]
	public void RearrangeSwapsTheTwoStudentsChosen()
	{
		using (Play play = new Play())
		{
			play.Run(Play.ToOverworld);
			play.TalkTo(4, 7);
			play.Run("a", "a");                                                                 // two recruits
			// Team, then its second entry (Rearrange).
			play.Run("start", "down", "a", "down", "a");
			Assert.Contains("Select first student.", play.Screen);
			play.Run("a", "down", "down");
			Assert.Contains("Select second student.", play.Screen);
			// Rookie at index 0 and the recruit at index 2 trade places: Rookie, Staff Adept,
			// Staff Adept becomes Staff Adept, Staff Adept, Rookie.
			play.Run("a");
			Assert.Equal(new[] { "Staff Adept", "Staff Adept", "Rookie" }, GameState.player.Team.Take(3).Select(s => s.Name));
		}
	}

	[Fact]
	public void FightHistoryListsTheStudentsMetAndShowsOne()
	{
		using (Play play = new Play())
		{
			play.Run(Play.ToOverworld);
			// Team, then its third entry, the fight history.
			play.Run("start", "down", "a", "down", "down", "a");
			// Six entries show at a time; unmet students read ??? and the only one met, Rookie, is
			// the fifth, marked with *.
			Assert.Equal("> ???\n  ???\n  ???\n  ???\n  * Rookie\n  ???", play.Screen);
			play.Run("down", "down", "down", "down", "down", "down", "down");
			// Seven downs put the cursor on index 7, so the window shifts by two to show entries 2
			// to 7 and Rookie (index 4) moves up to the third line.
			Assert.Equal("  ???\n  ???\n  * Rookie\n  ???\n  ???\n> ???", play.Screen);
			// Three ups take the cursor from index 7 back to index 4, the Rookie.
			play.Run("up", "up", "up", "a");
			Assert.Equal(ScreenType.StudentHistory, GUIState.CurrentScreen.Type);
			Assert.Contains("TYPE:  Brawler\n  # OF FIGHTS: 0", play.Screen);
		}
	}

	[Fact]
	public void TheInventoryUsesAnItemOnTheStudentChosen()
	{
		using (Play play = new Play())
		{
			play.Run(Play.ToOverworld);
			play.Run("start", "down", "down", "a");
			// Each item takes a name line and an amount line, and the chosen item's description is
			// printed last.
			Assert.Equal("  Items: 2\n  Savings: $150\n> Flyer\n  x1\n  Ice Pack\n  x1\n  Flyer\n  Recruits a wild student up to level 10.", play.Screen);
			play.Run("a");
			Assert.Contains("This item cannot be used right now.", play.Screen);

			play.Run("down", "a");
			Assert.Contains("Use item on which student?", play.Screen);
			// The Ice Pack is refused while Rookie's health is full.
			Assert.Contains("Rookie is already at full health!", play.Run("a"));
			// "key O" takes 10 health off Rookie, as the heal test in OverworldTests shows.
			// Reopening the menu lands on Item again and the inventory on the Ice Pack, so a
			// single down is not needed.
			play.Run("b", "b", "b", "key O", "start", "a", "down", "a", "a", "wait 4");        // the menu keeps its place
			Assert.Equal(GameState.player.Team[0].MaxHealth, GameState.player.Team[0].CurrentHealth);
			Assert.Contains("Rookie has been healed!", play.Output);
			Assert.Equal(ScreenType.Inventory, GUIState.CurrentScreen.Type);
			// The Ice Pack was the last of its kind, so it leaves the list and the count drops
			// from 2 to 1.
			Assert.Equal("  Items: 1\n  Savings: $150\n> Flyer\n  x1\n  Flyer\n  Recruits a wild student up to level 10.", play.Screen);
		}
	}

	[Fact]
	public void VitaminsStripesRevivesAndCuresWorkOnTheStudent()
	{
		using (Play play = new Play())
		{
			play.Run(Play.ToOverworld);
			foreach (int id in new[] { 4, 6, 10, 2, 7 })
			{
				GameState.player.AddItem(id, 1);
			}
			Student rookie = GameState.player.Team[0];
			int attack = rookie.CurrentStats.Attack;
			play.Run("start", "down", "down", "a", "down", "down", "a", "a", "wait 4");      // Protein Shake
			Assert.Contains("Rookie feels stronger!", play.Output);
			// The shake raises max Attack by 2 over the attack read before it was used.
			Assert.Equal(attack + 2, rookie.MaxStats.Attack);

			// With the shake used up, the Stripe moves into the third line, where the cursor still
			// is.
			play.Run("a", "a");                                                                   // the Stripe, now on the third line
			Assert.Equal(4, rookie.Level);
			// The level-up asks for a new ability; B then A keeps the old ones.
			play.Run("b", "a");                                                                   // keeps the old abilities

			Assert.Contains("Rookie cannot currently be affected by Smelling Salts!", play.Run("down", "a", "a", "wait 1"));
			play.Run("b");
			Assert.Contains("Rookie cannot currently be affected by Second Wind!", play.Run("up", "a", "a", "wait 3"));
			// Damage far beyond Rookie's health, so only a revive item can now be used on it.
			rookie.TakeDamage(1000);
			Assert.Contains("Rookie is ready to get back to the fight!", play.Run("a", "wait 4"));
			// The revive brings health back to half of the maximum.
			Assert.Equal(rookie.MaxHealth / 2, rookie.CurrentHealth);

			Assert.Contains("  Items: 4", play.Screen);
			// The Dojo Key is item 7 (see the obtain test in OverworldTests) and cannot be used
			// from the menu.
			play.Run("down", "a");                                                                // the Dojo Key
			Assert.Contains("This item cannot be used right now.", play.Screen);
		}
	}

	[Fact]
	public void TheInventoryScrollsPastFiveAndSaysWhenItIsEmpty()
	{
		using (Play play = new Play())
		{
			play.Run(Play.ToOverworld);
			foreach (int id in new[] { 2, 3, 4, 5 })
			{
				GameState.player.AddItem(id, 1);
			}
			// Four downs would reach the fifth entry; the fifth down goes one past it and the list
			// scrolls, so the first entry, Flyer, leaves the screen.
			play.Run("start", "down", "down", "a", "down", "down", "down", "down", "down");
			Assert.Contains("> Energy Drink", play.Screen);
			Assert.DoesNotContain("  Flyer", play.Screen);
			play.Run("b", "b");

			GameState.player.ClearAllItems();
			// The menu kept its place on Item, so A opens the empty inventory directly.
			play.Run("start", "a");
			Assert.Contains("No items!", play.Screen);
			play.Run("a");
			Assert.Equal(ScreenType.Inventory, GUIState.CurrentScreen.Type);
		}
	}

	[Fact]
	public void QuitGameAsksFirst()
	{
		using (Play play = new Play())
		{
			play.Run(Play.ToOverworld);
			play.Run("start", "down", "down", "down", "down", "down", "a");
			// The screen also holds the menu lines, so only the part from the question onward is
			// compared.
			Assert.Equal("  Really quit?\n> Yes\n  No", play.Screen.Substring(play.Screen.IndexOf("  Really quit?")));
			play.Run("down", "a");
			Assert.Equal(ScreenType.InGameMenu, GUIState.CurrentScreen.Type);
			// B on the question also goes back to the menu.
			play.Run("a", "b");
			Assert.Equal(ScreenType.InGameMenu, GUIState.CurrentScreen.Type);
			play.Run("a", "up");
			// Choosing Yes ends the program, so Game.Run returns false.
			Assert.False(play.Game.Run("a"));
		}
	}

	[Fact]
	public void OptionsToggleSoundAndGreenModeAndAreKeptForTheNextStart()
	{
		// The prefs file outlives the first Play so the second one reads the same options.
		string prefs;
		using (Play play = new Play())
		{
			prefs = play.PrefsPath;
			play.Run(Play.ToOverworld);
			play.Run("start", "down", "down", "down", "down", "a");
			// The capital word marks each option's current setting.
			Assert.Equal("> Sound:      ON / off\n  Green Mode: on / OFF\n  Return", play.Screen);
			play.Run("a", "down", "a");
			Assert.Equal("  Sound:      on / OFF\n> Green Mode: ON / off\n  Return", play.Screen);
			// Sound off sets the listener volume to 0, and green mode swaps the GUI data folder
			// and the colour used for black.
			Assert.Equal(0f, AudioListener.volume);
			Assert.Equal("data-green/", DAL.guiDataFolder);
			Assert.Equal(new Color(0.11f, 0.12f, 0.07f), GUIState.Black);
			Assert.NotNull(GameState.FindNPC(1));
			play.Run("down", "a");
			Assert.Equal(ScreenType.InGameMenu, GUIState.CurrentScreen.Type);
			// B closes the menu and the walk reaches the DJ; with sound off no music line is
			// printed.
			Assert.DoesNotContain("[music]", play.Run("b", "up", "up", "right", "right", "up", "a", "a"));   // the DJ
		}
		using (Play play = new Play(1, prefs))
		{
			Assert.True(GameState.IsGreenMode);
			Assert.Equal(0f, AudioListener.volume);
			play.Run(Play.ToMainMenu);
			// On the main menu, Options is two downs from the top.
			play.Run("down", "down", "a");
			Assert.Equal("> Sound:      on / OFF\n  Green Mode: ON / off\n  Return", play.Screen);
			play.Run("a", "b");
			Assert.Equal(ScreenType.MainMenu, GUIState.CurrentScreen.Type);
			// Turning sound back on restores the volume to 1.
			Assert.Equal(1f, AudioListener.volume);
		}
	}

	// Everything a save keeps, as text.
	static string Saved()
	{
		Player player = GameState.player;
		List<string> lines = new List<string>();
		// One line each for the map, position, facing and money, then items, students, stash
		// items, NPCs and shops, variables, song, checkpoint and fight history, so a comparison
		// names what differs.
		lines.Add(GameState.tilemap.CurrentMapName + " " + player.CurrentPosition + " " + player.FacingDirection + " $" + player.CurrentMoney);
		for (int i = 0; i < player.GetNumberOfItems(); i++)
		{
			Item item;
			int amount;
			player.GetItemAndAmountAtIndex(i, out item, out amount);
			lines.Add("item " + item.Name + " x" + amount);
		}
		// Empty team slots are skipped and the stashed students follow the team.
		foreach (Student student in player.Team.Where(s => s != null).Concat(GameState.stashedRoster))
		{
			lines.Add(student.Name + " L" + student.Level + " " + student.Experience + " " + student.CurrentHealth + "/" + student.MaxHealth + " " + student.MaxStats.Attack + " " + student.MaxStats.Speed + " " + string.Join(",", student.KnownAbilities.Select(a => a.Name)));
		}
		for (int i = 0; i < GameState.stash.GetNumberOfItems(); i++)
		{
			lines.Add("stash " + GameState.stash.GetItemAtIndex(i).Name);
		}
		foreach (NPC npc in DAL.npcs)
		{
			// For each NPC: its current event, whether it was destroyed, where it starts and
			// whether it is on the loaded map.
			lines.Add(npc.ID + ": " + npc.CurrentEvent + " " + npc.IsDestroyed + " " + npc.StartLocation + " " + (GameState.FindNPC(npc.ID) != null));
			foreach (Shop shop in npc.Events.OfType<Shop>())
			{
				lines.Add("shop " + string.Join(",", shop.Items.Select((item, i) => item.Name + " x" + shop.Amounts[i])));
			}
		}
		lines.Add("variables " + string.Join(",", GameState.GlobalVariables.Select(v => v.Key + "=" + v.Value)));
		lines.Add("song " + GameState.soundManager.GetCurrentSong());
		lines.Add("checkpoint " + GameState.currentCheckpoint.TilemapName + " " + GameState.currentCheckpoint.Position);
		lines.Add("history " + player.StudentHistory.GetSerializedHistory());
		return string.Join("\n", lines);
	}

	[Fact]
	public void LoadGameRestoresWhatWasSaved()
	{
		string prefs;
		string saved;
		using (Play play = new Play())
		{
			prefs = play.PrefsPath;
			play.Run(Play.ToOverworld);
			play.TalkTo(2, 7);                                                                  // the gym bag
			play.Run("a", "right", "right", "up", "a", "a");                                   // the recruiter
			play.Run("right", "right", "up", "a", "a");                                         // the sponsor
			play.Run("right", "right", "right", "right", "right", "right", "right", "right", "up", "a", "a", "a", "a", "b", "b", "a"); // an Ice Pack from the shop
			play.Run("right", "right", "up", "a", "a", "a", "b", "down", "a", "down", "a", "b", "b");   // a Flyer and the recruit to the stash
			play.Run("right", "right", "right", "right", "up", "a", "a", "down", "down", "left");    // push-ups
			// Adds a fought student directly so the saved fight history is not empty.
			GameState.player.StudentHistory.AddStudentFought(2);
			// In-game menu, third down, Save.
			play.Run("start", "down", "down", "down", "a");
			Assert.Contains("Save successful!", play.Screen);
			play.Run("a");
			Assert.Equal(ScreenType.InGameMenu, GUIState.CurrentScreen.Type);
			play.Run("b");
			// Read after the menu is closed, so the same state can be read again after loading.
			saved = Saved();
			Assert.Contains("item Dojo Key x1", saved);
			Assert.Contains("stash Flyer", saved);
			// NPC 15 is the gym bag; it has moved to event 3 and been destroyed.
			Assert.Contains("15: 3 True", saved);
			Assert.Contains("shop Ice Pack x2", saved);
			Assert.Contains("variables 1=4", saved);
			Assert.Contains("Staff Adept L3", saved);
		}
		// Seed 2, with the save left in the shared prefs file.
		using (Play play = new Play(2, prefs))
		{
			play.Run(Play.ToMainMenu);
			// With a save present the main menu opens on Load Game.
			Assert.Contains("> Load Game", play.Screen);
			play.Run("a", "wait 1");
			Assert.Equal(ScreenType.Overworld, GUIState.CurrentScreen.Type);
			Assert.Equal(saved, Saved());
		}
	}

	[Fact]
	public void LoadGameKeepsASoldOutShopAndAStashedStudentsOnlyEffect()
	{
		string prefs;
		using (Play play = new Play())
		{
			prefs = play.PrefsPath;
			play.Run(Play.ToOverworld);
			// A clone of student 1 carrying a Wound effect, stashed directly so the save must
			// write a stashed student's effect.
			Student stashed = DAL.GetStudentByID(1).Clone();
			stashed.ApplyStatusEffect(new StatusEffect(StatusTypes.Wound, 3, 2));
			GameState.stashedRoster.Add(stashed);
			// Money set high enough to buy the whole shop.
			GameState.player.SetMoney(2000);
			play.TalkTo(14, 7);
			play.Run("a", "a");
			Shop shop = DAL.GetNPCByID(21).Events.OfType<Shop>().Single();
			// Pressing A buys one at a time until NPC 21's shop stock is empty.
			play.PressAUntil(() => shop.Items.Count == 0);                                      // buys the shop out
			play.Run("b", "wait 1", "a", "start", "down", "down", "down", "a");
			Assert.Contains("Save successful!", play.Screen);
		}
		using (Play play = new Play(1, prefs))
		{
			play.Run(Play.ToMainMenu);
			string loaded = play.Run("a", "wait 1");
			// Loading an empty shop and the stashed effect must print no error line.
			Assert.DoesNotContain("[error]", loaded);
			Assert.Empty(DAL.GetNPCByID(21).Events.OfType<Shop>().Single().Items);
			Assert.Equal(StatusTypes.Wound, GameState.stashedRoster.Single().StatusEffects.Single().Type);
		}
	}
}
