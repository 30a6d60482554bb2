/*
 * Drives whole fights through typed commands and checks both the printed output and the game's
 * static state. Wild and Trainer each start a fresh Play, reach the overworld and run an optional
 * setup before the fight begins, so damage, items or students added there are in place for it.
 * ToMenu and Choose then steer the combat menu by key presses, while Enemy reads the opponent
 * through reflection. Each test owns its Play in a using block, and the assertions read GameState
 * and GUIState directly, next to the text that Play collects.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// Attacks, items, students, running, winning and losing, levelling up.
public class CombatTests
{
	// A wild fight in the encounter area, with the scene's step counts lowered so that the first step starts it.
	// Seed 1 meets a Mat Rat at level 3, seed 3 a faster Kickboxer, seed 5 a Monk at level 12.
	public static Play Wild(int in_seed, Action in_setup = null)
	{
		// The setup goes to Play's constructor, so the lowered step counts are on the player
		// before the walk below; with 1 and 2, the first steps in the encounter area start the
		// fight.
		Play play = new Play(in_seed, null, game => {
			Player player = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
			player.MinRandomEncounterSteps = 1;
			player.MaxRandomEncounterSteps = 2;
		});
		play.Run(Play.ToOverworld);
		// The caller's setup runs in the overworld but before the walk, so a damaged student or an
		// added item is already there when the fight starts.
		if (in_setup != null)
		{
			in_setup();
		}
		// One step down and ten to the right; the five-second wait lets the fight's opening play
		// out before the assert.
		play.Run("down", "right", "right", "right", "right", "right", "right", "right", "right", "right", "right", "wait 5");
		Assert.True(GameState.IsInCombat);
		return play;
	}

	// The trainer fight of the sparring partner.
	static Play Trainer(Action in_setup = null)
	{
		Play play = new Play();
		play.Run(Play.ToOverworld);
		if (in_setup != null)
		{
			in_setup();
		}
		// After TalkTo(6, 3), a press of A and the five-second wait let the trainer fight open.
		play.TalkTo(6, 3);
		play.Run("a", "wait 5");
		Assert.True(GameState.IsInCombat);
		return play;
	}

	static Student Enemy()
	{
		// Reads the private field through reflection: renaming _currentEnemyStudent makes GetField
		// return null, and the call then throws a NullReferenceException at runtime instead of
		// failing to compile.
		return (Student)typeof(CombatScreen).GetField("_currentEnemyStudent", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GUIState.CombatScreen);
	}

	// Skips messages until the combat menu is up.
	static void ToMenu(Play play)
	{
		// Run is either followed by more lines, such as the move list drawn beside the menu, or
		// ends the screen, so both forms are checked.
		play.PressAUntil(() => play.Screen.Contains("Run\n") || play.Screen.EndsWith("Run"), 100);
	}

	// From the combat menu: the menu item (Attack, Item, Students, Run) and, in a list, the line to choose.
	static string Choose(Play play, string in_menuItem, int in_line = 0)
	{
		ToMenu(play);
		// The navigation takes the menu as a two-by-two grid: Attack first, Students one to the
		// right, Item one down, and Run down and right, which is why Run needs both presses.
		string output = in_menuItem == "Item" || in_menuItem == "Run" ? play.Run("down") : string.Empty;
		output += in_menuItem == "Students" || in_menuItem == "Run" ? play.Run("right") : string.Empty;
		output += play.Run("a");
		// Only Attack and Item open a list here: in_line presses of down pick its line, counted
		// from zero, and A uses it. Students and Run stop after the first A and leave any further
		// choice to the caller.
		if (in_menuItem == "Attack" || in_menuItem == "Item")
		{
			for (int i = 0; i < in_line; i++)
			{
				output += play.Run("down");
			}
			output += play.Run("a");
		}
		return output;
	}

	[Fact]
	public void AnAttackHitsOrMissesWithItsTypeEffectivenessAndThenTheOpponentAttacks()
	{
		using (Play play = Wild(1))
		{
			ToMenu(play);
			Assert.DoesNotContain("OPPONENT'S TURN", play.Output);                               // the Rookie is faster
			play.Run("a");
			// The first six screen lines are skipped; the rest shows the move list and the menu
			// interleaved row by row, which is why both Jab and Attack carry the cursor.
			Assert.Equal("> Jab\n> Attack\n  Students\n  Headbutt\n  Elbow Slice\n  Item\n  Run\n  Sand Toss", string.Join("\n", play.Screen.Split('\n').Skip(6)));
			play.Run("a");
			string turn = play.PressAUntil(() => play.Output.Contains("OPPONENT'S TURN"));
			Assert.Contains("Rookie throws a jab.", play.Output);
			Assert.Contains("Rookie catches Mat Rat with a quick jab!", play.Output);
			Assert.Contains("It doesn't hurt that much.", play.Output);                         // brawler on grappler
			Assert.True(Enemy().CurrentHealth < Enemy().MaxHealth);

			ToMenu(play);
			// Any of three attack lines passes, as the test does not fix which of the Mat Rat's
			// moves comes.
			Assert.Matches("Mat Rat (shoots for a double-leg|chops at the leg|spins into a palm strike)", play.Output);
		}
	}

	[Fact]
	public void TheFasterStudentTakesTheFirstTurn()
	{
		using (Play play = Wild(3))
		{
			// Seed 3 gives a Kickboxer faster than the Rookie, so the opponent's turn must come
			// before any YOUR TURN message.
			Assert.True(Enemy().CurrentStats.Speed > GameState.player.Team[0].CurrentStats.Speed);
			play.PressAUntil(() => play.Output.Contains("OPPONENT'S TURN") || play.Output.Contains("YOUR TURN"));
			Assert.DoesNotContain("YOUR TURN", play.Output);
		}
	}

	[Fact]
	public void StatusEffectsTakeHoldAndWearOff()
	{
		using (Play play = Wild(1))
		{
			Choose(play, "Attack", 1);                                                           // Headbutt
			play.Run("wait 2");
			Assert.True(Enemy().HasEffect(StatusTypes.Stun));
			Assert.Contains("Mat Rat is stunned and cannot attack!", play.PressAUntil(() => play.Output.Contains("cannot attack")));

			Student enemy = Enemy();
			int speed = enemy.CurrentStats.Speed;
			float accuracy = enemy.Accuracy;
			// Effects are cleared first so that the earlier stun does not mix into the numbers
			// below.
			enemy.RemoveAllStatusEffects();
			enemy.ApplyStatusEffect(new StatusEffect(StatusTypes.Cripple, 1, 2));
			enemy.ApplyStatusEffect(new StatusEffect(StatusTypes.Cripple, 1, 2));               // crippled again: the speed drops once
			enemy.ApplyStatusEffect(new StatusEffect(StatusTypes.Blind, 1, 0));
			enemy.ApplyStatusEffect(new StatusEffect(StatusTypes.Wound, 1, 3));
			// The asserts tie the third constructor argument to the amount: cripple applied twice
			// with 2 costs only 2 speed, so a speed s becomes s - 2, not s - 4.
			Assert.Equal(speed - 2, enemy.CurrentStats.Speed);
			Assert.True(enemy.Accuracy < accuracy);
			int health = enemy.CurrentHealth;

			// With a duration of 1, one update ends the cripple and brings the speed back, while
			// the wound takes its 3 health.
			enemy.UpdateStatusEffects();
			Assert.Equal(speed, enemy.CurrentStats.Speed);
			Assert.Equal(health - 3, enemy.CurrentHealth);
			// Twenty seconds let the messages show: the bleeding, then each effect wearing off.
			string shown = play.Run("wait 20");
			foreach (string message in new[] { "Mat Rat gushes blood!", "Mat Rat is no longer crippled!", "Mat Rat is no longer blinded!", "Mat Rat is no longer bleeding!" })
			{
				Assert.Contains(message, shown);
			}
		}
	}

	[Fact]
	public void ADisorientedStudentMayHitItself()
	{
		using (Play play = Wild(1))
		{
			Student enemy = Enemy();
			Student rookie = GameState.player.Team[0];
			enemy.ApplyStatusEffect(new StatusEffect(StatusTypes.Disorient, 5, 0));
			int health = enemy.CurrentHealth;
			// Any one attack may or may not hit the attacker itself, so up to 20 attacks are tried
			// and the loop stops at the first loss of health.
			for (int i = 0; i < 20 && enemy.CurrentHealth == health; i++)
			{
				enemy.PerformAttack(0, ref rookie);
			}
			Assert.True(enemy.CurrentHealth < health);
			// The self-hit must also reach the screen as a message, not only change the health.
			play.PressAUntil(() => play.Output.Contains("Mat Rat is confused! Mat Rat punches themselves!"), 60);
		}
	}

	[Fact]
	public void APotionHealsABoostLastsTheFightAndAReviveWaitsForAFaintedStudent()
	{
		using (Play play = Wild(1, () => {
			// 30 damage leaves room for the Ice Pack's full 20, so the heal is not cut off at the
			// maximum health.
			GameState.player.Team[0].TakeDamage(30);
			GameState.player.AddItem(9, 1);
			GameState.player.AddItem(10, 1);
		}))
		{
			Student rookie = GameState.player.Team[0];
			int health = rookie.CurrentHealth;
			Assert.Contains("Rookie has been healed!", Choose(play, "Item", 1));                 // the Ice Pack
			Assert.Equal(health + 20, rookie.CurrentHealth);

			// Second Wind waits for a fainted student, so on a living Rookie it is refused and
			// item 10 stays in the bag.
			Assert.Contains("Rookie cannot currently be affected by Second Wind!", Choose(play, "Item", 2));
			Assert.True(GameState.player.HasItem(DAL.GetItemByID(10)));
			int attack = rookie.CurrentStats.Attack;
			Assert.Contains("Rookie is pumped up!", play.Run("a", "up", "a"));                     // the Pre-Workout
			Assert.Equal(attack + 5, rookie.CurrentStats.Attack);

			// Running ends the fight, and the attack goes back to its value from before the
			// Pre-Workout's 5.
			Choose(play, "Run");
			play.PressAUntil(() => !GameState.IsInCombat);
			Assert.Equal(attack, rookie.CurrentStats.Attack);
		}
	}

	[Fact]
	public void AFlyerIsResistedAboveItsLevel()
	{
		using (Play play = Wild(5))
		{
			// The Monk of seed 5, at level 12, resists, and the flyer, item 21, is not used up.
			Assert.Contains("Monk resists your recruitment pitch!", Choose(play, "Item"));
			Assert.True(GameState.player.HasItem(DAL.GetItemByID(21)));
		}
	}

	[Fact]
	public void ARecruitedStudentJoinsTheTeam()
	{
		using (Play play = Wild(1))
		{
			Choose(play, "Item");
			Assert.Contains("Mat Rat was recruited!", play.PressAUntil(() => !GameState.IsInCombat));
			Assert.Equal("Mat Rat", GameState.player.Team[1].Name);
			// HasCaptured takes the student's ID, 1 for the Mat Rat.
			Assert.True(GameState.player.StudentHistory.HasCaptured(1));
		}
	}

	[Fact]
	public void WithSixStudentsARecruitReplacesOneOrGoesToTheStash()
	{
		using (Play play = Wild(1))
		{
			Choose(play, "Item");
			play.PressAUntil(() => play.Output.Contains("Mat Rat was recruited!"));
			// The recruit has not joined yet: five Kickboxers added to the Rookie make six, so it
			// finds the team full.
			for (int i = 0; i < 5; i++)
			{
				GameState.player.AddStudent(DAL.GetStudentByID(2));
			}
			play.PressAUntil(() => GUIState.CurrentScreen.Type == ScreenType.SelectFighter);
			Assert.Contains("Choose student to replace!", play.Screen);
			// B declines to replace anyone: the Mat Rat goes to the stash and the team stays at
			// six.
			play.Run("b");
			Assert.Equal("Mat Rat", GameState.stashedRoster.Single().Name);
			Assert.Equal(6, GameState.player.GetNumberOfStudentsInRoster());
		}
	}

	[Fact]
	public void AFlyerCantBeUsedInATrainerFight()
	{
		using (Play play = Trainer())
		{
			Assert.Contains("Can't use that now!", Choose(play, "Item"));
			Assert.True(GameState.player.HasItem(DAL.GetItemByID(21)));
		}
	}

	[Fact]
	public void AnotherStudentCanBeSentInButNotOneTappedOutOrAlreadyFighting()
	{
		using (Play play = Wild(1))
		{
			GameState.player.AddStudent(DAL.GetStudentByID(2));
			GameState.player.AddStudent(DAL.GetStudentByID(7));
			// 1000 damage taps out the Staff Adept, ID 7, so the list reads Rookie, Kickboxer,
			// Staff Adept.
			GameState.player.Team[2].TakeDamage(1000);
			Choose(play, "Students");
			Assert.Contains("Choose a student!", play.Screen);
			Assert.Contains("Rookie is already in battle!", play.Run("a"));
			// From the Rookie two presses of down reach the Staff Adept; up then selects the
			// Kickboxer.
			Assert.Contains("Staff Adept already tapped out!", play.Run("down", "down", "a"));
			play.Run("up", "a");
			Assert.Equal(ScreenType.Combat, GUIState.CurrentScreen.Type);
			Assert.Contains("Kickboxer, it's your turn!", play.Run("wait 3"));
			Assert.Equal("Kickboxer", GUIState.CombatScreen.CurrentPlayerStudent.Name);
		}
	}

	[Fact]
	public void AFaintedStudentMustBeReplaced()
	{
		using (Play play = Wild(5))
		{
			GameState.player.AddStudent(DAL.GetStudentByID(2));
			// Pressing only A, the Monk of seed 5 knocks out the Rookie, and the game asks for a
			// replacement.
			play.PressAUntil(() => GUIState.CurrentScreen.Type == ScreenType.SelectFighter);
			Assert.True(GameState.player.Team[0].IsDead);
			// B cannot leave this screen: a fainted student must be replaced, so it only repeats
			// the prompt.
			Assert.Contains("Choose a student to replace Rookie!", play.Run("b"));
			Assert.Equal(ScreenType.SelectFighter, GUIState.CurrentScreen.Type);
			play.Run("down", "a", "wait 3");
			Assert.Equal("Kickboxer", GUIState.CombatScreen.CurrentPlayerStudent.Name);
		}
	}

	[Fact]
	public void OnlyAWildFightCanBeRunFrom()
	{
		// A trainer fight refuses Run and stays in combat; the same choice in a wild fight ends
		// it.
		using (Play play = Trainer())
		{
			Assert.Contains("You can't run from this fight!", Choose(play, "Run"));
			Assert.True(GameState.IsInCombat);
		}
		using (Play play = Wild(1))
		{
			Assert.Contains("You run away!", Choose(play, "Run"));
			play.PressAUntil(() => !GameState.IsInCombat);
			Assert.Equal(ScreenType.Overworld, GUIState.CurrentScreen.Type);
			Assert.Equal(55, GameState.player.Team[0].Experience);                              // no experience for running
		}
	}

	[Fact]
	public void WinningPaysMoneyAndExperienceAndBringsTheMusicBack()
	{
		using (Play play = Wild(11))
		{
			string fight = play.PressAUntil(() => !GameState.IsInCombat);
			System.Text.RegularExpressions.Match won = System.Text.RegularExpressions.Regex.Match(fight, @"Each participating student earned (\d+) experience points and \$(\d+)!");
			Assert.True(won.Success);
			// 150 is the starting money and 55 the Rookie's starting experience, so both gains are
			// read back from the printed message: $20 would make 170.
			Assert.Equal(150 + int.Parse(won.Groups[2].Value), GameState.player.CurrentMoney);
			Assert.Equal(55 + int.Parse(won.Groups[1].Value), GameState.player.Team[0].Experience);
			// Leaving the fight starts the map's music again, printed as [music] indoor.
			Assert.Contains("[music] indoor", fight);
		}
	}

	[Fact]
	public void LosingReturnsToTheCheckpointWithTheTeamHealed()
	{
		using (Play play = Wild(5))
		{
			string fight = play.PressAUntil(() => !GameState.IsInCombat);
			play.Run("wait 2");
			Assert.Contains("All students have been fully healed.  Good luck out there!", play.Output);
			// The return to the checkpoint, start_level 10,10, may print after the fight's output,
			// so the last 200 characters of Output are searched too.
			Assert.Contains("[player] start_level 10,10", fight + play.Output.Substring(play.Output.Length - 200));
			Assert.Equal(GameState.player.Team[0].MaxHealth, GameState.player.Team[0].CurrentHealth);
		}
	}

	[Fact]
	public void LosingToATrainerStopsItsEvents()
	{
		// The Rookie is left at 1 health so that the trainer wins the fight.
		using (Play play = Trainer(() => GameState.player.Team[0].TakeDamage(GameState.player.Team[0].CurrentHealth - 1)))
		{
			play.PressAUntil(() => !GameState.IsInCombat);
			play.Run("wait 2", "a", "wait 2");
			Assert.DoesNotContain("Good match.", play.Output);
			// Losing leaves NPC 3 at event 1, so the partner's line after the fight never comes.
			Assert.Equal(1, DAL.GetNPCByID(3).CurrentEvent);
		}
	}

	[Fact]
	public void ALevelUpOffersTheNewAbilityAndBKeepsTheOldOnes()
	{
		using (Play play = Wild(11))
		{
			// Seed 11's win raises the Rookie to level 4, where Haymaker is offered in place of
			// one of the four moves.
			play.PressAUntil(() => GUIState.CurrentScreen.Type == ScreenType.SelectAbility);
			Assert.Contains("To learn \"Haymaker\", replace a move:", play.Screen);
			Assert.Contains("[analytics] LevelUp name=Rookie, level=4", play.Output);
			play.Run("b");
			// B keeps all four moves, in their order.
			Assert.Equal(new[] { "Jab", "Headbutt", "Elbow Slice", "Sand Toss" }, GameState.player.Team[0].KnownAbilities.Select(a => a.Name));
			Assert.Contains("Rookie went up a level!", play.Screen);
		}
	}

	[Fact]
	public void ARankUpMakesANewStudentUnlessBCancelsIt()
	{
		using (Play play = new Play())
		{
			play.Run(Play.ToOverworld);
			// Key P levels the Rookie to a rank-up; the seven-second wait lets it end in the
			// Veteran.
			play.Run("key P");
			Assert.Contains("Rookie is ranking up!", play.Screen);
			play.Run("wait 7");
			Assert.Contains("Rookie has ranked up to Veteran!", play.Output);
			Assert.Equal("Veteran", GameState.player.Team[0].Name);
		}
		using (Play play = new Play())
		{
			play.Run(Play.ToOverworld);
			play.Run("key P", "wait 0.6", "b");                                                 // after one flash
			Assert.Contains("Rookie's ranking up cancelled!", play.Screen);
			play.Run("wait 3");
			Student rookie = GameState.player.Team[0];
			// Cancelled, the Rookie keeps its name but not its old level: it stays at 6.
			Assert.Equal("Rookie", rookie.Name);
			Assert.Equal(6, rookie.Level);

			play.Run("key P");                                                                  // the next level: ranking up again
			// The rank-up flashes between the two sprites: first the Rookie's own texture is
			// drawn, and 0.6 seconds later that of the student it ranks up to.
			Assert.Contains(GUI.drawings, d => d.texture == rookie.FrontFacingSprite.texture);
			play.Run("wait 0.6");
			Assert.Contains(GUI.drawings, d => d.texture == DAL.GetStudentByID(rookie.RankUpStudentID).FrontFacingSprite.texture);
		}
		using (Play play = new Play())
		{
			play.Run(Play.ToOverworld);
			GameState.player.GainExperience(170);                                               // from 55 to 225: level 6, short of level 7's 364
			// The wait lets the level-up to 6 finish; one more point makes 226, still short of
			// 364, so the level stays.
			play.Run("wait 8");
			GameState.player.GainExperience(1);
			Assert.Equal(6, GameState.player.Team[0].Level);
		}
	}
}
