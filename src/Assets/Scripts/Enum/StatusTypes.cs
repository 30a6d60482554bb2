/// <summary>
/// Status effects with None last at 5, so the default value is Stun rather than None.
/// </summary>
public enum StatusTypes
{
    Stun = 0,
	Wound = 1,
	Disorient = 2,
	Blind = 3,
	Cripple = 4,
	None = 5
}
