/*
 * A healing and/or status-curing item whose constructors all funnel into Init with a heal amount
 * and a list of statuses. Use picks one of three paths from the two resulting flags: heal only,
 * heal plus cure, or cure only. It refuses with a message and returns false when the target is
 * dead or the potion would have no effect.
 */
using UnityEngine;
using System.Collections.Generic;

public class Potion : Item
{
	public Potion(int in_id, string in_name, string in_useText, string in_description, int in_price, int in_healAmount) : base(in_id, in_name, in_useText, in_description, in_price)
	{
		Init(in_healAmount, null);
	}
	
	public Potion(int in_id, string in_name, string in_useText, string in_description, int in_price, List<StatusTypes> in_statusesToCure) : base(in_id, in_name, in_useText, in_description, in_price)
	{
		Init(0, in_statusesToCure);
	}
	
	public Potion(int in_id, string in_name, string in_useText, string in_description, int in_price, StatusTypes in_statusToCure) : base(in_id, in_name, in_useText, in_description, in_price)
	{
		// A single status is wrapped in a one-element list so Init only ever receives a list.
		List<StatusTypes> list = new List<StatusTypes>();
		list.Add(in_statusToCure);
		Init(0, list);
	}

	public Potion(int in_id, string in_name, string in_useText, string in_description, int in_price, int in_healAmount, List<StatusTypes> in_statusesToCure) : base(in_id, in_name, in_useText, in_description, in_price)
	{
		Init(in_healAmount, in_statusesToCure);
	}
	
	public Potion(int in_id, string in_name, string in_useText, string in_description, int in_price, int in_healAmount, StatusTypes in_statusToCure) : base(in_id, in_name, in_useText, in_description, in_price)
	{
		List<StatusTypes> list = new List<StatusTypes>();
		list.Add(in_statusToCure);
		Init(in_healAmount, list);
	}
	
	private void Init(int in_healAmount, List<StatusTypes> in_statusesToCure)
	{
		_healAmount = in_healAmount;
		// A heal of 0 or less leaves this flag false, so such a potion takes the cure-only path in
		// Use.
		if (_healAmount > 0)
		{
			_healsHP = true;
		}
		
		if (in_statusesToCure != null)
		{
			_statusesToCure = in_statusesToCure;
			// Any non-null list turns curing on, even an empty one.
			_doesCure = true;
		}
		else
		{
			_statusesToCure = new List<StatusTypes>();
			_doesCure = false;
		}
	}
	
	private int _healAmount;
	private bool _healsHP;
	
	private bool _doesCure;
	private List<StatusTypes> _statusesToCure;
	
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
		
		if (in_fighter.IsDead)
		{
			GUIState.AddMessage(in_fighter.Name + " is tapped out!");
			return false;
		}
		
		if (_healsHP && !_doesCure)
		{
			if (in_fighter.CurrentHealth >= in_fighter.MaxHealth)
			{
				GUIState.AddMessage(in_fighter.Name + " is already at full health!");
				return false;
			}
			
			in_fighter.Heal(_healAmount);
			GUIState.AddMessage(in_fighter.Name + " has been healed!");
		}
		else if (_healsHP && _doesCure)
		{
			// Refused only when both effects would be wasted: the fighter is at full health and
			// carries none of the listed statuses. A damaged fighter with no status is still
			// healed.
			if (in_fighter.CurrentHealth >= in_fighter.MaxHealth && !HasAnEffect(in_fighter))
			{
				GUIState.AddMessage(in_fighter.Name + " cannot currently be affected by " + this.Name + "!");
				return false;
			}
				
			in_fighter.Heal(_healAmount);
			foreach (StatusTypes type in _statusesToCure)
			{
				in_fighter.RemoveEffect(type);
			}
			GUIState.AddMessage(in_fighter.Name + " has been healed and cured!");
		}
		else
		{
			// A potion with no heal and no statuses also lands here; its empty list makes
			// HasAnEffect false, so it always refuses.
			if (!HasAnEffect(in_fighter))
			{
				GUIState.AddMessage(in_fighter.Name + " cannot currently be affected by " + this.Name + "!");
				return false;
			}
			
			foreach (StatusTypes type in _statusesToCure)
			{
				in_fighter.RemoveEffect(type);
			}
			GUIState.AddMessage(in_fighter.Name + " has been cured!");
		}
		
		return true;
	}
	
	private bool HasAnEffect(Student in_fighter)
	{
		// Returns true as soon as the fighter has any one of the listed statuses.
		foreach(StatusTypes status in _statusesToCure)
		{
			if (in_fighter.HasEffect(status))
			{
				return true;
			}
		}
		
		return false;
	}
}
