// Stand-in for Unity Analytics: nothing is sent anywhere; each event is printed with its values.
using System;
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok }

	public static class Analytics
	{
		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			List<string> values = new List<string>();
			foreach (KeyValuePair<string, object> pair in eventData)
			{
				values.Add(pair.Key + "=" + pair.Value);
			}
			Console.WriteLine("[analytics] " + customEventName + " " + string.Join(", ", values));
			return AnalyticsResult.Ok;
		}
	}
}
