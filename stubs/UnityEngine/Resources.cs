// Stands in for the game engine's asset loading: Resources (text files under <output>/Resources) and TextAsset.
using System;
using System.IO;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		string mText;

		public TextAsset() { mText = ""; }
		public TextAsset(string text) { mText = text; }

		public string text { get { return mText; } }
		public override string ToString() { return mText; }
	}

	public static class Resources
	{
		internal static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		// Finds <Root>/<path>.<any extension>: a TextAsset, or a ScriptableObject of the asked type filled
		// from the file's JSON. Nothing else exists here.
		public static Object Load(string path, Type systemTypeInstance)
		{
			bool data = typeof(ScriptableObject).IsAssignableFrom(systemTypeInstance) && !systemTypeInstance.IsAbstract;
			if (!data && !systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
				return null;
			string full = Path.Combine(Root, path);
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir))
				return null;
			string[] files = Directory.GetFiles(dir, Path.GetFileName(full) + ".*");
			if (files.Length == 0)
				return null;
			Array.Sort(files, StringComparer.Ordinal);
			string text = File.ReadAllText(files[0]);
			Object asset = new TextAsset(text);
			if (data)
			{
				asset = ScriptableObject.CreateInstance(systemTypeInstance);
				JsonUtility.FromJsonOverwrite(text, asset);
			}
			asset.name = Path.GetFileName(full);
			return asset;
		}

		public static void UnloadAsset(Object assetToUnload) { }

		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation op = new AsyncOperation();
			op.Finish();
			return op;
		}
	}
}
