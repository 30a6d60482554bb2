/*
 * Abstract base for the inventory items: holds ID, name, use message, description and a price
 * fixed after construction, and leaves CanUse and Use, whose bool reports success, to subclasses.
 */
using UnityEngine;

public abstract class Item
{
	public int ID { get; set; }
	public string Name { get; set; }
	public string UseText { get; set; }
	public string Description { get; set; }
	public int Price { get; private set; }
	
	public abstract bool CanUse();
	public abstract bool Use(Student in_fighter);
	
	public Item(int in_id, string in_name, string in_useText, string in_description, int in_price)
	{
		ID = in_id;
		Name = in_name;
		UseText = in_useText;
		Description = in_description;
		Price = in_price;
	}
}
