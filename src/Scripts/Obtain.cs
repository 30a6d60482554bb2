/// <summary>
/// Gives the player one reward on activation: an ability, an item, a student, money or experience.
/// LoadFromXML reads the lowercased kind from obtained_type and an integer from obtained_value.
/// That integer is either an ID looked up through DAL or an amount. A student is taken through
/// Clone(false) and set to the level in obtained_value's level attribute. Activate switches on the
/// stored kind and passes the matching reward to GameState or the player. Unrecognised type text
/// sets no reward. NPC.Activate reports an Obtain event to analytics when the NPC's sprite name
/// contains bag.
/// </summary>
public class Obtain : NPCEvent
{
    public Obtain(string in_xml)
    {
        Initialize();
        LoadFromXML(in_xml);
    }

    public Item ObtainedItem { get; private set; }
    public Ability ObtainedAbility { get; private set; }
    public Student ObtainedStudent { get; private set; }
    public int ObtainedMoney { get; private set; }
    public int ObtainedExperience { get; private set; }
    public ObtainedType ObtainedType { get; private set; }

    private void Initialize()
    {
        Type = NPCEventType.Obtain;
    }

    public override void LoadFromXML(string in_xml)
    {
        base.LoadFromXML(in_xml);
        int value = System.Int32.Parse(XMLNode["obtained_value"].InnerText);
        string obtainType = XMLNode["obtained_type"].InnerText.ToLower();

        switch (obtainType)
        {
            case "ability":
                ObtainedType = ObtainedType.Ability;
                ObtainedAbility = DAL.GetAbilityByID(value);
                break;
            case "item":
                ObtainedType = ObtainedType.Item;
                ObtainedItem = DAL.GetItemByID(value);
                break;
            case "student":
                ObtainedType = ObtainedType.Student;
                ObtainedStudent = DAL.GetStudentByID(value).Clone(false);

                int level = System.Int32.Parse(XMLNode["obtained_value"].Attributes["level"].Value);

                ObtainedStudent.SetLevel(level, true);
                break;
            case "money":
                ObtainedType = ObtainedType.Money;
                ObtainedMoney = value;
                break;
            case "experience":
                ObtainedType = ObtainedType.Experience;
                ObtainedExperience = value;
                break;
        }
    }

    public override void Activate()
    {
        switch (ObtainedType)
        {
            case ObtainedType.Ability:
                GameState.ObtainAbility(ObtainedAbility);
                break;
            case ObtainedType.Experience:
                GameState.player.GainExperience(ObtainedExperience);
                break;
            case ObtainedType.Item:
                GameState.player.AddItem(ObtainedItem);
                break;
            case ObtainedType.Money:
                GameState.player.AddMoney(ObtainedMoney);
                break;
            case ObtainedType.Student:
                GameState.player.AddStudent(ObtainedStudent, true);
                break;
        }
    }
}
