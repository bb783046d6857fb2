using System.Threading;

namespace SRPG
{
	// Downloads a quest's assets in the background; off, since every asset ships in Resources.
	public class BackgroundDownloader
	{
		public static readonly BackgroundDownloader Instance = new BackgroundDownloader();

		public bool IsEnabled;

		public void StartBackgroundDownload(string questID)
		{
			if (IsEnabled)
				AssetDownloader.StartDownload(false, true, ThreadPriority.BelowNormal);
		}
	}
}
