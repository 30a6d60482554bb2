/*
 * Toggles the SpriteRenderer on the object tagged Player, so each activation flips its visibility
 * and two activations restore it; XML supplies only id and next_id.
 */
using UnityEngine;

public class TogglePlayerVisible : NPCEvent
{
    public TogglePlayerVisible(string in_xml)
    {
        Initialize();
        LoadFromXML(in_xml);
    }

    private void Initialize()
    {
        Type = NPCEventType.HidePlayer;
    }

    public override void Activate()
    {
        GameObject player = GameObject.FindGameObjectWithTag("Player");

        SpriteRenderer renderer = player.GetComponent<SpriteRenderer>();

        renderer.enabled = !renderer.enabled;
    }

    public override void LoadFromXML(string in_xml)
    {
        base.LoadFromXML(in_xml);
    }
}
