/*
 * Keeps item counts in a dictionary keyed by Item instance, plus a list that holds each distinct
 * item once, in the order it was first added, so screens can address items by index. Adding an
 * item that is already held only raises its count. Removing down to zero or below drops the item
 * from both collections. UseItemAtIndex sends Flyers to the current enemy and every other item to
 * the fighter, and consumes one only when Use succeeds.
 */
using System.Collections.Generic;

public class Inventory
{
	public Inventory()
	{
		Reset();
	}
	
	private Dictionary<Item, int> _items;
	
	public Dictionary<Item, int> Items
	{
		get {
			return _items;
		}
	}
	
	/// <summary>
	/// Holds the same items as the keys of _items; an item is appended only when it is first added.
	/// </summary>
	private List<Item> _itemIndexes;
	
	public void Add(Item in_item)
	{
		Add(in_item, 1);
	}
	
	// Adds an item (or adds to the number of an existing item)
	public void Add(Item in_item, int in_amount)
	{
		if (_items.ContainsKey(in_item))
		{
			_items[in_item] = _items[in_item] + in_amount;
		}
		else
		{
			_items.Add(in_item, in_amount);
				
			_itemIndexes.Add(in_item);
		}
	}
	
	// Removes an item from the inventory
	public void UseItem(Item in_item)
	{
		Remove(in_item, 1);
	}
	
	public bool UseItemAtIndex(int in_index, Student in_fighter, Student in_currentEnemy = null)
	{
		Item item = _itemIndexes[in_index];
		bool used = false;
		// This is an exact type match; when no enemy is given, a Flyer stays unused.
		if (item.GetType().Equals(typeof(Flyer)))
		{
			if (in_currentEnemy != null)
			{
				used = item.Use(in_currentEnemy);
			}
		}
		else
		{
			used = item.Use(in_fighter);
		}
		
		if (used)
		{
			UseItem(item);
		}
		
		return used;
	}
	
	public void Remove(Item in_item, int in_amount = 1)
	{
		if (_items.ContainsKey(in_item))
		{
			if (_items[in_item] - in_amount <= 0)
			{
				_items.Remove(in_item);
				_itemIndexes.Remove(in_item);
			}
			else
			{
				_items[in_item] = _items[in_item] - in_amount;
			}
		}
	}
	
	public int GetNumberOfItems()
	{
		return _itemIndexes.Count;
	}
	
	public Item GetItemAtIndex(int in_index)
	{
		if (in_index >= _itemIndexes.Count)
		{
			return null;
		}
		return _itemIndexes[in_index];
	}
	
	public void GetItemAndAmountAtIndex(int in_index, out Item out_item, out int out_amount)
	{
		if (in_index >= _itemIndexes.Count)
		{
			out_item = null;
			out_amount = 0;
		}
		else
		{
			out_item = _itemIndexes[in_index];
			out_amount = _items[out_item];
		}
	}
	
	public int GetItemIndex(Item in_item)
	{
		// Returns 0 when no name matches, the same as for the first slot.
		int result = 0;
		for (int i = 0; i < _itemIndexes.Count; ++i)
		{
			if (_itemIndexes[i].Name.Equals(in_item.Name))
			{
				result = i;
				break;
			}
		}
		return result;
	}
	
	public void Reset()
	{
		_itemIndexes = new List<Item>();
		_items = new Dictionary<Item, int>();
	}
}
