namespace SRPG
{
	public static class ProgressWindow
	{
		private static float mLoadProgress;

		public static void SetLoadProgress(float t)
		{
			mLoadProgress = t;
		}
	}
}
