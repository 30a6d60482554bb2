/// <summary>
/// Asks GameState to destroy the owning NPC, identified by the ID given through SetNPCID, after
/// DelayInSeconds. The delay is 0 unless a constructor supplies it; from XML it comes from an
/// integer delay element.
/// </summary>
class Destroy : NPCEvent
{
    public Destroy(int in_id, int in_nextID)
        : base(in_id, in_nextID)
    {
        Initialize();
    }

    public Destroy(int in_id, int in_nextID, int in_delayInSeconds)
        : base(in_id, in_nextID)
    {
        Initialize();
        DelayInSeconds = in_delayInSeconds;
    }

    public Destroy(string in_xml)
    {
        Initialize();
        LoadFromXML(in_xml);
    }

    public int DelayInSeconds { get; protected set; }

    private void Initialize()
    {
        DelayInSeconds = 0;
        Type = NPCEventType.Destroy;
    }

    public override void Activate()
    {
        GameState.DestroyNPC(NPCID, DelayInSeconds);
    }

    public override void LoadFromXML(string in_xml)
    {
        base.LoadFromXML(in_xml);
        DelayInSeconds = System.Int32.Parse(XMLNode["delay"].InnerText);
    }
}
