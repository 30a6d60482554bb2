/*
 * Holds five combat stats, either parsed from a braced, comma-separated string or copied field by
 * field by Clone.
 */
using System;

public class Stats
{	
	public int Health;
	public int Attack;
	public int Defense;
	public int Special;
	public int Speed;
	
	public Stats() {}
	
	// This should be in the form "{0,0,0,0,0}" where the 0's are swapped with their respective stats.
	public Stats(string in_serializedStats)
	{
		// Drops the first and last characters, splits on commas and reads Attack, Defense, Health,
		// Special and Speed in that order: "{5,6,7,8,9}" gives Attack 5 and Health 7. Fewer than
		// five values or a non-number throws.
		string substring = in_serializedStats.Substring(1, in_serializedStats.Length - 2);
		
		string[] values = substring.Split(new char[] { ',' });
		
		Attack = Convert.ToInt32(values[0]);
		Defense = Convert.ToInt32(values[1]);
		Health = Convert.ToInt32(values[2]);
		Special = Convert.ToInt32(values[3]);
		Speed = Convert.ToInt32(values[4]);
	}
	
	public Stats Clone()
	{
		Stats newStats = new Stats();
		newStats.Health = Health;
		newStats.Attack = Attack;
		newStats.Defense = Defense;
		newStats.Special = Special;
		newStats.Speed = Speed;
		
		return newStats;
	}
}
