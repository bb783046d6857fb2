using System.Collections.Generic;
using System.Threading;

namespace SRPG
{
	// Fetches the assets marked by AssetManager.PrepareAssets. Every asset ships in Resources,
	// so a download only takes the marked paths off the list.
	public static class AssetDownloader
	{
		private static readonly List<string> mQueue = new List<string>();

		public static bool isDone
		{
			get { return mQueue.Count == 0; }
		}

		public static void Add(string path)
		{
			mQueue.Add(path);
		}

		public static void StartDownload(bool showProgress, bool retry, ThreadPriority priority)
		{
			mQueue.Clear();
		}
	}
}
