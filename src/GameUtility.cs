/*
 * Small helpers for settings, screen fades, scene loads and asset loads. A fade only counts time
 * down on one shared ScreenFader object that is kept across scene loads; IsScreenFading stays true
 * until that time runs out. FadeIn and FadeOut both just restart the count.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SRPG
{
	public static class GameUtility
	{
		// A switch kept in PlayerPrefs.
		public class ConfigBool
		{
			private string mKey;
			private bool mDefault;

			public ConfigBool(string key, bool defaultValue)
			{
				mKey = key;
				mDefault = defaultValue;
			}

			public bool Value
			{
				// Reads PlayerPrefs on each access: 0 means false and any other stored int means
				// true; with no key stored, the default applies.
				get { return PlayerPrefs.GetInt(mKey, mDefault ? 1 : 0) != 0; }
			}
		}

		// Counts a screen fade down in game time.
		private class ScreenFader : MonoBehaviour
		{
			public float Remaining;

			private void Update()
			{
				// Uses scaled game time, so a time scale of 0 stalls the fade.
				Remaining -= Time.deltaTime;
			}
		}

		public static readonly ConfigBool Config_UseAssetBundles = new ConfigBool("UseAssetBundles", false);

		private static ScreenFader mFader;

		public static bool IsScreenFading
		{
			get { return mFader != null && mFader.Remaining > 0f; }
		}

		public static void FadeIn(float time)
		{
			FadeOut(time);
		}

		public static void FadeOut(float time)
		{
			if (mFader == null)
			{
				GameObject go = new GameObject("ScreenFader");
				Object.DontDestroyOnLoad(go);
				mFader = go.AddComponent<ScreenFader>();
			}
			// A new fade replaces any time left: FadeOut(1) followed by FadeOut(0.2) ends after
			// 0.2 seconds.
			mFader.Remaining = time;
		}

		// The screen never dims, so there is no sleep setting to restore.
		public static void SetDefaultSleepSetting()
		{
		}

		public static void RequestScene(string name)
		{
			SceneManager.LoadSceneAsync(name, LoadSceneMode.Single);
		}

		public static void DestroyGameObject(GameObject obj)
		{
			Object.Destroy(obj);
		}

		public static LoadRequest LoadResourceAsyncChecked<T>(string path) where T : Object
		{
			return AssetManager.LoadAsync<T>(path);
		}

		public static void swap<T>(ref T a, ref T b)
		{
			T t = a;
			a = b;
			b = t;
		}
	}
}
