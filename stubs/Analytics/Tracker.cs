// Stand-in for the analytics service: records the event names and values it is sent, in order.
using System.Collections.Generic;

namespace Analytics
{
	public static class Tracker
	{
		public static readonly List<KeyValuePair<string, int>> Events = new List<KeyValuePair<string, int>>();

		public static void Track(string eventName, int value)
		{
			Events.Add(new KeyValuePair<string, int>(eventName, value));
		}
	}
}
