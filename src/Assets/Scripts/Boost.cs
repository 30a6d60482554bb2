/*
 * A combat-only item that carries stat names, matching increase amounts and a duration. Using it
 * hands the item itself to the fighter's BoostStat and posts the fighter's name followed by
 * UseText.
 */
using UnityEngine;

public class Boost : Item 
{
	public Boost(int in_id, string in_name, string in_useText, string in_description, int in_price, string[] in_stats, int[] in_values, int in_duration) : base(in_id, in_name, in_useText, in_description, in_price)
	{
		Init(in_stats, in_values, in_duration);
	}
	public string[] StatsToIncrease { get; protected set; }
	public int[] IncreaseAmounts { get; protected set; }
	public int Duration { get; protected set; }
	/// <summary>
	/// Unlike the other values this can be set from outside; construction starts it at 0.
	/// </summary>
	public int CurrentRound { get; set; }
	
	private void Init(string[] in_statsToIncrease, int[] in_amounts, int in_duration)
	{
		StatsToIncrease = in_statsToIncrease;
		IncreaseAmounts = in_amounts;
		Duration = in_duration;
		CurrentRound = 0;
	}
	
	public override bool CanUse()
	{
		return GameState.IsInCombat;
	}
	
	public override bool Use(Student in_fighter)
	{			
		in_fighter.BoostStat(this);
		string message = in_fighter.Name + " " + UseText;			
		GUIState.AddMessage(message);
		return true;
	}
}
