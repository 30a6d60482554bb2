/// <summary>
/// Opens the stash through GameState on activation; its XML holds only the id and next_id
/// attributes.
/// </summary>
public class Stash : NPCEvent
{
    public Stash(string in_xml)
    {
        Initialize();
        LoadFromXML(in_xml);
    }

    private void Initialize()
    {
        Type = NPCEventType.Stash;
    }

    public override void LoadFromXML(string in_xml)
    {
        base.LoadFromXML(in_xml);
    }

    public override void Activate()
    {
        GameState.OpenStash();
    }
}
