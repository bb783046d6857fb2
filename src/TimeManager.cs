/*
 * SetTimeScale writes scale to Unity's global Time.timeScale, which scales Time.deltaTime.
 */
using UnityEngine;

namespace SRPG
{
	public static class TimeManager
	{
		public enum TimeScaleGroups
		{
			Game,
		}

		public static void SetTimeScale(TimeScaleGroups group, float scale)
		{
			Time.timeScale = scale;
		}
	}
}
