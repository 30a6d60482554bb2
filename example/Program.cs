using System;

/// <summary>
/// Plays the game from typed commands, one a line: up, down, left, right, a, b, start, key NAME, hold NAME,
/// release NAME, touch X Y, select, wait SECONDS. Options: --seed N (repeatable runs), --prefs FILE (saved data).
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
		int seed = Environment.TickCount;
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			if (args[i] == "--seed")
			{
				seed = int.Parse(args[i + 1]);
			}
			else if (args[i] == "--prefs")
			{
				UnityEngine.PlayerPrefs.path = args[i + 1];
			}
		}

		Game game = new Game(seed, Console.Out);
		string line;
		while ((line = Console.ReadLine()) != null && game.Run(line))
		{
		}
	}
}
