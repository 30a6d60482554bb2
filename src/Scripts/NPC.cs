/*
 * Represents a map character that runs a chain of NPCEvents linked by ID. CurrentEvent starts at
 * 1. Each call to Activate runs the event with that ID, then moves CurrentEvent to the event's
 * NextEventID when such an event exists. The NPC also tracks its tilemap, current and start
 * locations, facing, sprite, trigger flags and a destroyed flag.
 */
using System.Collections.Generic;
using UnityEngine;

public class NPC
{
    public NPC()
    {
        Events = new List<NPCEvent>();
        Initialize();
    }
    /// <summary>
    /// Constructor for an NPC.
    /// </summary>
    public NPC(int in_id, string in_name, List<NPCEvent> in_events, string in_tilemapName, Vector2 in_tilemapLocation,
        Direction in_facingDirection, Sprite in_sprite, bool in_isAnimated, bool in_isTouchTrigger,
        bool in_isTriggeredByLOS)
    {
        ID = in_id;
        Name = in_name;
        Events = in_events;
        // A null in_tilemapName throws NullReferenceException from ToLower.
        TilemapName = in_tilemapName.ToLower();
        LocationOnTilemap = in_tilemapLocation;
        // Both locations start equal; SetLocation later moves StartLocation only when the move is
        // permanent.
        StartLocation = in_tilemapLocation;
        FacingDirection = in_facingDirection;
        Sprite = in_sprite;
        IsAnimated = in_isAnimated;
        TriggeredByTouch = in_isTouchTrigger;
        TriggeredByLOS = in_isTriggeredByLOS;
        Initialize();
    }

    public int ID { get; private set; }
    public string Name { get; private set; }
    public int CurrentEvent { get; set; }
    public List<NPCEvent> Events { get; private set; }
    public bool HasEvents { get; private set; }
    public string TilemapName { get; protected set; }
    public Vector2 LocationOnTilemap { get; protected set; }
    public Vector2 StartLocation { get; protected set; }
    public Direction FacingDirection { get; set; }
    public Sprite Sprite { get; protected set; }
    public bool IsAnimated { get; protected set; }
    public bool TriggeredByTouch { get; protected set; }
    public bool TriggeredByLOS { get; protected set; }
    public bool IsDestroyed { get; protected set; }

    private void Initialize()
    {
        // Chains start at event ID 1, and HasEvents is computed once here, so events added to the
        // list later do not change it.
        CurrentEvent = 1;
        HasEvents = Events.Count > 0;
    }

    /// <summary>
    /// Activates the next event.
    /// </summary>
    public void Activate()
    {
        if (HasEvents)
        {
            // CurrentEvent must match an event in Events; otherwise GetEventByID returns null and
            // the next call throws.
            NPCEvent nextEvent = GetEventByID(CurrentEvent);

            nextEvent.Activate();

            if (nextEvent.Type == NPCEventType.Obtain && Sprite.name.Contains("bag")) //We're doing this here because we need to know which tilemap we're on.
            {
                AnalyticsManager.TrackTreasureObtain(TilemapName);
            }
            // NextEventID is read only after Activate, so a Conditional's choice is followed. When
            // the next ID matches no event, CurrentEvent stays put. For example, in a chain of IDs
            // 1 to 3 whose last next_id matches nothing, event 3 replays on every later
            // activation.
            if (GetEventByID(nextEvent.NextEventID) != null)
            {
                CurrentEvent = nextEvent.NextEventID;
            }
        }
    }

    public void SetCurrentEventID(int in_id)
    {
        CurrentEvent = in_id;
    }

    /// <summary>
    /// Locates an event by ID.
    /// </summary>
    public NPCEvent GetEventByID(int in_id)
    {
        // A linear search that returns the first event with the ID, so a duplicate ID hides later
        // events; it returns null when none matches.
        foreach (NPCEvent currEvent in Events)
        {
            if (currEvent.ID == in_id)
            {
                return currEvent;
            }
        }
        return null;
    }

    /// <summary>
    /// Sets a new location for the NPC.
    /// </summary>
    public void SetLocation(Vector2 in_location, bool in_isPermanent)
    {
        LocationOnTilemap = in_location;

        if (in_isPermanent) //This NPC should have its long-term location updated.
        {
            StartLocation = in_location;
        }
    }

    /// <summary>
    /// Only sets the flag; nothing else about the NPC is changed here.
    /// </summary>
    public void Destroy()
    {
        IsDestroyed = true;
    }
}
