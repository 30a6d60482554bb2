/*
 * Checks overworld play by walking with typed commands and by the [player], [sound], [music] and
 * [analytics] lines the game prints. Most tests start on the tile 10,10 and use Play.TalkTo to
 * reach the NPCs standing in rows 3 and 7, spaced so that "right, right, up, a" goes from one NPC
 * to the next in a row. Positions are printed as x,y with y growing downwards, while the player's
 * CurrentPosition and the checkpoint keep y negated (printed 10,8 is (10,-8)); NPC
 * LocationOnTilemap keeps y positive.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Walking, random encounters, talking to NPCs and each NPC event.
public class OverworldTests
{
	[Fact]
	public void WalkMovesOneTileAndIsBlockedByCollisionTilesTheEdgeAndNpcs()
	{
		using (Play play = new Play())
		{
			play.Run(Play.ToOverworld);
			// The pond tile blocks the step, so the player only turns to face east and stays on
			// 10,10.
			Assert.Contains("[player] start_level 10,10 facing East\n", play.Run("right"));   // the pond at 11,10: turns in place
			Assert.Contains("[player] start_level 10,9 facing North\n", play.Run("up"));
			play.Run("up");
			// From 10,8 the step up is blocked by the NPC, so no position line is printed.
			Assert.DoesNotContain("[player]", play.Run("up"));                                  // an NPC stands at 10,7
			Assert.Equal(new Vector2(10, -8), GameState.player.CurrentPosition);

			// Seven downs from 10,8 reach the bottom row, 15.
			play.Run("down", "down", "down", "down", "down", "down", "down");
			Assert.Contains("[player] start_level 10,15 facing South", play.Output);
			Assert.DoesNotContain("[player]", play.Run("down"));                                // the map's edge
		}
	}

	[Fact]
	public void StepsInTheEncounterAreaStartAFightWithAStudentOfItsGroup()
	{
		// Runs before the game loads, so a random fight comes after one or two steps in the grass.
		using (Play play = new Play(in_beforeLoad: game => {
			Player player = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
			player.MinRandomEncounterSteps = 1;
			player.MaxRandomEncounterSteps = 2;
		}))
		{
			play.Run(Play.ToOverworld);
			// Nine of the ten steps stay clear of a fight; the next right is the one that starts
			// it.
			play.Run("down", "right", "right", "right", "right", "right", "right", "right", "right", "right");
			Assert.False(GameState.IsInCombat);
			string shown = play.Run("right", "wait 1");

			Assert.True(GameState.IsInCombat);
			// Any student of that area's group can appear.
			Assert.Matches("A wild (Mat Rat|Kickboxer|Monk) appears!", shown);
		}
	}

	[Fact]
	public void TouchAndLineOfSightNpcsStartTheirEventsThemselves()
	{
		using (Play play = new Play())
		{
			play.Run(Play.ToOverworld);
			// Four steps reach 6,10; on the fifth the NPC at 5,10 is touched and speaks first.
			Assert.Contains("Hey! Watch where you're going!", play.Run("left", "left", "left", "left", "left"));
			Assert.Equal(new Vector2(6, -10), GameState.player.CurrentPosition);

			play.Run("a", "down", "down", "down");
			// At 5,13 the player is five tiles from the rival and not yet seen; one more step to
			// 4,13 is.
			Assert.DoesNotContain("Fight me!", play.Run("left"));                                 // 5,13: five tiles from the rival at 0,13
			string shown = play.Run("left", "wait 1");
			Assert.Contains("You there! Fight me!", shown);
			// The rival walks on until it stands next to the player at 4,13.
			Assert.Equal(new Vector2(3, 13), DAL.GetNPCByID(29).LocationOnTilemap);              // walked up to the player
			Assert.Contains("Your Rival challenges you!", play.Run("a", "wait 1"));
		}
	}

	[Fact]
	public void DialogueStaysUntilA()
	{
		using (Play play = new Play())
		{
			play.Run(Play.ToOverworld);
			Assert.Contains("Welcome to the dojo!", play.TalkTo(2, 3));
			Assert.True(GameState.IsShowingDialogue);
			// Waiting does not clear the dialogue; only A does.
			play.Run("wait 5");
			Assert.Contains("Welcome to the dojo!", play.Screen);
			play.Run("a");
			Assert.False(GameState.IsShowingDialogue);
			Assert.Equal(string.Empty, play.Screen);
		}
	}

	[Fact]
	public void TheChosenOptionPicksTheNextEvent()
	{
		using (Play play = new Play())
		{
			play.Run(Play.ToOverworld);
			play.TalkTo(4, 3);
			Assert.Equal("  Want a tip?\n> Yes\n  No", play.Screen);
			play.Run("down");
			Assert.Equal("  Want a tip?\n  Yes\n> No", play.Screen);
			Assert.Contains("Suit yourself, kid.", play.Run("a"));
			// The No branch skips the event that would give the Ice Pack.
			Assert.DoesNotContain("Ice Pack", play.Output);
		}
	}

	[Fact]
	public void ConditionalsTakeTheirTrueOrFalseBranch()
	{
		using (Play play = new Play())
		{
			play.Run(Play.ToOverworld);
			// Four conditional NPCs in a row: knowing Headbutt and having a Rookie take the true
			// branch, while having no key and no level 5 student take the false one.
			Assert.Contains("You know the Headbutt! Respect.", play.TalkTo(8, 3));
			Assert.Contains("No key, no entry.", play.Run("a", "right", "right", "up", "a"));
			Assert.Contains("Come back when a student reaches level 5.", play.Run("a", "right", "right", "up", "a"));
			Assert.Contains("A Rookie on your team!", play.Run("a", "right", "right", "up", "a"));
		}
	}

	[Fact]
	public void ATrainerFightsWithItsRosterAndTheNextEventRunsOnceItIsWon()
	{
		using (Play play = new Play())
		{
			play.Run(Play.ToOverworld);
			play.TalkTo(6, 3);
			Assert.Contains("The Sparring Partner wants to spar!", play.Run("a", "wait 5"));
			// The first of the trainer's roster, Mat Rat at level 2, comes out first.
			Assert.Contains("  Mat Rat\n  LVL: 2", play.Screen);
			Assert.False(GameState.IsRandomEncounter);

			// Beating the first student brings out the next, the Kickboxer.
			string fight = play.PressAUntil(() => !GameState.IsInCombat);
			Assert.Contains("Kickboxer", fight);
			Assert.Contains("You won the challenge match!", fight);
			Assert.Contains("Good match. Come back any time.", play.PressAUntil(() => play.Output.Contains("Good match.")));
		}
	}

	[Fact]
	public void DestroyRemovesTheNpcAfterItsDelayForGood()
	{
		using (Play play = new Play())
		{
			play.Run(Play.ToOverworld);
			play.TalkTo(18, 3);
			play.Run("a");
			// NPC 9 stays until its delay passes.
			Assert.NotNull(GameState.FindNPC(9));
			play.Run("wait 1");
			Assert.Null(GameState.FindNPC(9));
			Assert.Contains("[player] start_level 18,3 facing North", play.Run("up"));

			// To the club and back: the map is reloaded without it.
			play.Run("down", "down", "down", "down", "down", "a", "wait 2");
			Assert.Equal("lowerside_club", GameState.tilemap.CurrentMapName);
			play.Run("up", "a", "wait 2");
			Assert.Equal("start_level", GameState.tilemap.CurrentMapName);
			Assert.Null(GameState.FindNPC(9));
			// NPC 9 is missing both from the lookup and from its tile on the reloaded map.
			Assert.Null(GameState.tilemap.GetNPCAtLocation(18, 3));
		}
	}

	[Fact]
	public void HealRestoresTheTeamAndSetsTheCheckpoint()
	{
		using (Play play = new Play())
		{
			play.Run(Play.ToOverworld);
			play.Run("key O");
			Student rookie = GameState.player.Team[0];
			// "key O" takes exactly 10 off the rookie's health.
			Assert.Equal(rookie.MaxHealth - 10, rookie.CurrentHealth);
			play.TalkTo(22, 3);
			Assert.Contains("Your team is fully healed.", play.Run("a", "wait 1"));
			Assert.Equal(rookie.MaxHealth, rookie.CurrentHealth);
			// The player stood on 22,4, which is stored with y negated.
			Assert.Equal(new Vector2(22, -4), GameState.currentCheckpoint.Position);
		}
	}

	[Fact]
	public void MoveWalksTheNpcAndTheNextEventWaitsForIt()
	{
		using (Play play = new Play())
		{
			play.Run(Play.ToOverworld);
			play.TalkTo(26, 3);
			play.Run("a");
			Assert.True(GameState.IsNPCMoving);
			// The next dialogue waits until NPC 13 has finished walking.
			Assert.DoesNotContain("two laps", play.Screen);

			play.Run("wait 1");
			Assert.False(GameState.IsNPCMoving);
			Assert.Contains("Whew, two laps done.", play.Screen);
			// NPC 13 walked from 26,3 to 26,1.
			Assert.Equal(13, GameState.tilemap.GetNPCAtLocation(26, 1).ID);
			Assert.Null(GameState.tilemap.GetNPCAtLocation(26, 3));
		}
	}

	[Fact]
	public void ObtainGivesItemsMoneyAndExperience()
	{
		using (Play play = new Play())
		{
			play.Run(Play.ToOverworld);
			play.TalkTo(2, 7);                                                                  // the gym bag
			Assert.Contains("You found a Dojo Key!", play.Screen);
			Assert.True(GameState.player.HasItem(DAL.GetItemByID(7)));
			play.Run("a", "wait 1");
			// The gym bag, NPC 15, is removed after it gives the key.
			Assert.Null(GameState.FindNPC(15));

			play.Run("right", "right", "right", "right", "up", "a", "a");                      // the sponsor
			// The sponsor adds 100 to the starting $150.
			Assert.Equal(250, GameState.player.CurrentMoney);

			play.Run("right", "right", "up", "a", "a");                                         // the drill sergeant
			// Rookie starts one XP short of level 4 (55/56 in the inspect test), so the drill
			// sergeant's XP levels it up, which opens ability selection.
			Assert.Contains("[analytics] LevelUp name=Rookie, level=4", play.Output);
			Assert.Equal(ScreenType.SelectAbility, GUIState.CurrentScreen.Type);
		}
	}

	[Fact]
	public void ObtainAbilityAsksWhoLearnsItAndWhatItReplaces()
	{
		using (Play play = new Play())
		{
			play.Run(Play.ToOverworld);
			play.TalkTo(28, 3);
			play.Run("a");
			Assert.Contains("Who will learn the ability?", play.Screen);
			play.Run("a");
			Assert.Equal(ScreenType.SelectAbility, GUIState.CurrentScreen.Type);
			play.Run("down", "a");
			// Down then A replaces the second ability, Headbutt, with Leg Kick.
			Assert.Equal(new[] { "Jab", "Leg Kick", "Elbow Slice", "Sand Toss" }, GameState.player.Team[0].KnownAbilities.Select(a => a.Name));
		}
	}

	[Fact]
	public void ObtainStudentJoinsTheTeamOrReplacesOneOrGoesToTheStash()
	{
		using (Play play = new Play())
		{
			play.Run(Play.ToOverworld);
			play.TalkTo(4, 7);
			play.Run("a");
			Assert.Equal("Staff Adept", GameState.player.Team[1].Name);
			Assert.Equal(3, GameState.player.Team[1].Level);
			// Four more recruits fill the team to six.
			play.Run("a", "a", "a", "a");
			Assert.Equal(6, GameState.player.GetNumberOfStudentsInRoster());

			play.Run("a");
			Assert.Contains("Choose student to replace!", play.Screen);
			// Cancelling the replacement sends the new student to the stash.
			play.Run("b");
			Assert.Single(GameState.stashedRoster);

			play.Run("a", "a", "down", "a");
			// Replacing the second slot sends the student it held to the stash.
			Assert.Equal(2, GameState.stashedRoster.Count);                                     // the one replaced
			Assert.Equal(6, GameState.player.GetNumberOfStudentsInRoster());

			play.Run(Enumerable.Repeat("right", 23).ToArray());
			// The Kick Coach's ability goes only to the student chosen, the second on the team.
			play.Run("up", "up", "up", "up", "right", "up", "a", "a", "down", "a");             // the Kick Coach teaches the second only
			Assert.Contains("Leg Kick", GameState.player.Team[1].KnownAbilities.Select(a => a.Name));
			Assert.DoesNotContain("Leg Kick", GameState.player.Team[2].KnownAbilities.Select(a => a.Name));
			Assert.False(GameState.IsSelectingAbility);
		}
	}

	[Fact]
	public void PlaySoundAndChangeMusicPlayTheirs()
	{
		using (Play play = new Play())
		{
			play.Run(Play.ToOverworld);
			Assert.Contains("[sound] cheer", play.TalkTo(10, 7));
			Assert.Contains("[music] boss_theme", play.Run("a", "right", "right", "up", "a", "a"));
		}
	}

	[Fact]
	public void TeleportLoadsTheOtherMapPlacesThePlayerAndPicksTheAmbientMusic()
	{
		using (Play play = new Play())
		{
			play.Run(Play.ToOverworld);
			string shown = play.TalkTo(18, 7) + play.Run("wait 1");
			Assert.Contains("[analytics] Teleport mapName=lowerside_club\n", shown);
			Assert.Contains("[player] lowerside_club 2,2 facing North\n", shown);
			// The club has 30 by 16 tiles, and each tile object has its own name.
			string[] tiles = GameState.tilemap.transform.Cast<Transform>().Select(t => t.gameObject.name).ToArray();
			Assert.Equal(tiles.Length, tiles.Distinct().Count());                               // the club is 30 tiles by 16: each has its own name
			Assert.Contains("[music] overworld", play.Run("a", "wait 1"));
			Assert.Contains("[music] indoor", play.Run("a", "wait 1"));                          // the club is an indoor map
		}
	}

	[Fact]
	public void VariableSetsIncrementsAndDecrements()
	{
		using (Play play = new Play())
		{
			play.Run(Play.ToOverworld);
			Assert.Contains("That's not four push-ups.", play.TalkTo(16, 3));
			play.Run("a", "down", "down", "right", "right", "right", "right", "down", "a");
			// Variable 1 now holds 4, which the push-up NPC's conditional tests.
			Assert.Equal(4, GameState.GlobalVariables[1]);
			Assert.Contains("Four push-ups. Perfect form!", play.Run("a", "left", "left", "left", "left", "up", "up", "up", "a"));
		}
	}

	[Fact]
	public void BreakEndsTheTalkAndTheNextTalkStartsAfterIt()
	{
		using (Play play = new Play())
		{
			play.Run(Play.ToOverworld);
			Assert.Contains("Once upon a time...", play.TalkTo(22, 7));
			play.Run("a", "wait 1");
			// The Break ends the talk and clears the screen.
			Assert.Equal(string.Empty, play.Screen);
			// Talking again starts from the event after the Break.
			Assert.Contains("...and they all trained happily ever after.", play.Run("a"));
		}
	}

	[Fact]
	public void ToggleEventsHideAndShowThePlayer()
	{
		using (Play play = new Play())
		{
			play.Run(Play.ToOverworld);
			// The player is hidden while standing at 24,4 below the NPC at 24,3.
			Assert.Contains("[player] start_level 24,4 facing North (hidden)", play.TalkTo(24, 3));
			Assert.Contains("[player] start_level 24,4 facing North\n", play.Run("a"));
			play.Run("down", "down", "a");                                                      // the custom event, at 24,7
			// The custom event hides the player's sprite and the next A shows it again.
			Assert.False(GameState.player.GetComponent<SpriteRenderer>().enabled);
			play.Run("a");
			Assert.True(GameState.player.GetComponent<SpriteRenderer>().enabled);
		}
	}

	[Fact]
	public void EndGameShowsTheEndScreenThenTheCreditsThenTheOverworld()
	{
		using (Play play = new Play())
		{
			play.Run(Play.ToOverworld);
			play.TalkTo(20, 3);
			play.Run("a");
			Assert.Contains("The End", play.Screen);
			play.Run("a");
			Assert.Equal(ScreenType.Credits, GUIState.CurrentScreen.Type);
			Assert.Contains("Alex Moreno", play.Screen);
			// A on the credits returns to the overworld and the dialogue that follows the end.
			Assert.Contains("Keep training.", play.Run("a"));
			Assert.Equal(ScreenType.Overworld, GUIState.CurrentScreen.Type);

			play.Run("a", "down", "down", "right", "right", "right", "right", "right", "right", "down", "a", "a");  // the custom event, at 26,7
			Assert.Contains("The End", play.Screen);
		}
	}
}
