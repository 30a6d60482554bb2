using UnityEngine;


/// <summary>
/// Represents an animated screen break.
/// </summary>
public class Break : NPCEvent
{
    public Break(int in_id, int in_nextID, int in_postBreakID) : base(in_id, in_nextID)
    {
        PostBreakID = in_postBreakID;
    }

    /// <summary>
    /// All fields come from the XML; the base parameterless constructor leaves the IDs to
    /// base.LoadFromXML.
    /// </summary>
    public Break(string in_xml)
    {
        LoadFromXML(in_xml);
    }

    /// <summary>
    /// Event ID to go to after the break.
    /// </summary>
    public int PostBreakID { get; private set; }

    /// <summary>
    /// Dummy implmentation because child classes need to implement this.
    /// Not used in this class.
    /// </summary>
    public override void Activate()
    {
    }

    /// <summary>
    /// Loads a break from XML.
    /// </summary>
    /// <param name="in_xml">XML to load from.</param>
    public override void LoadFromXML(string in_xml)
    {
        base.LoadFromXML(in_xml);
        // A missing post_break_id element or a value that is not an integer throws here.
        PostBreakID = int.Parse(XMLNode["post_break_id"].InnerText);
    }
}
