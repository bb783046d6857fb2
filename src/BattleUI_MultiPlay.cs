/*
 * Creates three multiplayer outcome views in Awake and shows one of them when the scene reports a
 * win, loss or retreat; no method here hides them again.
 */
using UnityEngine;

namespace SRPG
{
	/// <summary>Multiplayer result banners.</summary>
	public class BattleUI_MultiPlay : MonoBehaviour
	{
		private GameObject mWin;
		private GameObject mLose;
		private GameObject mRetreat;

		private void Awake()
		{
			this.mWin = UIUtility.CreateView(this.transform, "MultiQuestWin");
			this.mLose = UIUtility.CreateView(this.transform, "MultiQuestLose");
			this.mRetreat = UIUtility.CreateView(this.transform, "MultiQuestRetreat");
		}

		public void OnQuestWin()
		{
			UIUtility.ShowView(this.mWin, true);
		}

		public void OnQuestLose()
		{
			UIUtility.ShowView(this.mLose, true);
		}

		public void OnQuestRetreat()
		{
			UIUtility.ShowView(this.mRetreat, true);
		}
	}
}
