using UnityEngine;
using UnityEngine.SceneManagement;

namespace SRPG
{
	// Assets come from Resources (src/Resources) and scenes from the engine's scene loader.
	public static class AssetManager
	{
		// Marks an asset to be fetched before use; AssetDownloader fetches what is marked.
		public static void PrepareAssets(string path)
		{
			AssetDownloader.Add(path);
		}

		public static SceneRequest LoadSceneAsync(string name, bool additive)
		{
			return new SceneRequest(SceneManager.LoadSceneAsync(name, additive ? LoadSceneMode.Additive : LoadSceneMode.Single));
		}

		public static LoadRequest LoadAsync<T>(string path) where T : Object
		{
			return new LoadRequest(Resources.Load<T>(path));
		}

		// Nothing is held beyond what Resources keeps; one frame is yielded.
		public static object UnloadUnusedAssets()
		{
			return null;
		}
	}
}
