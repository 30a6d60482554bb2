/*
 * Teleports to a position on a named tilemap through GameState.Teleport on activation. The loader
 * reads the tilemap name and then the x and y integer attributes of the location element.
 */
using UnityEngine;
public class Teleport : NPCEvent
{
    public Teleport(string in_xml)
    {
        Initialize();
        LoadFromXML(in_xml);
    }

    public string Tilemap { get; private set; }
    public Vector2 Location { get; private set; }

    private void Initialize()
    {
        Tilemap = string.Empty;
        Location = new Vector2();
        Type = NPCEventType.Teleport;
    }

    public override void LoadFromXML(string in_xml)
    {
        base.LoadFromXML(in_xml);
        Tilemap = XMLNode["tilemap_name"].InnerText;
        // Both coordinates must parse as integers; for example x="4" and y="7" give Vector2(4, 7).
        int x = System.Int32.Parse(XMLNode["location"].Attributes["x"].Value);
        int y = System.Int32.Parse(XMLNode["location"].Attributes["y"].Value);

        Location = new Vector2(x, y);
    }

    public override void Activate()
    {
        GameState.Teleport(Tilemap, Location, true);
    }
}
