/*
 * Base type for the steps an NPC runs. Each step has an ID, the ID of the step that follows and a
 * type tag, and subclasses implement Activate. LoadFromXML parses the root element and reads its
 * id and next_id attributes. Subclass loaders call it first and then read their own child elements
 * from XMLNode.
 */
using System.Xml;

/// <summary>
/// An abstract class that defines the behavior of events that may occur when the NPC is activated.
/// </summary>
public abstract class NPCEvent
{
    public abstract void Activate();
    public NPCEvent()
    {
    }

    public NPCEvent(int in_id, int in_nextID)
    {
        ID = in_id;
        NextEventID = in_nextID;
    }

    public int ID { get; protected set; }
    public int NextEventID { get; protected set; }
    public NPCEventType Type { get; protected set; }
    protected int NPCID { get; set; }
    protected XmlNode XMLNode { get; set; }

    public void SetNextEvent(NPCEvent in_event)
    {
        NextEventID = in_event.ID;
    }

    /// <summary>
    /// Move and Destroy pass NPCID to GameState to act on the owning NPC.
    /// </summary>
    public void SetNPCID(int in_id)
    {
        NPCID = in_id;
    }

    public virtual void LoadFromXML(string in_xml)
    {
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.LoadXml(in_xml);

        XMLNode = xmlDoc.DocumentElement;
        ID = System.Int32.Parse(XMLNode.Attributes["id"].Value);
        NextEventID = System.Int32.Parse(XMLNode.Attributes["next_id"].Value);
    }
}
