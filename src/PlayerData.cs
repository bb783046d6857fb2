/*
 * The player's saved state: coins, tutorial flags, party names, supports, items and multi friends,
 * with each list starting empty. An inventory lookup returns the first item with that iname, or
 * null.
 */
namespace SRPG
{
	using System.Collections.Generic;

	public class PlayerData
	{
		public int Coin;
		public long TutorialFlags;
		public List<string> Party = new List<string>();
		public List<SupportData> Supports = new List<SupportData>();
		public List<ItemData> Inventory = new List<ItemData>();
		public List<MultiFuid> MultiFuids = new List<MultiFuid>();

		public void DEBUG_CONSUME_COIN(int amount)
		{
			// No lower bound is applied, so coins can go negative.
			this.Coin -= amount;
		}

		public void IncrementChallengeMultiNum()
		{
		}

		public ItemData FindInventoryByItemID(string iname)
		{
			return this.Inventory.Find(item => item.iname == iname);
		}
	}
}
