/*
 * Sends game events to Unity Analytics as named custom events, each carrying a small dictionary of
 * parameters. Map names are cut at their first dot before sending, and error messages are capped
 * at 400 characters.
 */
using System.Collections.Generic;
using UnityEngine.Analytics;

public static class AnalyticsManager
{
	public static void TrackTeleport(string in_mapName)
	{
		in_mapName = TrimMapName(in_mapName);
		Dictionary<string, object> eventData = new Dictionary<string, object>
		{
			{
				"mapName",
				in_mapName
			}
		};
		Analytics.CustomEvent("Teleport", eventData);
	}

	public static void TrackLevelUp(string in_studentName, int in_level)
	{
		Dictionary<string, object> eventData = new Dictionary<string, object>
		{
			{ "name", in_studentName },
			{ "level", in_level }
		};
		Analytics.CustomEvent("LevelUp", eventData);
	}

	public static void TrackTreasureObtain(string in_mapName)
	{
		in_mapName = TrimMapName(in_mapName);
		// This event sends the map under the key "map", while TrackTeleport uses "mapName".
		Dictionary<string, object> eventData = new Dictionary<string, object>
		{
			{ "map", in_mapName }
		};
		Analytics.CustomEvent("TreasureObtain", eventData);
	}

	public static void TrackError(string in_error)
	{
		// Messages over 400 characters keep only their first 400.
		if (in_error.Length > 400)
		{
			in_error = in_error.Substring(0, 400);
		}
		Dictionary<string, object> eventData = new Dictionary<string, object>
		{
			{ "message", in_error }
		};
		Analytics.CustomEvent("Error", eventData);
	}

	/// <summary>
	/// Keeps only the text before the first dot, so "Forest.map" becomes "Forest"; names without a
	/// dot come back unchanged.
	/// </summary>
	private static string TrimMapName(string in_mapName)
	{
		if (in_mapName.Contains("."))
		{
			in_mapName = in_mapName.Split('.')[0];
		}
		return in_mapName;
	}
}
