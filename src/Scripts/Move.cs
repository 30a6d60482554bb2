/// <summary>
/// Moves the owning NPC, identified through SetNPCID, by Distance in Direction via
/// GameState.MoveNPC. From XML, the direction element is parsed as an integer and cast to
/// Direction, and distance must also be an integer.
/// </summary>
class Move : NPCEvent
{
    public Move(int in_id, int in_nextID, Direction in_direction, int in_distance)
        : base(in_id, in_nextID)
    {
        Initialize();
        this.Direction = in_direction;
        Distance = in_distance;
    }

    public Move(string in_xml)
    {
        Initialize();
        LoadFromXML(in_xml);
    }

    public Direction Direction { get; private set; }
    public int Distance { get; private set; }

    private void Initialize()
    {
        Type = NPCEventType.Move;
    }

    public override void Activate()
    {
        GameState.MoveNPC(NPCID, Direction, Distance, true);
    }

    public override void LoadFromXML(string in_xml)
    {
        base.LoadFromXML(in_xml);
        Direction = (Direction)int.Parse(XMLNode["direction"].InnerText);
        Distance = System.Int32.Parse(XMLNode["distance"].InnerText);
    }
}
