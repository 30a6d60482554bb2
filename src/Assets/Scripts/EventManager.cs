/*
 * Runs an NPC's chain of scripted events one step at a time. ActivateNPC starts from the NPC's
 * stored current event, and Update moves on only while no combat, dialogue, NPC movement, student
 * selection, shop or transition is in progress. Choice events branch on the index last given to
 * SelectChoice. A chain ends at a missing or non-positive next ID or at a Break, and the NPC's
 * current event is saved so the next activation resumes from it.
 */
using UnityEngine;

public class EventManager : MonoBehaviour {

    NPC _currentNPC;
    NPCEvent _currentEvent;
    bool _active = false;
    int _selectedChoice = 0;

    void Awake()
    {
        GameState.eventManager = this;
    }

    void Update()
    {
        if(_active && CanProceedToNextEvent())
        {
            ActivateNextEvent();
        }
    }

    bool CanProceedToNextEvent()
    {
        return (!GameState.IsInCombat && !GameState.IsShowingDialogue
            && !GameState.IsNPCMoving && !GameState.IsSelectingStudent
            && !GameState.IsShopOpen && !GameState.IsTransitioning);
    }
    public void ActivateNPC(int in_npcID)
    {
        ActivateNPC(DAL.GetNPCByID(in_npcID));
    }

    public void ActivateNPC(NPC in_npc)
    {
        _currentNPC = in_npc;

        // Only an NPC with events starts a chain.
        if (_currentNPC.HasEvents)
        {
            _currentEvent = _currentNPC.GetEventByID(_currentNPC.CurrentEvent);
            _currentEvent.Activate();

            _active = true;
        }
    }

    void ActivateNextEvent()
    {
        int nextEventID;
        if(_currentEvent.Type == NPCEventType.Choice)
        {
            nextEventID = (_currentEvent as Choice).GetEventIDByChoiceNum(_selectedChoice);
        }
        else
        {
            nextEventID = _currentEvent.NextEventID;
        }
        
        NPCEvent nextEvent = _currentNPC.GetEventByID(nextEventID);
        
        if (nextEventID <= 0 || nextEvent == null)
        {
            // Stores the last event that ran, so the next ActivateNPC on this NPC runs that event
            // again.
            _currentNPC.CurrentEvent = _currentEvent.ID;
            _active = false;
        }
        else if (nextEvent.Type == NPCEventType.Break)
        {
            // A Break stores its PostBreakID, so the next activation starts after the break and
            // not at it.
            _currentNPC.CurrentEvent = (nextEvent as Break).PostBreakID;
            _active = false;
        }
        else
        {
            _currentEvent = _currentNPC.GetEventByID(nextEventID);
            _currentEvent.Activate();
        }
    }

    public void SelectChoice(int in_choiceNum)
    {
        // Only stored here, and read when the current Choice event finishes. It is never reset, so
        // a later Choice with no new selection reuses this index.
        _selectedChoice = in_choiceNum;
    }

    public void PlayerLostBattle()
    {
        // Stops the chain without updating the NPC's current event.
        _active = false;
    }
}
