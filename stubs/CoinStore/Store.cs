// Stand-in for the platform coin store (billing): every purchase is unpaid unless the host
// (a test) has set the next one paid with SetPaid.
namespace CoinStore
{
	public static class Store
	{
		private static int mPaidCoins;

		// The next purchase is paid and brings this many coins.
		public static void SetPaid(int coins)
		{
			mPaidCoins = coins;
		}

		// Returns the coins bought, 0 when unpaid.
		public static int Purchase()
		{
			int coins = mPaidCoins;
			mPaidCoins = 0;
			return coins;
		}
	}
}
