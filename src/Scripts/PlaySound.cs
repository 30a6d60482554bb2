/// <summary>
/// Plays a named sound through GameState.PlaySound on activation. The name comes from the
/// constructor or the sound_name element in XML and stays empty until one of them sets it.
/// </summary>
class PlaySound : NPCEvent
{
    public PlaySound(int in_id, int in_nextID, string in_soundName)
        : base(in_id, in_nextID)
    {
        Initialize();
        SoundName = in_soundName;
    }

    public PlaySound(string in_xml)
    {
        Initialize();
        LoadFromXML(in_xml);
    }

    public string SoundName { get; private set; }

    private void Initialize()
    {
        SoundName = string.Empty;
        Type = NPCEventType.PlaySound;
    }

    public override void Activate()
    {
        GameState.PlaySound(SoundName);
    }

    public override void LoadFromXML(string in_xml)
    {
        base.LoadFromXML(in_xml);
        SoundName = XMLNode["sound_name"].InnerText;
    }
}
