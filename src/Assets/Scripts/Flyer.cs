/*
 * A recruitment item usable only during a random combat encounter. A target above MaxLevel resists
 * and the use fails; otherwise a capture is attempted with MaxLevel as the limit.
 */
using UnityEngine;

public class Flyer : Item
{
	public Flyer(int in_id, string in_name, string in_useText, string in_description, int in_price, int in_maxLevel) : base(in_id, in_name, in_useText, in_description, in_price)
	{
		Init(in_maxLevel);
	}
	public int MaxLevel { get; protected set; }
	
	private void Init(int in_maxLevel)
	{
		MaxLevel = in_maxLevel;
	}
	
	public override bool CanUse()
	{
		return GameState.IsInCombat && GameState.IsRandomEncounter;
	}
	
	public override bool Use(Student in_fighter)
	{
		bool result = true;
		if (in_fighter.Level > MaxLevel)
		{
			GUIState.AddMessage(in_fighter.Name + " resists your recruitment pitch!");
			// False here keeps Inventory from consuming the item.
			result = false;
		}
		else
		{
			GUIState.CombatScreen.TryCaptureStudent(MaxLevel);
		}
		return result;
	}
}
