/// <summary>
/// Shows the Credits screen and then the EndOfGame screen on activation; its XML holds only the id
/// and next_id attributes.
/// </summary>
public class EndGame : NPCEvent
{
    public EndGame(string in_xml)
    {
        Initialize();
        LoadFromXML(in_xml);
    }

    private void Initialize()
    {
        Type = NPCEventType.EndGame;
    }

    public override void Activate()
    {
        GUIState.ShowScreen(ScreenType.Credits);
        GUIState.ShowScreen(ScreenType.EndOfGame);
    }

    public override void LoadFromXML(string in_xml)
    {
        base.LoadFromXML(in_xml);
    }
}
