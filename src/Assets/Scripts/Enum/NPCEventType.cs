/// <summary>
/// Adds EndGame and HidePlayer to the EventType names, so every shared value from Heal upward
/// differs from EventType's.
/// </summary>
public enum NPCEventType
{
    Break = 0,
	ChangeMusic = 1,
    Choice = 2,
    Combat = 3,
    Conditional = 4,
    Destroy = 5,
    Dialogue = 6,
    EndGame = 7,
    Heal = 8,
	HidePlayer = 9,
    Move = 10,
    Obtain = 11,
	PlaySound = 12,
    Shop = 13,
    Stash = 14,
    Teleport = 15,
    Variable = 16
}
