/*
 * Pairs a named group ID with a list of student entries, each carrying a level range and a
 * Frequency.
 */
using System.Collections.Generic;

public class EncounterGroup
{
	public int ID { get; private set; }
	public string Name { get; private set; }
	public List<EncounterGroupStudent> Students { get; private set; }
	
	public EncounterGroup(int in_id, string in_name, List<EncounterGroupStudent> in_students)
	{
		ID = in_id;
		Name = in_name;
		// The list passed in is kept as is rather than copied, so later changes to it show through
		// Students.
		Students = in_students;
	}
}

public class EncounterGroupStudent
{
	public Student Student { get; private set; }
	public int MinLevel { get; private set; }
	public int MaxLevel { get; private set; }
	
	public int Frequency { get; private set; }
	
	public EncounterGroupStudent(Student in_student, int in_levelMin, int in_levelMax, int in_frequency)
	{
		Student = in_student;
		MinLevel = in_levelMin;
		MaxLevel = in_levelMax;
		Frequency = in_frequency;
	}
}
