/// <summary>
/// Purposes for which a fighter is selected, numbered 0 to 5.
/// </summary>
public enum FighterSelectReason
{
    Replace = 0,
    Combat = 1,
    LearnAbility = 2,
    Inspect = 3,
    UseItem = 4,
    Rearrange = 5
}
