// Stands in for the game engine's runtime services: Time, Screen, Input, PlayerPrefs, Application, Debug.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		internal static double mTime;

		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float timeScale { get; set; }
		public static int frameCount { get; internal set; }
		public static float time { get { return (float)mTime; } }

		static Time() { timeScale = 1f; }
	}

	public static class Screen
	{
		static Screen() { width = 1280; height = 720; }

		// Set by the host.
		public static int width { get; set; }
		public static int height { get; set; }
	}

	// Pointer state set by EngineHost.SetPointer; the Down/Up edges are taken at the start of a frame.
	public static class Input
	{
		internal static Vector3 mPosition;
		internal static bool mPressed, mWasPressed, mDown, mUp;

		public static Vector3 mousePosition { get { return mPosition; } }
		/// <summary>
		/// Always 0 here, where Unity counts the touches on the screen. Only button 0 is tracked
		/// below, while Unity also reports buttons 1 and 2.
		/// </summary>
		public static int touchCount { get { return 0; } }
		public static bool GetMouseButton(int button) { return button == 0 && mPressed; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && mDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && mUp; }

		internal static void NewFrame()
		{
			mDown = mPressed && !mWasPressed;
			mUp = !mPressed && mWasPressed;
			mWasPressed = mPressed;
		}
	}

	// Kept in memory only.
	public static class PlayerPrefs
	{
		internal static Dictionary<string, object> mValues = new Dictionary<string, object>();

		static T Get<T>(string key, T defaultValue)
		{
			object v;
			return mValues.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
		}

		public static int GetInt(string key) { return Get(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static float GetFloat(string key) { return Get(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
		public static string GetString(string key) { return Get(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
		public static void SetInt(string key, int value) { mValues[key] = value; }
		public static void SetFloat(string key, float value) { mValues[key] = value; }
		public static void SetString(string key, string value) { mValues[key] = value; }
		public static bool HasKey(string key) { return mValues.ContainsKey(key); }
		public static void DeleteKey(string key) { mValues.Remove(key); }
		/// <summary>
		/// Does nothing here; Unity writes the stored values to disk.
		/// </summary>
		public static void Save() { }
	}

	public enum ThreadPriority
	{
		Low = 0,
		BelowNormal = 1,
		Normal = 2,
		High = 4
	}

	public static class Application
	{
		static Application() { backgroundLoadingPriority = ThreadPriority.Normal; targetFrameRate = -1; }

		/// <summary>
		/// Always true here, while in Unity it is false in the editor outside play mode.
		/// </summary>
		public static bool isPlaying { get { return true; } }
		public static int targetFrameRate { get; set; }
		public static ThreadPriority backgroundLoadingPriority { get; set; }

		public static string persistentDataPath
		{
			get
			{
				string p = Path.Combine(Path.GetTempPath(), "enginehost-data");
				Directory.CreateDirectory(p);
				return p;
			}
		}
	}

	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4
	}

	// Output goes to EngineHost.Log.
	public static class Debug
	{
		public static void Log(object message) { Write(LogType.Log, message); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception); }

		static void Write(LogType type, object message)
		{
			if (EngineHost.Log != null)
				EngineHost.Log(type, message == null ? "Null" : message.ToString());
		}
	}
}
