using UnityEngine;


/// <summary>
/// Represents a music change event.
/// This does not perform the operation, only holds date on it.
/// The EventManager performs the actual change.
/// </summary>
class ChangeMusic : NPCEvent
{
    public ChangeMusic(int in_id, int in_nextID, string in_songName) : base(in_id, in_nextID)
    {
        // Initialize also sets Type, so it runs before the specific fields are assigned.
        Initialize();
        SongName = in_songName;
        Loop = true;
    }

    public ChangeMusic(int in_id, int in_nextID, string in_songName, bool in_loop) : base(in_id, in_nextID)
    {
        Initialize();
        SongName = in_songName;
        Loop = in_loop;
    }

    public ChangeMusic(string in_xml)
    {
        // Initialize must run first; otherwise its defaults would overwrite the loaded values.
        Initialize();
        LoadFromXML(in_xml);
    }

    /// <summary>
    /// Song name to change to.
    /// </summary>
    public string SongName { get; private set; }

    /// <summary>
    /// Whether or not to loop the song.
    /// </summary>
    public bool Loop { get; private set; }

    /// <summary>
    /// Initializes all member variables.
    /// </summary>
    private void Initialize()
    {
        SongName = string.Empty;
        Loop = true;
        Type = NPCEventType.ChangeMusic;
    }

    /// <summary>
    /// Performs the music change.
    /// </summary>
    public override void Activate()
    {
        GameState.PlaySong(SongName, Loop);
    }

    /// <summary>
    /// Loads the event from XML.
    /// </summary>
    /// <param name="in_xml">XML to load from.</param>
    public override void LoadFromXML(string in_xml)
    {
        base.LoadFromXML(in_xml);

        SongName = XMLNode["song_name"].InnerText;
        // The comparison ignores case, but only the text "true" enables looping. Any other value,
        // such as "1", disables it, and a missing loop element throws.
        Loop = XMLNode["loop"].InnerText.ToLower().Equals("true");
    }
}
