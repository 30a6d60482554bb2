/// <summary>
/// Screens the game can show, numbered 0 to 19; Overworld is 0, so it is also the default value of
/// an unset ScreenType.
/// </summary>
public enum ScreenType
{
    Overworld = 0,
    Combat = 1,
    SelectFighter = 2,
    SelectAbility = 3,
    Shop = 4,
    Stash = 5,
    InGameMenu = 6,
    StudentInfo = 7,
    Inventory = 8,
    Options = 9,
	EndOfGame = 10,
	Evolve = 11,
	MainMenu = 12,
    TeamReason = 13,
	Confirm = 14,
    Alert = 15,
	StudentList = 16,
    StudentHistory = 17,
    Splash = 18,
    Credits = 19
}
