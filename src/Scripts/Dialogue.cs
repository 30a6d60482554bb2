/// <summary>
/// Shows a line of text through GUIState.AddMessage on activation. The text comes from the
/// constructor or the text element in XML and starts as an empty string.
/// </summary>
class Dialogue : NPCEvent
{
    public Dialogue(int in_id, int in_nextID, string in_text)
        : base(in_id, in_nextID)
    {
        Initialize();
        Text = in_text;
    }

    public Dialogue(string in_xml)
    {
        Initialize();
        LoadFromXML(in_xml);
    }

    public string Text { get; protected set; }

    private void Initialize()
    {
        Text = string.Empty;
        Type = NPCEventType.Dialogue;
    }

    public override void Activate()
    {
        GUIState.AddMessage(Text);
    }

    public override void LoadFromXML(string in_xml)
    {
        base.LoadFromXML(in_xml);
        Text = XMLNode["text"].InnerText;
    }
}
