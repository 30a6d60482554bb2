/// <summary>
/// Categories a conditional check can be based on, numbered from zero.
/// </summary>
public enum ConditionalType
{
    Ability = 0,
    Item = 1,
    Level = 2,
    Student = 3,
	Variable = 4
}
