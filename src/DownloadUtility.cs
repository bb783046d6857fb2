namespace SRPG
{
	// Inventory and unit assets (models, voices) ship in Resources: nothing to mark for download.
	public static class DownloadUtility
	{
		public static void PrepareInventoryAssets()
		{
		}

		public static void DownloadUnit(Unit unit, bool battle)
		{
		}
	}
}
