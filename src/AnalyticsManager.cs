/*
 * Reports coins spent to the Analytics tracker as event "SpendCoin." plus label.
 */
using Analytics;

namespace SRPG
{
	public static class AnalyticsManager
	{
		public static void TrackSpendCoin(string label, int amount)
		{
			Tracker.Track("SpendCoin." + label, amount);
		}
	}
}
