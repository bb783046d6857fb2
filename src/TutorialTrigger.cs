using UnityEngine;

namespace SRPG
{
	/// <summary>
	/// A tutorial step of a map scene: shown once, when a player unit ends its Turn-th turn.
	/// </summary>
	public class TutorialTrigger : MonoBehaviour
	{
		public int Turn = 1;

		private bool mTriggered;

		public void OnUnitEnd(Unit unit, int turnCount)
		{
			if (this.mTriggered || unit.Side != EUnitSide.Player || turnCount != this.Turn)
			{
				return;
			}
			this.mTriggered = true;
			Debug.Log("tutorial: " + this.name + " (" + unit.UnitName + ", turn " + turnCount + ")");
		}
	}
}
