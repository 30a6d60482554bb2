/// <summary>
/// Changes one global variable in GameState on activation by setting it, adding to it or
/// subtracting from it. Activate does nothing when VariableID is not a key of GlobalVariables.
/// Setting applies when IsSetVariable is true. Otherwise a positive IncrementValue is added, and in
/// any other case DecrementValue is subtracted. From XML, IsSetVariable is true whenever set_value
/// is nonzero, so increment 0, decrement 2 and set 0 turn 5 into 3. The constructor stores in_value
/// in just one field, chosen by the two flags.
/// </summary>
class Variable : NPCEvent
{
    public Variable(int in_id, int in_nextID, int in_variableId, int in_value,
        bool in_setVariable, bool in_incrementValue)
        : base(in_id, in_nextID)
    {
        Initialize();
        VariableID = in_variableId;
        IsSetVariable = in_setVariable;

        if (in_setVariable)
        {
            SetValue = in_value;
        }
        else if (in_incrementValue)
        {
            IncrementValue = in_value;
        }
        else
        {
            DecrementValue = in_value;
        }
    }

    public Variable(string in_xml)
    {
        Initialize();
        LoadFromXML(in_xml);
    }

    public int VariableID { get; private set; }
    public int IncrementValue { get; private set; }
    public int DecrementValue { get; private set; }
    public int SetValue { get; private set; }
    public bool IsSetVariable { get; private set; }

    private void Initialize()
    {
        Type = NPCEventType.Variable;
    }

    public override void Activate()
    {
        if (GameState.GlobalVariables.ContainsKey(VariableID))
        {
            if (IsSetVariable)
            {
                GameState.GlobalVariables[VariableID] = SetValue;
            }
            else if (IncrementValue > 0)
            {
                GameState.GlobalVariables[VariableID] += IncrementValue;
            }
            else
            {
                GameState.GlobalVariables[VariableID] -= DecrementValue;
            }
        }
    }

    public override void LoadFromXML(string in_xml)
    {
        base.LoadFromXML(in_xml);
        VariableID = System.Int32.Parse(XMLNode["variable_id"].InnerText);
        IncrementValue = System.Int32.Parse(XMLNode["increment_value"].InnerText);
        DecrementValue = System.Int32.Parse(XMLNode["decrement_value"].InnerText);
        SetValue = System.Int32.Parse(XMLNode["set_value"].InnerText);
        IsSetVariable = SetValue != 0;
    }
}
