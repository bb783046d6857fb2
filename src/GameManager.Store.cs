using CoinStore;

namespace SRPG
{
	public partial class GameManager
	{
		public delegate void BuyCoinEvent();

		// Buys coins at the store: a paid purchase adds its coins and ends with onEnd, an unpaid
		// one ends with onCancel.
		public void ConfirmBuyCoin(BuyCoinEvent onEnd, BuyCoinEvent onCancel)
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
		}
	}
}
