using System.Xml;

/// <summary>
/// Abstract class for world-level events.
/// </summary>
public abstract class Event
{
    public Event()
    {
    }

    public Event(int in_id, int in_nextID)
    {
        ID = in_id;
        NextEventID = in_nextID;
    }

    /// <summary>
    /// Getter for the XML Node on this event.
    /// </summary>
    protected XmlNode XMLNode { get; set; }
    protected int ID { get; set; }
    /// <summary>
    /// Identifies the next event to occur - another event or a conditional.
    /// </summary>
    protected int NextEventID { get; set; }
    protected EventType Type { get; set; }

    /// <summary>
    /// Sets the event that follows this one.
    /// </summary>
    public void SetNextEvent(Event in_event)
    {
        // Copies the ID at call time; a later change to the other event's ID is not followed.
        NextEventID = in_event.ID;
    }

    /// <summary>
    /// Loads the event from XML.
    /// </summary>
    public virtual void LoadFromXML(string in_xml)
    {
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.LoadXml(in_xml);

        XMLNode = xmlDoc.DocumentElement;

        // The root element must carry numeric id and next_id attributes or Int32.Parse throws.
        ID = System.Int32.Parse(XMLNode.Attributes["id"].Value);
        NextEventID = System.Int32.Parse(XMLNode.Attributes["next_id"].Value);
    }
}
