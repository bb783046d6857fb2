using CoinStore;

namespace SRPG
{
	public partial class GameManager
	{
		public delegate void BuyCoinEvent();

		// Offers to buy coins; OK buys them at the store: a paid purchase adds its coins and ends with
		// onEnd, an unpaid one ends with onCancel, as Cancel does.
		public void ConfirmBuyCoin(BuyCoinEvent onEnd, BuyCoinEvent onCancel)
		{
			UIUtility.ConfirmBox(LocalizedText.Get("sys.CONFIRM_BUY_COIN"), null, delegate
			{
				int coins = Store.Purchase();
				if (coins > 0)
				{
					this.Player.Coin += coins;
					onEnd();
				}
				else
				{
					onCancel();
				}
			}, delegate { onCancel(); }, null, false, -1);
		}
	}
}
