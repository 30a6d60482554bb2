/// <summary>
/// Conditional and Variable refer to a global variable only by its ID.
/// </summary>
public class GlobalVariable
{
    public GlobalVariable()
    {
    }

    public int ID { get; private set; } //The unique ID of the variable
    public string Name { get; private set; } //The string name of the variable
    public int InitialValue { get; private set; } //The value to which this variable is initialized
    public string Comment { get; private set; } //A comment field for displaying debug messages in the XML
}
