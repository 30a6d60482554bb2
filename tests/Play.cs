using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the example does, with a fixed seed and fresh saved data, and plays typed commands.
/// </summary>
public class Play : IDisposable
{
	public static readonly string[] ToMainMenu = { "wait 3.5", "start" };
	public static readonly string[] ToOverworld = { "wait 3.5", "start", "a" };

	private StringWriter _output = new StringWriter();
	private TextWriter _console = Console.Out;

	public Game Game { get; private set; }
	public string PrefsPath { get; private set; }

	public Play(int in_seed = 1, string in_prefsPath = null)
	{
		PrefsPath = in_prefsPath ?? Path.Combine(Path.GetTempPath(), "dojostorm-test-" + Guid.NewGuid() + ".txt");
		PlayerPrefs.path = PrefsPath;
		Console.SetOut(_output);
		Game = new Game(in_seed, _output);
	}

	/// <summary>Everything printed so far.</summary>
	public string Output { get { return _output.ToString(); } }

	/// <summary>The text drawn last, as printed.</summary>
	public string Screen
	{
		get
		{
			string output = Output;
			int start = output.LastIndexOf("----\n");
			return start < 0 ? string.Empty : string.Join("\n", output.Substring(start + 5).Split('\n').Where(l => l.StartsWith("  ") || l.StartsWith("> ")));
		}
	}

	/// <summary>Plays the commands and returns what they printed.</summary>
	public string Run(params string[] in_commands)
	{
		int start = _output.GetStringBuilder().Length;
		foreach (string command in in_commands)
		{
			Game.Run(command);
		}
		return _output.ToString().Substring(start);
	}

	public void Dispose()
	{
		Console.SetOut(_console);
	}
}
