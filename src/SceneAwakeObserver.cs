using System.Collections.Generic;
using UnityEngine;

namespace SRPG
{
	// Tells listeners about the next scene root that wakes (a loaded scene's root calls Invoke
	// from its Awake). Each listener hears one awake.
	public static class SceneAwakeObserver
	{
		public delegate void SceneEvent(GameObject sceneRoot);

		private static readonly List<SceneEvent> mListeners = new List<SceneEvent>();

		public static void AddListener(SceneEvent listener)
		{
			mListeners.Add(listener);
		}

		public static void Invoke(GameObject sceneRoot)
		{
			SceneEvent[] listeners = mListeners.ToArray();
			mListeners.Clear();
			foreach (SceneEvent listener in listeners)
				listener(sceneRoot);
		}
	}
}
