/*
 * An out-of-combat item that grants exactly the experience still missing for the next level; with
 * 300 needed and 220 held, it grants 80.
 */
using UnityEngine;

public class Stripe : Item
{
	public Stripe(int in_id, string in_name, string in_useText, string in_description, int in_price) :		
	     base(in_id, in_name, in_useText, in_description, in_price)
	{
	}
	
	public override bool CanUse()
	{
		return !GameState.IsInCombat;
	}
	
	public override bool Use(Student in_fighter)
	{
		in_fighter.GainExperience(in_fighter.NextLevelExperience - in_fighter.Experience);
		return true;
	}
}
