/*
 * Records, for each student ID, whether that student was fought or captured and how many times it
 * was fought, and converts this to and from a save string. The arrays are sized to
 * DAL.students.Count and indexed by ID minus one, so valid IDs run from 1 to that count.
 */
using System;

public class StudentHistory
{
	private bool[] hasFought;
	private bool[] hasCaptured;
	private int[] numTimesFought;

	public StudentHistory()
	{
		hasFought = new bool[DAL.students.Count];
		hasCaptured = new bool[DAL.students.Count];
		numTimesFought = new int[DAL.students.Count];
		for ( int i = 0; i < DAL.students.Count; i++ )
		{
			numTimesFought[i] = 0;
		}
	}


	public void AddStudentFought( int in_id )
	{
		hasFought[in_id - 1] = true;
		numTimesFought[in_id - 1]++;
	}


	/// <summary>
	/// Capturing also marks the student as fought but does not add to the fight count.
	/// </summary>
	public void AddStudentCaptured( int in_id )
	{
		hasFought[in_id - 1] = true;
		hasCaptured[in_id - 1] = true;
	}


	public bool HasFought( int in_id )
	{
		return hasFought[in_id - 1];
	}


	public bool HasCaptured( int in_id )
	{
		return hasCaptured[in_id - 1];
	}


	public int GetNumberOfTimesFought ( int in_id )
	{
		return numTimesFought[in_id - 1];
	}


	/// <summary>
	/// Each student becomes fought_captured_count with 1 or 0 flags, joined by ';'; two students
	/// give for example "1_0_3;0_0_0".
	/// </summary>
	public string GetSerializedHistory()
	{
		string result = string.Empty;
		for ( int i = 0; i < hasFought.Length; i++ )
		{
			if ( hasFought[i] )
			{
				result += "1";
			}
			else
			{
				result += "0";
			}
			result += "_";
			if ( hasCaptured[i] )
			{
				result += "1";
			}
			else
			{
				result += "0";
			}
			result += "_" + numTimesFought[i] + ";";
		}
		result = result.Substring( 0, result.Length - 1 ); // Remove trailing ;
		return result;
	}


	/// <summary>
	/// Entries are read back by position, so the string must list students in the same ID order
	/// used when it was written.
	/// </summary>
	public void DeserializeHistory( string in_serial )
	{
		string[] serials = in_serial.Split( ';' );
		for ( int i = 0; i < serials.Length; i++ )
		{
			string[] a = serials[i].Split( '_' );
			hasFought[i] = a[0].Equals( "1" );
			hasCaptured[i] = a[1].Equals( "1" );
			numTimesFought[i] = Convert.ToInt32( a[2] );
		}
	}
}
