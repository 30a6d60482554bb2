/// <summary>
/// Kinds of reward that can be obtained, including money and experience.
/// </summary>
public enum ObtainedType
{
	Ability = 0,
    Item = 1,
    Student = 2,
    Money = 3,
	Experience = 4
}
