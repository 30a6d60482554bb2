using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the example does, with a fixed seed and fresh saved data, and plays typed commands.
/// </summary>
public class Play : IDisposable
{
	/// <summary>
	/// The 3.5 seconds let the splash screen give way before "start" is sent.
	/// </summary>
	public static readonly string[] ToMainMenu = { "wait 3.5", "start" };
	/// <summary>
	/// The A picks New Game, which the main menu selects first.
	/// </summary>
	public static readonly string[] ToOverworld = { "wait 3.5", "start", "a" };

	private StringWriter _output = new StringWriter();
	/// <summary>
	/// Kept so that Dispose can give the console back.
	/// </summary>
	private TextWriter _console = Console.Out;

	public Game Game { get; private set; }
	public string PrefsPath { get; private set; }

	public Play(int in_seed = 1, string in_prefsPath = null, Action<Game> in_beforeLoad = null)
	{
		ResetStatics();
		// A new file for each play, unless one is passed in, keeps saved data from one test out of
		// the next.
		PrefsPath = in_prefsPath ?? Path.Combine(Path.GetTempPath(), "dojostorm-test-" + Guid.NewGuid() + ".txt");
		// This is set before the game is built, so that its first load reads this file.
		PlayerPrefs.path = PrefsPath;
		// Redirected before the game starts, so everything it prints lands in Output.
		Console.SetOut(_output);
		Game = new Game(in_seed, _output, in_beforeLoad);
	}

	/// <summary>
	/// These are recorded once per run and shared by every Play. That is why the assembly turns off
	/// parallel tests.
	/// </summary>
	private static Dictionary<FieldInfo, object> _firstValues;

	// Each test starts the game as a new process would: the scripts' static fields back to their first values.
	private static void ResetStatics()
	{
		// The first call runs every class constructor and records each static value. Later calls
		// only write those values back.
		if (_firstValues == null)
		{
			_firstValues = new Dictionary<FieldInfo, object>();
			// Open generic types are skipped because their statics can't be read without type
			// arguments.
			foreach (Type type in typeof(GameState).Assembly.GetTypes().Where(t => !t.Name.StartsWith("<") && !t.ContainsGenericParameters))
			{
				RuntimeHelpers.RunClassConstructor(type.TypeHandle);
				// Constants and readonly fields are left out because they can't be assigned back.
				foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(f => !f.IsLiteral && !f.IsInitOnly))
				{
					_firstValues[field] = field.GetValue(null);
				}
			}
		}
		foreach (KeyValuePair<FieldInfo, object> first in _firstValues)
		{
			// Only the field is restored. An object it held when recorded is the same object, so
			// changes to that object's contents carry over.
			first.Key.SetValue(null, first.Value);
		}
	}

	/// <summary>Everything printed so far.</summary>
	public string Output { get { return _output.ToString(); } }

	/// <summary>The text drawn last, as printed.</summary>
	public string Screen
	{
		get
		{
			string output = Output;
			// "----\n" is five characters, so the text starts right after it. Before any
			// separator, Screen is empty.
			int start = output.LastIndexOf("----\n");
			// Only drawn lines are kept: two spaces for an entry and "> " for the selected one.
			return start < 0 ? string.Empty : string.Join("\n", output.Substring(start + 5).Split('\n').Where(l => l.StartsWith("  ") || l.StartsWith("> ")));
		}
	}

	/// <summary>Plays the commands and returns what they printed.</summary>
	public string Run(params string[] in_commands)
	{
		// Text from earlier commands is left out of what is returned.
		int start = _output.GetStringBuilder().Length;
		foreach (string command in in_commands)
		{
			Game.Run(command);
		}
		return _output.ToString().Substring(start);
	}

	/// <summary>Walks from the start tile (10,10) and talks to the NPC in the row at y = 3 or y = 7 at column x.</summary>
	public string TalkTo(int in_x, int in_row)
	{
		// For row 3 the walk starts at 9,4, one left and six up. For row 7 it starts at 10,8.
		int column = in_row == 3 ? 9 : 10;
		string output = in_row == 3 ? Run("left", "up", "up", "up", "up", "up", "up") : Run("up", "up");
		// The loop moves one column per step toward x. It takes no step when x is already the
		// column.
		for (; column != in_x; column += in_x > column ? 1 : -1)
		{
			output += Run(in_x > column ? "right" : "left");
		}
		// The NPC blocks the step up, so the player just turns to face it before A.
		return output + Run("up", "a");
	}

	/// <summary>Presses A until the condition holds (at most the given number of times).</summary>
	public string PressAUntil(Func<bool> in_done, int in_most = 500)
	{
		string output = string.Empty;
		// The condition is checked before each press, so nothing is pressed if it already holds.
		for (int i = 0; i < in_most && !in_done(); i++)
		{
			output += Run("a");
		}
		// On failure, the message shows the last screen.
		Assert.True(in_done(), "still waiting after " + in_most + " presses of A:\n" + Screen);
		return output;
	}

	/// <summary>Runs the action in a new temporary folder as the working directory, then removes it.</summary>
	public static void InNewFolder(Action<string> in_action)
	{
		string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "dojostorm-" + Guid.NewGuid())).FullName;
		string working = Directory.GetCurrentDirectory();
		try
		{
			Directory.SetCurrentDirectory(folder);
			in_action(folder);
		}
		finally
		{
			// The working directory is put back first, so the folder is no longer in use when it
			// is deleted.
			Directory.SetCurrentDirectory(working);
			Directory.Delete(folder, true);
		}
	}

	public void Dispose()
	{
		Console.SetOut(_console);
	}
}
