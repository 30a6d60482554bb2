/*
 * Runs a shop with a BUY/SELL/QUIT menu on the left, an item list on the right showing up to six
 * rows, a money box and a message box along the bottom. SetUpShop supplies parallel lists of stock
 * items and their amounts, which Buy decrements and Sell increments, so the two must keep the same
 * length and matching indexes. The flags _isSelectingMenu, _isBuying and _isSelling choose the
 * mode: buying lists the shop's stock at full price, selling lists the player's inventory at half
 * price. _currentItem indexes the whole list while _startIndex is the first visible entry, so the
 * highlighted row is their difference. A message set by DisplayMessage replaces the item
 * description for two seconds.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopScreen : GameScreen
{
	
	const int MAX_ITEMS_SHOWN = 6;
	
	const string WELCOME_MESSAGE = "Welcome to the shop!";
	
	private List<Item> _items;
	/// <summary>
	/// Amount in stock for the item at the same index in _items.
	/// </summary>
	private List<int> _amounts;
	
	private string _message = WELCOME_MESSAGE;
	
	private Rect _rectBackground;
	private Rect _rectItemSelector;
	private Rect _rectMenuSelector;
	private Rect _rectMoney;
	private Rect _rectMenu;
	private Rect _rectInventory;
	private Rect _rectMessageBox;
	private Rect _rectMessageName;
	private Rect _rectMessageDescription;
	
	private Rect[] _rectsMenu;
	private Rect[] _rectsAmounts; // in inventory
	private Rect[] _rectsItems;
	private Rect[] _rectsCosts;
	
	private string[] _menuItems;
	
	private int _currentMenuItem;
	private int _startIndex;
	private int _currentItem = 0;
	
	private float _messageDisplayTime = 2f;
	private float _messageTimer = 0f;
	
	private bool _isShowingMessage;
	private bool _isSelectingMenu = true;
	private bool _isBuying;
	private bool _isSelling;
	
	/// <summary>
	/// Kept as a float so the halves and quarters used in the layout keep their fractions instead
	/// of being cut by integer division.
	/// </summary>
	private float _fontSize;
	
	
	void Start()
	{
		Type = ScreenType.Shop;
		_fontSize = GUIState.GuiSkin.label.fontSize;
		
		// distance from the left of the screen
		float x = GUIState.ViewPort.x;
		
		// distance from the top of the screen
		float y = GUIState.ViewPort.y;
		
		float width = GUIState.ViewPort.width;
		float height = GUIState.ViewPort.height;
		
		_rectBackground = GUIState.ViewPort;
		
		// With a 600x480 viewport: money box 240x80 at top left, menu 240x240 below it, inventory
		// 360x320 on the right, and the message box 600x160 across the bottom.
		_rectMoney = new Rect(x, y, width * ( 2f / 5f ), height * ( 1f / 6f ));
		_rectMenu = new Rect(x, y + _rectMoney.height, _rectMoney.width, height * (1f / 2f));
		_rectInventory = new Rect(x + _rectMoney.width, y, width - _rectMoney.width, _rectMoney.height + _rectMenu.height);
		_rectMessageBox = new Rect(x, y + _rectMoney.height + _rectMenu.height, width, height - _rectMoney.height - _rectMenu.height);
		
		_menuItems = new string[3]{"BUY", "SELL", "QUIT"};
		_rectsMenu = new Rect[_menuItems.Length];
		for(int i=0; i < _menuItems.Length; i++)
		{
			// Menu labels are 1.6 font sizes apart, the first one step below the menu box top.
			_rectsMenu[i] = new Rect(x + _fontSize * 2, _rectMenu.y + _fontSize * 1.6f * (i + 1), _rectMenu.width - _fontSize, _fontSize * 1.5f);
		}
		_currentMenuItem = 0;
		
		
		_rectsItems = new Rect[MAX_ITEMS_SHOWN];
		_rectsAmounts = new Rect[MAX_ITEMS_SHOWN];
		_rectsCosts = new Rect[MAX_ITEMS_SHOWN];
		for (int i = 0; i < MAX_ITEMS_SHOWN; i++)
		{
			// Item rows are two font sizes apart; the amount sits one font size below the name and
			// the cost shares the amount's line at the row's right end.
			_rectsItems[i] = new Rect(_rectInventory.x + (_fontSize * 2), 
									_rectInventory.y + _fontSize + (_fontSize * 2)  * i, 
									_rectInventory.width - (_fontSize * 2), 
									_fontSize * 1.5f);
									
			_rectsAmounts[i] = new Rect(_rectsItems[i].x + _fontSize, 
									_rectsItems[i].y + _fontSize, 
									_fontSize * 3, 
									_fontSize * 1.5f);
			
			_rectsCosts[i] = new Rect(_rectsItems[i].x + _rectsItems[i].width - (_fontSize * 3),
										_rectsAmounts[i].y,
										_rectsAmounts[i].width,
										_rectsAmounts[i].height);
		}
		
		
		_rectMessageName = new Rect(_rectMessageBox.x + _fontSize, 
									_rectMessageBox.y + _fontSize/2, 
									_rectMessageBox.width - (_fontSize * 2), 
									_fontSize * 1.5f);
									
		_rectMessageDescription = new Rect(_rectMessageName.x + _fontSize, 
										_rectMessageName.y + _fontSize, 
										_rectMessageName.width - _fontSize, 
										_fontSize * 4.5f);
		
		_messageTimer = 0;
		

		// With _currentItem and _startIndex both 0 this places the item arrow on the first row.
		UpdateSelectorPosition();	
		this.gameObject.SetActive(false); 
	}
	
	void Update()
	{
		if(_isShowingMessage)
		{
			_messageTimer += Time.deltaTime;
			// Once more than _messageDisplayTime seconds have passed, the item description is
			// shown again.
			if( _messageTimer > _messageDisplayTime )
			{
				_messageTimer = 0;
				_isShowingMessage = false;
			}
		}
	}
	
	private void OnGUI()
	{
		GUI.depth = 2;
		GUI.skin = GUIState.GuiSkin;
		GUI.Box(_rectBackground, string.Empty);
		GUI.Box(_rectMoney, "Money: $" + GameState.player.CurrentMoney);
		GUI.Box(_rectMenu, string.Empty);
		GUI.Box(_rectInventory, string.Empty);
		
		for(int i=0; i < _menuItems.Length; i++)
		{
			GUI.Label(_rectsMenu[i], _menuItems[i]);
		}
		
		if(_isBuying || _isSelling)
		{
			if(_isBuying)
			{
				for(int i=0; i< MAX_ITEMS_SHOWN; i++)
				{
					int currentItem = i + _startIndex;
					// Stops at the end of the stock, so fewer than six items leave the lower rows
					// empty.
					if(currentItem < _items.Count)
					{
						GUI.Label(_rectsItems[i], _items[currentItem].Name);
						GUI.Label(_rectsAmounts[i], "x" + _amounts[currentItem]);
						GUI.Label(_rectsCosts[i], "$" + _items[currentItem].Price);
					}
					else
					{
						break;
					}
				}
			}
			else if(_isSelling)
			{
				for(int i=0; i < MAX_ITEMS_SHOWN; i++)
				{
					int currentItem = i + _startIndex;
					Item item;
					int amount;
					// Selling lists the player's inventory rather than _items; a row whose lookup
					// gives a null item is left blank.
					GameState.player.GetItemAndAmountAtIndex(currentItem, out item, out amount);
					if(item != null)
					{
						GUI.Label(_rectsItems[i], item.Name);
						GUI.Label(_rectsAmounts[i], "x" + amount);
						// Price is an int, so the sell price rounds down: an item costing 15 sells
						// for 7.
						GUI.Label(_rectsCosts[i], "$" + (item.Price/2));
					}
				}
			}
		}
		
		GUI.DrawTexture(_rectMenuSelector, GUIState.Selector);
		if(_isBuying || _isSelling)
		{
			GUI.DrawTexture(_rectItemSelector, GUIState.Selector);
		}
		
		DrawMessageText();
	}
	
	private void UpdateSelectorPosition()
	{
		Rect rect = _rectsMenu[_currentMenuItem];
		_rectMenuSelector = new Rect( rect.x - _fontSize, rect.y + rect.height / 3 - _fontSize / 4, _fontSize / 2, _fontSize / 2);
		
		// The item arrow goes on the visible row: item 7 with _startIndex 2 lands on row 5.
		rect = _rectsItems[_currentItem - _startIndex];
		_rectItemSelector = new Rect(rect.x - _fontSize, rect.y + rect.height / 3 - _fontSize / 4, _fontSize / 2, _fontSize / 2);
	}
	
	private void DrawMessageText()
	{
		// A fresh message, or being in the menu, shows plain text; otherwise the name and
		// description of the highlighted item are shown.
		if(_isShowingMessage || (!_isBuying && !_isSelling))
		{
			GUI.Box(_rectMessageBox, _message);
		}
		else
		{
			string name = string.Empty;
			string description = string.Empty;
			if(_isBuying)
			{
				name = _items[_currentItem].Name;
				description = _items[_currentItem].Description;
			}
			else if(_isSelling)
			{
				Item item;
				int amt;
				GameState.player.GetItemAndAmountAtIndex(_currentItem, out item, out amt);
				name = item.Name;
				description = item.Description;
			}
			
			GUI.Box( _rectMessageBox, string.Empty );
			GUI.Label( _rectMessageName, name );
			GUI.Label( _rectMessageDescription, description );
			
		}
	}
	
	private void Buy()
	{
		int currentMoney = GameState.player.CurrentMoney;
		int cost = _items[_currentItem].Price;
		
		// Money is checked before stock, so an unaffordable sold-out item reports the price
		// problem.
		if(currentMoney < cost)
		{
			DisplayMessage("You cannot afford that!");
		}
		else if(_amounts[_currentItem] <= 0)
		{
			DisplayMessage("Sorry, I'm all out!");
		}
		else
		{
			GameState.player.SubtractMoney(cost);
			GameState.player.AddItem(_items[_currentItem]);
			_amounts[_currentItem]--;
			DisplayMessage("Enjoy your new " + _items[_currentItem].Name + "!");
			
			// A sold-out item is removed from both lists; if it was last, the selection moves to
			// the new last item and the view scrolls up one row when that item is above it.
			if(_amounts[_currentItem] <= 0)
			{
				_items.RemoveAt(_currentItem);
				_amounts.RemoveAt(_currentItem);
				
				// Buying the last stocked item returns to the menu.
				if(_items.Count == 0)
				{
					GoBack();
				}
				else if( _currentItem >= _items.Count )
				{
					_currentItem = _items.Count - 1;
					if( _currentItem < _startIndex )
					{
						_startIndex--;
					}
					UpdateSelectorPosition();
				}
			
			}
		}
	}
	
	private void Sell()
	{
		Item item;
		int amount;
		GameState.player.GetItemAndAmountAtIndex(_currentItem, out item, out amount);
		if(amount == 0 )
		{
			DisplayMessage("You're all out!");
		}
		else if(item.GetType().Equals(typeof(Quest)))
		{
			DisplayMessage("You can't sell that!");
		}
		else
		{
			// The player gets half price and the item joins the shop's stock, added to an existing
			// entry or appended with amount 1, so it can be bought back.
			GameState.player.AddMoney(item.Price/2);
			GameState.player.RemoveItem(item);
			
			if(_items.Contains(item))
			{
				_amounts[_items.IndexOf(item)]++;	
			}
			else
			{
				_items.Add(item);
				_amounts.Add(1);
			}
			
			DisplayMessage("Sold! For " + (item.Price/2) + " dollars!");
			
			// check to see if item is now missing from inventory
			if(!GameState.player.HasItem(item))
			{
				// When the last unit of this item is sold the inventory list shrinks, so the
				// selection is clamped as in Buy.
				int numItems = GameState.player.GetNumberOfItems();
				if(numItems == 0)
				{
					GoBack();
				}
				else if( _currentItem >= numItems)
				{
					_currentItem = numItems - 1;
					if( _currentItem < _startIndex )
					{
						_startIndex--;
					}
					UpdateSelectorPosition();
				}
			}
		}
	}
	
	private void DisplayMessage(string in_message)
	{
		_isShowingMessage = true;
		// Restarting the timer gives each new message the full two seconds.
		_messageTimer = 0;
		_message = in_message;	
	}
	
	public override void HandleDirection (Direction in_direction)
	{
		if(_isSelectingMenu)
		{
			switch( in_direction )
			{
			case Direction.North:
				if (_currentMenuItem > 0)
				{
					_currentMenuItem--;
				}
				break;
			case Direction.South:
				if (_currentMenuItem < _menuItems.Length - 1)
				{
					_currentMenuItem++;
				}
				break;
			}
		}
		
		else if(_isBuying || _isSelling)
		{
			switch( in_direction )
			{
			case Direction.North:
				if(_currentItem > 0)
				{
					_currentItem--;
					// Scrolls up one row when the selection moves above the first visible row.
					if( _currentItem < _startIndex )
					{
						_startIndex--;
					}
						
				}
				break;
			case Direction.South:
				if(_isBuying)
				{
					if (_currentItem < _items.Count - 1)
					{
						_currentItem++;
					}
				}
				else if(_isSelling)
				{
					if (_currentItem < GameState.player.GetNumberOfItems() - 1)
					{
						_currentItem++;
					}
				}
				
				// Scrolls down one row: with _startIndex 0, moving to item 6 makes it 1, so the
				// rows show items 1 to 6.
				if(_currentItem >= _startIndex + MAX_ITEMS_SHOWN)
				{
					_startIndex++;
				}
				break;
			}
		}
		
		UpdateSelectorPosition();
	}
	
	public override void HandleAButton ()
	{
		if(_isSelectingMenu)
		{
			// Dispatches on the lowercased label text, so the labels in _menuItems and these cases
			// must match.
			switch( _menuItems[_currentMenuItem].ToLower() )
			{
			case "buy":
				// A mode can only be entered when its list has at least one item, which keeps the
				// description lookup in range.
				if(_items.Count > 0)
				{
					_isBuying = true;
					_isSelectingMenu = false;
				}
				else
				{
					DisplayMessage("I'm out of inventory!");
				}
				break;
			case "sell":
				if(GameState.player.GetNumberOfItems() > 0)
				{
					_isSelling = true;
					_isSelectingMenu = false;
				}
				else
				{
					DisplayMessage("You've nothing to sell me!");
				}
				break;
			case "quit":
				GameState.CloseShop();
				break;
			}
		}
		else if(_isBuying)
		{
			Buy();
		}
		else if(_isSelling)
		{
			Sell();
		}
	}
	
	public override void HandleBButton ()
	{
		GoBack();
	}
	
	private void GoBack()
	{
		// Backing out of buying or selling returns to the menu; backing out of the menu closes the
		// shop.
		if(_isBuying)
		{
			_isBuying = false;
		}
		else if(_isSelling)
		{
			_isSelling = false;
		}
		else
		{
			GameState.CloseShop();
		}
		
		// Resets scrolling so the next mode starts at the top of its list.
		_currentItem = 0;
		_startIndex = 0;
		UpdateSelectorPosition();
		_isSelectingMenu = true;
		_message = WELCOME_MESSAGE;
	}
	
	public override void HandleStartButton ()
	{

	}
	
	
	/// <summary>
	/// Must be called before BUY is chosen, since _items is null until then; the lists are stored
	/// by reference, so purchases and sales change the caller's lists.
	/// </summary>
	public void SetUpShop(List<Item> in_items, List<int> in_amounts)
	{
		_currentMenuItem = 0;
		UpdateSelectorPosition();
		
		_items = in_items;
		_amounts = in_amounts;
	}
	
}
