/*
 * Branches an NPC's event chain on a test: an item held, an ability available, a minimum level, a
 * student in the party, or a global variable equal to a value. Each constructor, or the XML
 * loader, fixes the condition kind, its required value and two target event IDs. Activate
 * evaluates the test and writes the matching target into NextEventID. The NPC reads that value
 * after activation to pick the next event.
 */
using System;
using UnityEngine;

public class Conditional : NPCEvent
{
    public Conditional(int in_id, int in_nextID)
        : base(in_id, in_nextID)
    {
        Initialize();
    }

    public Conditional(int in_id, int in_nextID, Item in_item, int in_true, int in_false)
        : base(in_id, in_nextID)
    {
        Initialize();

        ConditionType = ConditionalType.Item;
        RequiredItem = in_item;
        SetEventIDs(in_true, in_false);
    }

    public Conditional(int in_id, int in_nextID, Ability in_ability, int in_true, int in_false)
        : base(in_id, in_nextID)
    {
        Initialize();
        ConditionType = ConditionalType.Ability;
        RequiredAbility = in_ability;
        SetEventIDs(in_true, in_false);
    }

    public Conditional(int in_id, int in_nextID, Student in_student, int in_true, int in_false)
        : base(in_id, in_nextID)
    {
        Initialize();
        ConditionType = ConditionalType.Student;
        RequiredStudent = in_student;
        SetEventIDs(in_true, in_false);
    }

    public Conditional(int in_id, int in_nextID, int in_level, int in_true, int in_false)
        : base(in_id, in_nextID)
    {
        Initialize();
        ConditionType = ConditionalType.Level;
        RequiredLevel = in_level;
        SetEventIDs(in_true, in_false);
    }

    public Conditional(int in_id, int in_nextID, GlobalVariable in_variable, int in_variableValue, int in_true, int in_false)
        : base(in_id, in_nextID)
    {
        Initialize();
        ConditionType = ConditionalType.Variable;
        RequiredVariableID = in_variable.ID;
        RequiredVariableValue = in_variableValue;
        SetEventIDs(in_true, in_false);
    }

    /// <summary>
    /// Resolves in_value by condition kind: an ability, item or student ID is looked up through
    /// DAL, while a level is stored as given.
    /// </summary>
    public Conditional(int in_id, int in_nextID, ConditionalType in_type, int in_value, int in_true, int in_false)
        : base(in_id, in_nextID)
    {
        Initialize();

        ConditionType = in_type;

        switch (ConditionType)
        {
            case ConditionalType.Ability:
                RequiredAbility = DAL.GetAbilityByID(in_value);
                break;
            case ConditionalType.Item:
                RequiredItem = DAL.GetItemByID(in_value);
                break;
            case ConditionalType.Level:
                RequiredLevel = in_value;
                break;
            case ConditionalType.Student:
                RequiredStudent = DAL.GetStudentByID(in_value);
                break;
        }
        SetEventIDs(in_true, in_false);
    }

    /// <summary>
    /// Loads a conditional from XML.
    /// </summary>
    public Conditional(string in_xml)
    {
        Initialize();
        LoadFromXML(in_xml);
    }

    public int NextEventIDIfTrue { get; private set; }
    public int NextEventIDIfFalse { get; private set; }
    public Item RequiredItem { get; private set; }
    public Ability RequiredAbility { get; private set; }
    public Student RequiredStudent { get; private set; }
    public int RequiredLevel { get; private set; }
    public int RequiredVariableID { get; private set; }
    public int RequiredVariableValue { get; private set; }
    public ConditionalType ConditionType { get; private set; }

    /// <summary>
    /// Clears every requirement so that only the one matching ConditionType is filled by the
    /// constructor or loader that runs next.
    /// </summary>
    private void Initialize()
    {
        RequiredItem = null;
        RequiredAbility = null;
        RequiredStudent = null;
        RequiredLevel = 0;
        RequiredVariableID = 0;
        RequiredVariableValue = 0;
        Type = NPCEventType.Conditional;
    }

    public override void Activate()
    {
        // Stays false when ConditionType matches none of the cases, so the false target is taken.
        bool conditionalMet = false;

        switch (ConditionType)
        {
            case ConditionalType.Ability:
                conditionalMet = GameState.player.HasAbilityAvailable(RequiredAbility);
                break;
            case ConditionalType.Item:
                conditionalMet = GameState.player.HasItem(RequiredItem);
                break;
            case ConditionalType.Level:
                conditionalMet = GameState.player.IsAtLeastLevel(RequiredLevel);
                break;
            case ConditionalType.Student:
                conditionalMet = GameState.player.HasStudentInParty(RequiredStudent);
                break;
            case ConditionalType.Variable:
                // Indexes GlobalVariables directly, so RequiredVariableID must already be a key in
                // it for the lookup to succeed.
                conditionalMet = GameState.GlobalVariables[RequiredVariableID] == RequiredVariableValue;
                break;
        }
        if (conditionalMet)
        {
            // Overwrites the NextEventID set from next_id or the constructor, so after a
            // conditional runs the NPC follows one of the two targets instead.
            NextEventID = NextEventIDIfTrue;
        }
        else
        {
            NextEventID = NextEventIDIfFalse;
        }
    }

    private void SetEventIDs(int in_true, int in_false)
    {
        NextEventIDIfTrue = in_true;
        NextEventIDIfFalse = in_false;
    }

    public override void LoadFromXML(string in_xml)
    {
        base.LoadFromXML(in_xml);
        NextEventIDIfTrue = System.Int32.Parse(XMLNode["if_true_id"].InnerText);
        NextEventIDIfFalse = Int32.Parse(XMLNode["if_false_id"].InnerText);

        // Lowercasing makes the type text case-insensitive, so Item and ITEM both select the item
        // branch; unknown text leaves ConditionType at its default.
        string conditionalType = XMLNode["conditional_type"].InnerText.ToLower();

        // Parsed for every kind, so it must hold an integer even for a variable condition, where
        // it is the value to compare against.
        int conditionalValue = System.Int32.Parse(XMLNode["conditional_value"].InnerText);

        switch (conditionalType)
        {
            case "ability":
                ConditionType = ConditionalType.Ability;
                RequiredAbility = DAL.GetAbilityByID(conditionalValue);
                break;
            case "item":
                ConditionType = ConditionalType.Item;
                RequiredItem = DAL.GetItemByID(conditionalValue);
                break;
            case "level":
                ConditionType = ConditionalType.Level;
                RequiredLevel = conditionalValue;
                break;
            case "student":
                ConditionType = ConditionalType.Student;
                RequiredStudent = DAL.GetStudentByID(conditionalValue);
                break;
            case "variable":
                ConditionType = ConditionalType.Variable;
                // The variable ID is read from a variable_id attribute on the root element, while
                // the other settings are child elements.
                RequiredVariableID = Int32.Parse(XMLNode.Attributes["variable_id"].Value);
                RequiredVariableValue = conditionalValue;
                break;
        }
    }
}
