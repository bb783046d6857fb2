/*
 * Thin wrappers over Unity's Debug log; Assert only logs an error when the condition is false and
 * never throws.
 */
using UnityEngine;

namespace SRPG
{
	public static class DebugUtility
	{
		public static void Log(string s)
		{
			Debug.Log(s);
		}

		public static void LogWarning(string s)
		{
			Debug.LogWarning(s);
		}

		public static void LogError(string s)
		{
			Debug.LogError(s);
		}

		public static void Assert(bool condition, string message)
		{
			if (!condition)
				Debug.LogError("Assert: " + message);
		}
	}
}
