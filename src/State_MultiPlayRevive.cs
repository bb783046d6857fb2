using System.Collections.Generic;
using UnityEngine;

namespace SRPG
{
	public partial class SceneBattle : Scene
	{
		/// <summary>
		/// マルチプレイ生存ユニット復活選択状態
		/// At a multiplayer turn end the room agrees whether to revive the fallen party units:
		/// the room owner is asked, and with none fallen its choice is made at once so the turn
		/// goes on. A retreat ends the quest.
		/// </summary>
		private partial class State_MultiPlayRevive : State_MultiPlayContinueBase
		{
			private GameObject mDialog;

			protected override void OpenUI(bool roomOwner)
			{
				if (!roomOwner)
				{
					return;
				}
				List<int> fallen = new List<int>();
				foreach (Unit unit in this.self.mBattle.Player)
				{
					if (unit.IsDead)
					{
						fallen.Add(this.self.mBattle.AllUnits.IndexOf(unit));
					}
				}
				GlobalVars.SelectedMultiPlayerUnitIDs = new List<int>();
				if (fallen.Count == 0)
				{
					GlobalVars.SelectedMultiPlayContinue = GlobalVars.EMultiPlayContinue.CONTINUE;
					return;
				}
				this.mDialog = UIUtility.ConfirmBox(LocalizedText.Get("sys.CONFIRM_REVIVE", new object[] { fallen.Count }), null, delegate
				{
					GlobalVars.SelectedMultiPlayerUnitIDs = fallen;
					GlobalVars.SelectedMultiPlayContinue = GlobalVars.EMultiPlayContinue.CONTINUE;
				}, delegate
				{
					GlobalVars.SelectedMultiPlayContinue = GlobalVars.EMultiPlayContinue.CONTINUE;
				}, null, false, -1);
			}

			protected override void CloseUI(bool roomOwner, bool decided)
			{
				if (this.mDialog != null)
				{
					Object.Destroy(this.mDialog);
				}
			}

			protected override void ExecContinue(List<int> units)
			{
				foreach (int id in units)
				{
					Unit unit = this.self.mBattle.AllUnits[id];
					unit.CurrentStatus.param.hp = unit.MaximumStatus.param.hp;
				}
				this.self.ShowLivingUnits();
				this.self.GotoState<State_WaitForLog>();
			}

			protected override void Cancel()
			{
				this.self.mBattle.SetQuestResult(BattleCore.QuestResult.Retreat);
				this.self.GotoState<State_WaitForLog>();
			}
		}
	}
}
