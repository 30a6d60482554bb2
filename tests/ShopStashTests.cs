/*
 * Drives the game through a Play session with scripted button presses and checks the shop and
 * stash by reading the screen text and the shared GameState and GUIState statics. AtTheShop is the
 * common setup for the shop tests, and Amount reads the player's inventory to check what a trade
 * moved. Each test wraps its Play in a using block so it is disposed when the test ends.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The shop and the stash, opened by their NPCs.
public class ShopStashTests
{
	/// <summary>
	/// Goes to the overworld, talks to the NPC at 14,7 and presses A, then fails at once unless the
	/// shop screen has opened, so later failures point at the trade and not at the setup.
	/// </summary>
	static Play AtTheShop()
	{
		Play play = new Play();
		play.Run(Play.ToOverworld);
		play.TalkTo(14, 7);
		play.Run("a");
		Assert.Equal(ScreenType.Shop, GUIState.CurrentScreen.Type);
		return play;
	}

	/// <summary>
	/// Sums the amounts of every inventory slot holding the item for the id, so an item that isn't
	/// held gives 0. For example, holding one Ice Pack and buying one gives 2.
	/// </summary>
	static int Amount(int in_id)
	{
		Item item = DAL.GetItemByID(in_id);
		return Enumerable.Range(0, GameState.player.GetNumberOfItems()).Sum(i => { Item found; int amount; GameState.player.GetItemAndAmountAtIndex(i, out found, out amount); return found == item ? amount : 0; });
	}

	[Fact]
	public void BuyingTakesTheMoneyAndTheStockWhichStaysBoughtDown()
	{
		using (Play play = AtTheShop())
		{
			play.Run("a");
			// Each row shows a name, a stock count and a price, and the > marks the selected row.
			Assert.Contains("> Ice Pack\n  x3\n  $20\n  Flyer\n  x1\n  $30", play.Screen);
			Assert.Contains("  Stripe\n  x2\n  $300", play.Screen);
			Assert.Contains("Enjoy your new Ice Pack!", play.Run("a"));
			// The player has 150 at the shop (see the quest item test), and 150 - 20 for the Ice
			// Pack leaves 130.
			Assert.Equal(130, GameState.player.CurrentMoney);
			Assert.Equal(2, Amount(1));

			// The Flyer had a stock of 1, so this purchase (100 = 130 - 30) takes it off the list
			// and the selector falls onto the Stripe.
			play.Run("down", "a");
			Assert.Equal(100, GameState.player.CurrentMoney);
			Assert.DoesNotContain("Flyer", play.Run("wait 3"));                                  // sold out
			Assert.Contains("> Stripe", play.Screen);
			// The Stripe costs 300, more than the 100 left, so the purchase is refused and the
			// money stays the same.
			Assert.Contains("You cannot afford that!", play.Run("a"));
			Assert.Equal(100, GameState.player.CurrentMoney);

			play.Run("b");
			Assert.Contains("> BUY", play.Screen);
			Assert.Contains("Come again!", play.Run("b", "wait 1"));
			Assert.Equal(ScreenType.Overworld, GUIState.CurrentScreen.Type);

			play.Run("a", "a", "a", "a");                                                       // the next visit
			// The shop's stock persists between visits: the Ice Pack is still at 2 and the Flyer
			// is gone.
			Assert.Contains("> Ice Pack\n  x2\n  $20\n  Stripe", play.Screen);
		}
	}

	[Fact]
	public void SellingPaysHalfAndStocksTheShopUntilThereIsNothingLeft()
	{
		using (Play play = AtTheShop())
		{
			play.Run("down", "a");
			// Sell prices are half the buy prices: 30 becomes 15 and 20 becomes 10.
			Assert.Contains("> Flyer\n  x1\n  $15\n  Ice Pack\n  x1\n  $10", play.Screen);
			Assert.Contains("Sold! For 15 dollars!", play.Run("a"));
			Assert.Equal(165, GameState.player.CurrentMoney);
			Assert.Equal(0, Amount(21));
			Shop shop = DAL.GetNPCByID(21).Events.OfType<Shop>().Single();
			// A shop keeps its stock in parallel Items and Amounts lists, so an item's count is
			// read at that item's index.
			Assert.Equal(1, shop.Amounts[shop.Items.IndexOf(DAL.GetItemByID(21))]);

			play.Run("a");
			Assert.Equal(175, GameState.player.CurrentMoney);
			Assert.Equal(4, shop.Amounts[0]);
			// After the player's last item is sold, the screen falls back to the menu rather than
			// showing an empty list.
			Assert.Contains("> SELL", play.Screen);                                              // nothing left: back to the menu
			Assert.Contains("You've nothing to sell me!", play.Run("a"));
		}
	}

	[Fact]
	public void AQuestItemCantBeSold()
	{
		using (Play play = AtTheShop())
		{
			// Item 7 is added as a third inventory row, which the two downs reach inside the SELL
			// list.
			GameState.player.AddItem(7, 1);
			play.Run("down", "a", "down", "down");
			Assert.Contains("You can't sell that!", play.Run("a"));
			Assert.Equal(1, Amount(7));
			Assert.Equal(150, GameState.player.CurrentMoney);
			play.Run("b", "down", "a");                                                          // QUIT
			Assert.Equal(ScreenType.Overworld, GUIState.CurrentScreen.Type);
		}
	}

	[Fact]
	public void BuyingOrSellingOutTheEndOfAScrolledListKeepsTheSelectorOnTheList()
	{
		using (Play play = AtTheShop())
		{
			Shop shop = DAL.GetNPCByID(21).Events.OfType<Shop>().Single();
			// Gives enough money that price never stops the buy-out.
			GameState.player.AddMoney(1000);
			play.Run("a");
			// Six downs move the selector to the last row, so every purchase removes the row it
			// stands on.
			play.Run(Enumerable.Repeat("down", 6).ToArray());
			Assert.Contains("> Second Wind", play.Screen);
			play.PressAUntil(() => shop.Items.Count == 0, 20);                                  // bought out from the bottom up

			play.Run("down", "a");
			play.Run(Enumerable.Repeat("down", 7).ToArray());
			play.PressAUntil(() => GameState.player.GetNumberOfItems() == 0, 20);               // sold out from the bottom up
			Assert.Contains("> SELL", play.Screen);
		}
	}

	[Fact]
	public void TheStashMovesItemsBothWays()
	{
		using (Play play = new Play())
		{
			play.Run(Play.ToOverworld);
			play.TalkTo(4, 7);
			play.Run("a");
			play.Run(Enumerable.Repeat("right", 12).ToArray());
			play.Run("up", "a");
			Assert.Equal("> ITEMS\n  STUDENTS\n  LOG OUT\n  Welcome to the Internet!", play.Screen);
			play.Run("a", "a");
			Assert.Equal(0, Amount(21));
			Assert.Equal("Flyer", GameState.stash.GetItemAtIndex(0).Name);
			Assert.Contains("  Inventory\n  Stored\n> Ice Pack\n  Flyer", play.Screen);

			play.Run("right", "b", "down", "a", "a");                                            // STUDENTS opens on the team
			Assert.Equal("Rookie", GameState.stashedRoster.Single().Name);

			play.Run("b", "up", "a", "right", "a");
			Assert.Equal(1, Amount(21));
			Assert.Equal(0, GameState.stash.GetNumberOfItems());
			play.Run("b", "down", "down", "a");                                                  // LOG OUT
			Assert.Equal(ScreenType.Overworld, GUIState.CurrentScreen.Type);
		}
	}

	[Fact]
	public void TheStashItemListsStayOnScreenWhenScrolledOrEmptied()
	{
		using (Play play = new Play())
		{
			play.Run(Play.ToOverworld);
			foreach (int id in new[] { 2, 3, 4, 5, 6 })
			{
				GameState.player.AddItem(id, 1);
			}
			play.TalkTo(16, 7);
			play.Run("a");
			play.Run(Enumerable.Repeat("down", 6).ToArray());
			play.Run("a", "right", "a");                                                         // the Stripe stored and taken back
			Assert.Equal(0, GameState.stash.GetNumberOfItems());
			Assert.Equal(7, GameState.player.GetNumberOfItems());

			play.Run(Enumerable.Repeat("down", 6).ToArray());
			play.Run("b", "a");
			Assert.Contains("  Inventory\n  Stored\n> Flyer", play.Screen);

			play.Run(Enumerable.Repeat("a", 7).ToArray());
			play.Run("b", "a", "a");                                                             // A on an empty inventory
			play.Run("right");
			play.Run(Enumerable.Repeat("down", 6).ToArray());
			play.Run("a", "left", "a");                                                          // the last one taken back and stored again
			Assert.Equal(7, GameState.stash.GetNumberOfItems());
			Assert.Equal(0, GameState.player.GetNumberOfItems());
		}
	}

	[Fact]
	public void TheStashKeepsTheTeamBetweenOneAndSixStudents()
	{
		using (Play play = new Play())
		{
			play.Run(Play.ToOverworld);
			play.TalkTo(4, 7);
			play.Run("a", "a", "a", "a", "a", "a", "b");                                         // six on the team, one more in the stash
			Assert.Single(GameState.stashedRoster);
			play.Run("right", "right", "right", "right", "right", "right", "right", "right", "right", "right", "right", "right", "up", "a");
			play.Run("down", "a", "right");
			// Searches only the text after Stored, so the match comes from the stored column and
			// not from the team.
			Assert.Contains("> Staff Adept\n  Lv 3", play.Screen.Substring(play.Screen.IndexOf("Stored")));
			play.Run("a");
			Assert.Contains("Roster is full!", play.Screen);

			play.Run("left", "a");
			// Moving one student to the stash leaves 5 on the team and puts that student at the
			// end of the stash.
			Assert.Equal(5, GameState.player.GetNumberOfStudentsInRoster());
			Assert.Equal("Rookie", GameState.stashedRoster.Last().Name);
			play.Run("a", "a", "a", "a");
			Assert.Equal(1, GameState.player.GetNumberOfStudentsInRoster());
			Assert.Contains("Must keep 1 student in roster!", play.Run("a"));
			// That is the 1 student stashed at the start plus the 5 moved since, with the last
			// student kept back.
			Assert.Equal(6, GameState.stashedRoster.Count);
		}
	}
}
