namespace SRPG
{
	/// <summary>Screen input lock; nothing locks it, so there is nothing to release.</summary>
	public static class SRPG_TouchInputModule
	{
		public static void UnlockInput(bool all)
		{
		}
	}
}
