using UnityEngine;

namespace SRPG
{
	/// <summary>A battle value shown on its object (the quest being played).</summary>
	public class GameParameter : MonoBehaviour
	{
		public string Value;

		public static void UpdateAll(GameObject root)
		{
			GameParameter[] parameters = root.GetComponentsInChildren<GameParameter>(true);
			for (int i = 0; i < parameters.Length; i++)
				parameters[i].Value = SceneBattle.Instance.Battle.GetQuest().iname;
		}
	}
}
