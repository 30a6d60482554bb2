/// <summary>
/// Calls the player's full heal of its students, then updates the checkpoint; with no loader
/// override, XML supplies only id and next_id.
/// </summary>
class Heal : NPCEvent
{
    public Heal(int in_id, int in_nextID)
        : base(in_id, in_nextID)
    {
        Initialize();
    }

    public Heal(string in_xml)
    {
        Initialize();
        LoadFromXML(in_xml);
    }

    public override void Activate()
    {
        GameState.player.FullHealAllStudents();
        GameState.UpdateCheckpoint();
    }

    private void Initialize()
    {
        Type = NPCEventType.Heal;
    }
}
