namespace SRPG
{
	// Sections of work (e.g. a scene change) that are in progress.
	public static class CriticalSection
	{
		private static CriticalSections mActive;

		public static bool IsActive
		{
			get { return mActive != 0; }
		}

		public static void Enter(CriticalSections section)
		{
			mActive |= section;
		}

		public static void Leave(CriticalSections section)
		{
			mActive &= ~section;
		}
	}
}
