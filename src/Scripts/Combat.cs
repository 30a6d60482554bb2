/*
 * Runs a combat encounter against a roster of students. On activation it starts a song and hands
 * the roster, opening dialogue and losing dialogue to GameState to begin the fight. The loader
 * fills the roster from a comma-separated list of student IDs. It then applies a parallel list of
 * levels by position. The song comes from XML when present and is otherwise picked at random.
 */
using System.Collections.Generic;
using UnityEngine;
public class Combat : NPCEvent
{
    public Combat(int in_id, int in_nextID)
        : base(in_id, in_nextID)
    {
        Initialize();
    }

    public Combat(string in_xml)
    {
        Initialize();
        LoadFromXML(in_xml);
    }

    public List<Student> Roster { get; private set; }
    public string OpeningDialogue { get; private set; }
    public string LoseDialogue { get; private set; }
    public string SongName { get; private set; }

    private void Initialize()
    {
        Roster = new List<Student>();
        Type = NPCEventType.Combat;
    }

    public override void Activate()
    {
        GameState.PlayCombatSong(SongName, true);
        GameState.EnterCombat(Roster, OpeningDialogue, LoseDialogue, false);
    }

    public void SetStudents(List<Student> in_students)
    {
        Roster = in_students;
    }

    public void SetRoster(List<Student> in_roster)
    {
        SetStudents(in_roster);
    }

    public override void LoadFromXML(string in_xml)
    {
        base.LoadFromXML(in_xml);
        OpeningDialogue = XMLNode["opening_dialogue"].InnerText;
        LoseDialogue = XMLNode["lose_dialogue"].InnerText;

        string[] studentIDs = XMLNode["roster"].InnerText.Split(',');

        foreach (string studentID in studentIDs) //This _MUST_ load in the student before we set up levels.
        {
            Student student = DAL.GetStudentByID(System.Int32.Parse(studentID)).Clone(false);
            Roster.Add(student);
        }

        string[] studentLevels = XMLNode["levels"].InnerText.Split(',');

        // Levels are matched to students by index, so the i-th entry in levels sets the level of
        // the i-th roster student; levels must not outnumber roster entries.
        for (int i = 0; i < studentLevels.Length; i++)
        {
            int studentLevel = System.Convert.ToInt16(studentLevels[i]);
            Roster[i].SetLevel(studentLevel, true);
        }

        if (XMLNode["song"] != null)
        {
            SongName = XMLNode["song"].InnerText;
        }
        else
        {
            // Random.Range with int arguments excludes its upper bound, so it yields 0 or 1, and
            // the name becomes combat_1 or combat_2.
            int randomValue = Random.Range(0, 2) + 1; //We have two combat songs.

            SongName = "combat_" + randomValue;
        }
    }
}
