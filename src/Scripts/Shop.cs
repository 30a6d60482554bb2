/*
 * Opens a shop through GameState.OpenShop with stock held in two parallel lists. Entry i of the
 * amounts belongs to entry i of the items. Each child element of the XML root adds one pair from
 * its id and amount attributes.
 */
using System.Collections.Generic;
using System.Xml;
public class Shop : NPCEvent
{
    private List<Item> _items;
    private List<int> _itemAmounts;

    public Shop(string in_xml)
    {
        Initialize();
        LoadFromXML(in_xml);
    }

    public List<Item> Items
    {
        get { return _items; }
    }

    public List<int> Amounts
    {
        get { return _itemAmounts; }
    }

    private void Initialize()
    {
        _items = new List<Item>();
        _itemAmounts = new List<int>();
        Type = NPCEventType.Shop;
    }

    public void AddItemToInventory(Item in_item, int in_amount)
    {
        _items.Add(in_item);
        _itemAmounts.Add(in_amount);
    }

    public override void LoadFromXML(string in_xml)
    {
        base.LoadFromXML(in_xml);

        // Every child node is read as an item, so the root must contain only elements that carry
        // both attributes.
        foreach (XmlNode itemNode in XMLNode.ChildNodes)
        {
            Item item = DAL.GetItemByID(System.Int32.Parse(itemNode.Attributes["id"].Value));
            int amount = System.Int32.Parse(itemNode.Attributes["amount"].Value);

            AddItemToInventory(item, amount);
        }
    }

    public override void Activate()
    {
        GameState.OpenShop(_items, _itemAmounts);
    }

    /// <summary>
    /// Replaces both lists rather than clearing them, so lists returned earlier by Items or Amounts
    /// keep the old stock.
    /// </summary>
    public void ResetInventory()
    {
        _items = new List<Item>();
        _itemAmounts = new List<int>();
    }
}
