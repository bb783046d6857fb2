namespace SRPG
{
	// Sections of work (e.g. a scene change) that are in progress.
	public static class CriticalSection
	{
		public static void Enter(CriticalSections section)
		{
		}

		public static void Leave(CriticalSections section)
		{
		}
	}
}
