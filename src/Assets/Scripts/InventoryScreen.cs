/*
 * Full-viewport inventory list, with a money and item-count bar on top and a name and description
 * panel in the bottom third. Five item rows show at a time. _currentItem indexes the player's
 * items and _itemStartIndex is the first visible one. UpdateSelectorPosition turns these into the
 * selector position, SelectedItem and the panel text. GUIState.SetCurrentScreen calls UpdateUI
 * each time the screen is shown.
 */
using UnityEngine;

public class InventoryScreen : GameScreen {

	private Rect 	_rectBackground;
	private Rect 	_rectSelector;
	private Rect	_rectTop;
	private Rect	_rectMoney;
	private Rect 	_rectCount;
	private Rect	_rectMessageBackground;
	private Rect 	_rectName;
	private Rect	_rectDescription;

	private	Rect[]			_rectsItemNames;
	private Rect[]			_rectsItemAmounts;

	/// <summary>
	/// Number of visible rows. Start sizes both row arrays from it.
	/// </summary>
	private int 		_maxItemsToDisplay = 5;

	
	public Item SelectedItem
	{
		get;
		private set;
	}
	
	private int 		_currentItem = 0;
	private int			_itemStartIndex = 0;

	private string _currentMessage = string.Empty;
	/// <summary>
	/// When true, OnGUI hides the name line. UpdateSelectorPosition sets it when no item is
	/// selected, so OnGUI skips Name for a null item.
	/// </summary>
	private bool 	_showingCustomMessage;

	private int 		_fontSize;

	void Start ()
	{
		Type = ScreenType.Inventory;

		_fontSize = GUIState.GuiSkin.label.fontSize;

		float offsetX = _fontSize;

		_rectBackground = new Rect(GUIState.ViewPort.x, GUIState.ViewPort.y, GUIState.ViewPort.width, GUIState.ViewPort.height);
		_rectMessageBackground = new Rect(_rectBackground.x, _rectBackground.y + _rectBackground.height * (2f / 3f) ,
		                                  _rectBackground.width, _rectBackground.height / 3f);

		_rectName = new Rect(_rectMessageBackground.x + offsetX, _rectMessageBackground.y + offsetX,
		                             _rectMessageBackground.width - offsetX, _fontSize * 1.5f);

		_rectDescription = new Rect(_rectName.x + offsetX, _rectName.y + _rectName.height,
		                            _rectName.width - offsetX, _fontSize * 4.5f);

		
		_rectTop = new Rect(_rectBackground.x, _rectBackground.y,
		                    _rectBackground.width, offsetX * 2);

		_rectMoney = new Rect(_rectTop.x + offsetX * 2, _rectTop.y + offsetX / 2,
		                      _rectTop.width - offsetX, offsetX * 2);

		_rectCount = new Rect(_rectTop.x, _rectMoney.y,
		                      _rectTop.width - offsetX * 2, _rectMoney.height);
		
		_rectsItemNames = new Rect[_maxItemsToDisplay];
		_rectsItemAmounts = new Rect[_maxItemsToDisplay];
		for(int i = 0; i < _maxItemsToDisplay; i++)
		{
			// Rows sit one font size below the top bar and are two font sizes apart. Amounts go in
			// a column four font sizes wide at the right edge, one font size lower than their
			// names.
			_rectsItemNames[i] = new Rect(_rectBackground.x + offsetX * 2,
			                              _rectBackground.y + offsetX + _rectTop.height + offsetX * 2 * i,
			                              _rectBackground.width - offsetX,
			                              _fontSize * 1.5f);
			
			_rectsItemAmounts[i] = new Rect(_rectBackground.x + _rectBackground.width - _fontSize * 4, _rectsItemNames[i].y + _fontSize, _fontSize * 4, _fontSize * 1.5f);
		}

		UpdateSelectorPosition();
		
		gameObject.SetActive(false);
	}

	void OnGUI ()
	{
		GUI.depth = 2;

		GUI.skin = GUIState.GuiSkin;

		GUI.Box (_rectBackground, string.Empty);

		GUI.Box (_rectTop, string.Empty);

		GUI.Label(_rectMoney, "Savings: $" + GameState.player.CurrentMoney);
		// The alignment is changed on the shared skin, so it is set back to UpperLeft right after.
		GUI.skin.label.alignment = TextAnchor.UpperRight;
		GUI.Label(_rectCount, "Items: " + GameState.player.GetNumberOfItems());
		GUI.skin.label.alignment = TextAnchor.UpperLeft;

		GUI.Box (_rectMessageBackground, string.Empty);
		
		if(!_showingCustomMessage)
		{
			GUI.Label(_rectName, SelectedItem.Name);
		}
		GUI.Label(_rectDescription, _currentMessage);
		
		for(int i = 0; i < _maxItemsToDisplay; i++)
		{
			Item currentItem;
			int currentAmount;

			// Row i shows the item at i + _itemStartIndex. Rows with no item, or with an item
			// named "None", stay blank.
			GameState.player.GetItemAndAmountAtIndex(i + _itemStartIndex, out currentItem, out currentAmount);
			if(currentItem != null && !currentItem.Name.Equals("None"))
			{
				GUI.Label(_rectsItemNames[i], currentItem.Name);
				GUI.Label(_rectsItemAmounts[i], "x" + currentAmount);
			}
		}
		
		GUI.DrawTexture(_rectSelector, GUIState.Selector);
	}
	
	private void UpdateSelectorPosition()
	{
		// Requires _itemStartIndex <= _currentItem < _itemStartIndex + _maxItemsToDisplay, which
		// HandleDirection keeps, so the row index stays in 0 to 4.
		Rect currentRect = _rectsItemNames[_currentItem - _itemStartIndex];
		
		float offsetX = _fontSize;
		
		_rectSelector = new Rect(currentRect.x - offsetX, currentRect.y + _fontSize / 4, _fontSize / 2, _fontSize / 2);

		Item item;
		int amount;
		GameState.player.GetItemAndAmountAtIndex(_currentItem, out item, out amount);
		SelectedItem = item;
		// A null item, e.g. an empty inventory, shows "No items!" without a name.
		if(SelectedItem != null)
		{
			_currentMessage = SelectedItem.Description;
			_showingCustomMessage = false;
		}
		else
		{
			_currentMessage = "No items!";
			_showingCustomMessage = true;
		}
	}
	
	public override void HandleDirection(Direction in_direction)
	{
		// Moving past the visible window scrolls it by one. With eight items, going south from
		// index 4 to 5 moves _itemStartIndex from 0 to 1, and the selector stays on the last row.
		switch(in_direction)
		{
		case Direction.North:
			if(_currentItem > 0)
			{
				_currentItem--;
				if(_currentItem < _itemStartIndex)
				{
					_itemStartIndex--;
				}
			}
			break;
		case Direction.South:
			if(_currentItem < GameState.player.GetNumberOfItems() - 1)
			{
				_currentItem++;
				if(_currentItem >= _itemStartIndex + _maxItemsToDisplay)
				{
					_itemStartIndex++;
				}
			}
			break;
		}
		
		UpdateSelectorPosition();
	}

	public override void HandleAButton ()
	{
		if(SelectedItem == null)
		{
			return;
		}

		if(SelectedItem.CanUse())
		{
			GameState.SelectFighter(FighterSelectReason.UseItem);
		}
		else
		{
			// Only the text changes; the item name stays shown above it.
			_currentMessage = "This item cannot be used right now.";
		}
	}

	public override void HandleBButton ()
	{
		GoBack();
	}
	
	public override void HandleStartButton ()
	{
		GoBack();
	}

	private void GoBack()
	{
		// Resets to the top before leaving, so the next visit starts at the first item.
		_currentItem = 0;
		_itemStartIndex = 0;
		
		UpdateUI();
		GUIState.PreviousScreen();
	}

	public override void AddMessage(Message in_message)
	{
		_currentMessage = in_message.Text;
		_showingCustomMessage = true;
	}

	public void UpdateUI()
	{
		if(_currentItem > 0 && _currentItem >= GameState.player.GetNumberOfItems())
		{
			// The last item listed was used up: select the one above it.
			HandleDirection(Direction.North);
		}
		else
		{
			UpdateSelectorPosition();
		}
	}
}
