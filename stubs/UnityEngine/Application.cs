// Stand-in for the Unity engine: the application, the log, saved preferences and the RequireComponent attribute.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Application
	{
		/// <summary>Set by Quit: whoever runs the frame loop stops it.</summary>
		public static bool quitRequested { get; internal set; }

		public static void Quit()
		{
			quitRequested = true;
		}

		// A screenshot of what is drawn: the text of the last frame, top to bottom.
		public static void CaptureScreenshot(string filename)
		{
			StringBuilder text = new StringBuilder();
			List<GUIDrawing> drawings = new List<GUIDrawing>(GUI.drawings);
			drawings.Sort((a, b) => a.rect.y.CompareTo(b.rect.y));
			foreach (GUIDrawing drawing in drawings)
			{
				if (!string.IsNullOrEmpty(drawing.text))
				{
					text.AppendLine(drawing.text);
				}
			}
			File.WriteAllText(filename, text.ToString());
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine("[log] " + message);
		}

		public static void LogError(object message)
		{
			Console.WriteLine("[error] " + message);
		}
	}

	/// <summary>Preferences kept in a text file, one "key type value" line each, so that they outlive the program.</summary>
	public static class PlayerPrefs
	{
		static string _path;
		static Dictionary<string, string> _values;

		static PlayerPrefs()
		{
			path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "unity3d", "dojostorm", "prefs.txt");
		}

		/// <summary>The file the preferences live in; setting it reads that file.</summary>
		public static string path
		{
			get { return _path; }
			set
			{
				_path = value;
				_values = new Dictionary<string, string>();
				if (File.Exists(value))
				{
					foreach (string line in File.ReadAllLines(value))
					{
						string[] parts = line.Split('\t');
						_values[parts[0]] = parts[1];
					}
				}
			}
		}

		public static bool HasKey(string key) { return _values.ContainsKey(key); }

		public static void SetString(string key, string value) { Set(key, value); }
		public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetFloat(string key, float value) { Set(key, value.ToString("R", CultureInfo.InvariantCulture)); }

		public static string GetString(string key)
		{
			string value;
			return _values.TryGetValue(key, out value) ? value : string.Empty;
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static int GetInt(string key, int defaultValue)
		{
			int value;
			return int.TryParse(GetString(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
		}

		public static float GetFloat(string key)
		{
			float value;
			return float.TryParse(GetString(key), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0f;
		}

		static void Set(string key, string value)
		{
			_values[key] = value;
			StringBuilder text = new StringBuilder();
			foreach (KeyValuePair<string, string> pair in _values)
			{
				text.Append(pair.Key).Append('\t').Append(pair.Value).Append('\n');
			}
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_path)));
			File.WriteAllText(_path, text.ToString());
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public RequireComponent(Type requiredComponent)
		{
		}
	}
}
