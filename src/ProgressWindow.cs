/*
 * Receives load progress as a fraction and does nothing with it.
 */
namespace SRPG
{
	public static class ProgressWindow
	{
		public static void SetLoadProgress(float t)
		{
		}
	}
}
