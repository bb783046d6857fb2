// Stands in for the game engine's scene loading. A scene is the placeholder file
// Resources/Scenes/<name>.json: {"root":"<object name>","components":["Namespace.Type", ...]}.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1
	}

	public struct Scene
	{
		internal string mName;

		public string name { get { return mName; } }
		public bool IsValid() { return mName != null; }
	}

	public static class SceneManager
	{
		sealed class Request
		{
			public AsyncOperation Op;
			public string Name;
			public string Json;
			public LoadSceneMode Mode;
		}

		static List<Request> sPending = new List<Request>();
		static Scene sActive;

		/// <summary>
		/// Before any Single load this scene has a null name and IsValid is false, whereas Unity
		/// always has a valid active scene.
		/// </summary>
		public static Scene GetActiveScene() { return sActive; }
		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadSceneAsync(sceneName, mode); }
		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }

		// Loads at the end of the frame; an async load holds at progress 0.9 while allowSceneActivation is false.
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			AsyncOperation op = new AsyncOperation();
			string path = Path.Combine(Resources.Root, "Scenes", sceneName + ".json");
			if (!File.Exists(path))
			{
				// The caller gets a finished operation here, where Unity's LoadSceneAsync returns
				// null for a scene not in the build.
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
				op.Finish();
				return op;
			}
			sPending.Add(new Request() { Op = op, Name = sceneName, Json = File.ReadAllText(path), Mode = mode });
			return op;
		}

		internal static void Process()
		{
			foreach (Request r in sPending.ToArray())
			{
				r.Op.mProgress = 0.9f;
				if (!r.Op.allowSceneActivation)
					continue;
				sPending.Remove(r);
				Build(r);
				r.Op.Finish();
			}
		}

		static void Build(Request r)
		{
			if (r.Mode == LoadSceneMode.Single)
			{
				foreach (GameObject go in EngineHost.mObjects.ToArray())
					if ((object)go.transform.parent == null && !go.mDontDestroy && !go.mDestroyed)
						Object.DestroyImmediate(go);
				sActive.mName = r.Name;
			}
			using (JsonDocument doc = JsonDocument.Parse(r.Json))
			{
				JsonElement e;
				GameObject root = new GameObject(doc.RootElement.TryGetProperty("root", out e) ? e.GetString() : r.Name);
				if (!doc.RootElement.TryGetProperty("components", out e))
					return;
				foreach (JsonElement c in e.EnumerateArray())
				{
					Type t = FindType(c.GetString());
					if (t == null)
						Debug.LogError("Scene '" + r.Name + "': no component type " + c.GetString());
					else
						root.AddComponent(t);
				}
			}
		}

		static Type FindType(string fullName)
		{
			foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(fullName);
				if (t != null)
					return t;
			}
			return Type.GetType(fullName + ", Assembly-CSharp");
		}

		internal static void Reset()
		{
			sPending.Clear();
			sActive = new Scene();
		}
	}
}
