using UnityEngine;

namespace SRPG
{
	/// <summary>
	/// Base of the game's scene scripts (SceneBattle).
	/// </summary>
	public class Scene : MonoBehaviour
	{
	}
}
