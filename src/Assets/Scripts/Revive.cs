/*
 * Brings a dead fighter back with a fraction of max health, and refuses a fighter who is still
 * alive.
 */
using UnityEngine;

public class Revive : Item
{
	public Revive(int in_id, string in_name, string in_useText, string in_description, int in_price, int in_healPercentage) :		
	     base(in_id, in_name, in_useText, in_description, in_price)
	{
		// Stored as a fraction: 50 becomes 0.5, so a fighter with MaxHealth 80 is healed by 40,
		// truncated to an int.
		_healPercentage = in_healPercentage / 100f;
	}
	
	private float _healPercentage;
	
	public override bool CanUse()
	{
		return true;
	}
	
	public override bool Use(Student in_fighter)
	{
		if (in_fighter == null)
		{
            return false;
		}
		
		if (!in_fighter.IsDead)
		{
			GUIState.AddMessage(in_fighter.Name + " cannot currently be affected by " + this.Name + "!");
			return false;
		}
		
		in_fighter.Heal((int)(in_fighter.MaxHealth * _healPercentage));
		GUIState.AddMessage(in_fighter.Name + " is ready to get back to the fight!");
		return true;
	}
}
