/// <summary>
/// Permanently raises stats outside combat. For each index it pairs the stat name with the amount
/// at the same index and adds that amount to both the fighter's maximum and current value. Names
/// must exactly match health, attack, defense, special or speed; any other name is skipped. For
/// example, stats {attack, speed} with values {2, 1} add 2 to attack and 1 to speed. It then posts
/// the fighter's name plus UseText and reports success.
/// </summary>
public class Vitamin : Item
{
	public Vitamin(int in_id, string in_name, string in_useText, string in_description, int in_price, string[] in_stats, int[] in_values) : 		
	     base(in_id, in_name, in_useText, in_description, in_price)
	{
		Init(in_stats, in_values);
	}
	public string[] StatsToIncrease { get; protected set; }
	public int[] IncreaseAmounts { get; protected set; }
	
	private void Init(string[] in_stats, int [] in_values)
	{
		StatsToIncrease = in_stats;
		IncreaseAmounts = in_values;
	}
	
	public override bool CanUse()
	{
		return !GameState.IsInCombat;
	}
	
	public override bool Use(Student in_fighter)
	{
		for (int i = 0; i < StatsToIncrease.Length; ++i)
		{
			string stat = StatsToIncrease[i];
			int amount = IncreaseAmounts[i];
			
			switch (stat)
			{
			case "health":
				in_fighter.MaxStats.Health += amount;
				in_fighter.CurrentStats.Health += amount; 
				break;
			case "attack":
				in_fighter.MaxStats.Attack += amount;
				in_fighter.CurrentStats.Attack += amount;
				break;
			case "defense":
				in_fighter.MaxStats.Defense += amount;
				in_fighter.CurrentStats.Defense += amount;
				break;
			case "special":
				in_fighter.MaxStats.Special += amount;
				in_fighter.CurrentStats.Special += amount;
				break;
			case "speed":
				in_fighter.MaxStats.Speed += amount;
				in_fighter.CurrentStats.Speed += amount;
				break;
			}
		}
		
		string message = in_fighter.Name + " " + UseText;			
		GUIState.AddMessage(message);
		return true;
	}
}
