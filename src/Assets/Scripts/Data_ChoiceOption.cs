using UnityEngine;


/// <summary>
/// Represents a choice to make for a Choice object.
/// </summary>
public class ChoiceOption
{
    public ChoiceOption(string in_text, int in_resultID)
    {
        Text = in_text;
        // ResultID is what Choice.GetEventIDByChoiceNum returns when this option is picked.
        ResultID = in_resultID;
    }

    public string Text { get; private set; }
    public int ResultID { get; private set; }
}
