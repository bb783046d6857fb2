using UnityEngine;

namespace SRPG
{
	/// <summary>Marks the root of a skill scene.</summary>
	public class BattleSceneSettings : MonoBehaviour
	{
	}
}
