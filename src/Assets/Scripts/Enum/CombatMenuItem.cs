/// <summary>
/// Combat menu choices, numbered from 1 rather than 0.
/// </summary>
public enum CombatMenuItem
{
    Attack = 1,
    Item = 2,
    Students = 3,
    Run = 4
}
