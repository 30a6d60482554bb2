/// <summary>
/// Event kinds numbered 0 to 14; NPCEventType numbers several matching names differently, so the
/// two do not convert by cast.
/// </summary>
public enum EventType
{
    Break = 0,
    ChangeMusic = 1,
    Choice = 2,
    Combat = 3,
    Conditional = 4,
    Destroy = 5,
    Dialogue = 6,
    Heal = 7,
    Move = 8,
    Obtain = 9,
	PlaySound = 10,
    Shop = 11,
    Stash = 12,
    Teleport = 13,
    Variable = 14,
}
