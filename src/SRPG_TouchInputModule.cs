namespace SRPG
{
	/// <summary>Screen input lock; TouchController ignores touches that start while it is locked.</summary>
	public static class SRPG_TouchInputModule
	{
		private static int mLockCount;

		public static bool IsLocked
		{
			get { return mLockCount > 0; }
		}

		public static void LockInput()
		{
			mLockCount++;
		}

		/// <summary>Releases one lock, or every lock when all is set.</summary>
		public static void UnlockInput(bool all)
		{
			mLockCount = all ? 0 : System.Math.Max(0, mLockCount - 1);
		}
	}
}
