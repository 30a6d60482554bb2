/*
 * Checks start-up: the splash screen, then a main menu with five entries, then New Game placing
 * the player at 10,10 facing South, where one up moves them to 10,9.
 */
using Xunit;

public class StartTests
{
	[Fact]
	public void SplashGivesWayToTheMainMenuAndNewGameEntersTheOverworld()
	{
		using (Play play = new Play())
		{
			Assert.Equal(ScreenType.Splash, GUIState.CurrentScreen.Type);
			play.Run(Play.ToMainMenu);
			Assert.Equal("> New Game\n  Load Game\n  Options\n  Credits\n  Quit Game", play.Screen);

			string shown = play.Run("a");
			Assert.Equal(ScreenType.Overworld, GUIState.CurrentScreen.Type);
			Assert.Contains("[player] start_level 10,10 facing South", play.Output);
			Assert.Contains("[player] start_level 10,9 facing North", play.Run("up"));
		}
	}
}
