/*
 * A key item that can never be used from the menu; Use reports success without changing the
 * fighter.
 */
using UnityEngine;

public class Quest : Item
{
	public Quest(int in_id, string in_name, string in_useText, string in_description, int in_price) : 
	     base(in_id, in_name, in_useText, in_description, in_price)
	{
	}
	
	public override bool CanUse()
	{
		return false;
	}
	
	public override bool Use (Student in_fighter)
	{
		return true;
	}
}
