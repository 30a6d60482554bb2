using UnityEngine;

using System.Collections.Generic;

/// <summary>
/// Represents a choice to make.
/// </summary>
public class Choice : NPCEvent
{
    public Choice(int in_id, int in_nextID) : base(in_id, in_nextID)
    {
        Initialize();
    }

    public Choice(int in_id, int in_nextID, string in_displayText,
          ChoiceOption in_option1) : base(in_id, in_nextID)
    {
        Initialize();
        DisplayText = in_displayText;
        SetOptions(in_option1);
    }

    public Choice(int in_id, int in_nextID, string in_displayText, 
                  List<ChoiceOption> in_options) : base(in_id, in_nextID)
    {
        Initialize();
        DisplayText = in_displayText;
        // The caller's list is stored without a copy, so later AddOption calls also change that
        // list.
        Options = in_options;
    }

    public Choice(string in_xml)
    {
        // Initialize creates the empty Options list that LoadFromXML appends to, so it must run
        // first.
        Initialize();
        LoadFromXML(in_xml);
    }

    public string DisplayText { get; private set; }
    public List<ChoiceOption> Options { get; private set; }

    /// <summary>
    /// Initializes the member variables.
    /// </summary>
    private void Initialize()
    {
        DisplayText = string.Empty;
        Options = new List<ChoiceOption>();
        Type = NPCEventType.Choice;
    }

    /// <summary>
    /// Queues up a choice to be selected.
    /// </summary>
    public override void Activate()
    {
        List<string> options = new List<string>();

        foreach (ChoiceOption option in Options)
        {
            options.Add(option.Text);
        }

        // Texts are passed in Options order, so the index the player picks matches the index used
        // by GetEventIDByChoiceNum.
        GameState.DisplayChoice(DisplayText, options);
    }

    /// <summary>
    /// Sets a single choice for the user.
    /// </summary>
    /// <param name="in_option1">Choice to use.</param>
    public void SetOptions(ChoiceOption in_option1)
    {
        // Each SetOptions overload replaces the list rather than appending to it.
        Options = new List<ChoiceOption>();
        Options.Add(in_option1);
    }

    /// <summary>
    /// Sets two choices for the user.
    /// </summary>
    /// <param name="in_option1">First choice to use.</param>
    /// <param name="in_option2">Second choice to use.</param>
    public void SetOptions(ChoiceOption in_option1, ChoiceOption in_option2)
    {
        Options = new List<ChoiceOption>();
        Options.Add(in_option1);
        Options.Add(in_option2);
    }

    /// <summary>
    /// Sets three choices for the user.
    /// </summary>
    /// <param name="in_option1">First choice to use.</param>
    /// <param name="in_option2">Second choice to use.</param>
    /// <param name="in_option3">Third choice to use.</param>
    public void SetOptions(ChoiceOption in_option1, ChoiceOption in_option2, ChoiceOption in_option3)
    {
        Options = new List<ChoiceOption>();
        Options.Add(in_option1);
        Options.Add(in_option2);
        Options.Add(in_option3);
    }

    /// <summary>
    /// Adds the options from a list.
    /// </summary>
    /// <param name="in_options">Options to set.</param>
    public void SetOptions(List<ChoiceOption> in_options)
    {
        // The caller's list is stored by reference. A null list makes AddOption and Activate
        // throw.
        Options = in_options;
    }

    /// <summary>
    /// Adds a choice options.
    /// </summary>
    /// <param name="in_text">Text to display for the choice.</param>
    /// <param name="in_resultID">Result if the player chooses this option.</param>
    public void AddOption(string in_text, int in_resultID)
    {
        Options.Add(new ChoiceOption(in_text, in_resultID));
    }

    /// <summary>
    /// Loads the event from an XML node.
    /// </summary>
    /// <param name="in_xml">XML to load from.</param>
    public override void LoadFromXML(string in_xml)
    {
        base.LoadFromXML(in_xml);
        DisplayText = XMLNode["display_text"].InnerText;
        foreach(System.Xml.XmlNode option in XMLNode["options"])
        {
            // Each child of options must carry an integer result_id attribute. Options are
            // appended, so loading into a Choice that already has options produces duplicates.
            AddOption(option.InnerText, int.Parse(option.Attributes["result_id"].Value));
        }
    }

    /// <summary>
    /// Handles the player's choice.
    /// </summary>
    /// <param name="in_choiceNum">Index of the choice made.</param>
    public int GetEventIDByChoiceNum(int in_choiceNum)
    {
         // The index is zero-based. A value outside Options throws ArgumentOutOfRangeException.
         return Options[in_choiceNum].ResultID;
    }
}
