/// <summary>
/// Student categories with Generic last at 5, so the default value is Grappler.
/// </summary>
public enum StudentTypes
{
    Grappler = 0,
    Striker = 1,
    Brawler = 2,
    Spirit = 3,
    Weapon = 4,
    Generic = 5
}
