/*
 * Fills in the room-owner side of the continue-or-retreat step after a multiplayer loss. Begin
 * copies the battle ID and seed into the base state's fields so that ExecContinue can restart the
 * battle with them later. OpenUI shows a coin confirmation only to the room owner, and its two
 * buttons just record the choice in GlobalVars.SelectedMultiPlayContinue. ExecContinue charges the
 * owner, resets the battle and hands control to State_WaitForLog, while Cancel marks the quest as
 * a retreat and goes to State_ExitQuest.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SRPG
{
	public partial class SceneBattle : Scene
	{
		/// <summary>
		/// After a multiplayer loss the room agrees to continue or retreat: the room owner is
		/// asked, the others follow its choice. The owner pays the continue.
		/// </summary>
		private class State_MultiPlayContinue : State_MultiPlayContinueBase
		{
			private GameObject mDialog;
			private bool mRoomOwner;

			public override void Begin(SceneBattle self)
			{
				this.BtlID = self.mBattle.BtlID;
				this.Seed = self.mBattle.Seed;
			}

			protected override void OpenUI(bool roomOwner)
			{
				this.mRoomOwner = roomOwner;
				if (roomOwner)
				{
					GameManager gm = GR.MonoSingleton<GameManager>.Instance;
					// The owner's unit selection starts as an empty list each time the dialog
					// opens.
					GlobalVars.SelectedMultiPlayerUnitIDs = new List<int>();
					this.mDialog = UIUtility.ConfirmBox(LocalizedText.Get("sys.CONFIRM_CONTINUE", new object[] { gm.Player.Coin, gm.MasterParam.FixParam.ContinueCoinCost }), null, this.OnContinue, this.OnRetreat, null, false, -1);
				}
			}

			protected override void CloseUI(bool roomOwner, bool decided)
			{
				if (this.mDialog != null)
				{
					Object.Destroy(this.mDialog);
				}
			}

			private void OnContinue(GameObject dialog)
			{
				GameManager gm = GR.MonoSingleton<GameManager>.Instance;
				// Choosing continue with too few coins is recorded as CANCEL; for example, 3 coins
				// against a cost of 5 gives CANCEL.
				bool enough = gm.Player.Coin >= gm.MasterParam.FixParam.ContinueCoinCost;
				GlobalVars.SelectedMultiPlayContinue = enough ? GlobalVars.EMultiPlayContinue.CONTINUE : GlobalVars.EMultiPlayContinue.CANCEL;
			}

			private void OnRetreat(GameObject dialog)
			{
				GlobalVars.SelectedMultiPlayContinue = GlobalVars.EMultiPlayContinue.CANCEL;
			}

			protected override void ExecContinue(List<int> units)
			{
				SceneBattle self = this.self;
				if (this.mRoomOwner)
				{
					GameManager gm = GR.MonoSingleton<GameManager>.Instance;
					gm.Player.DEBUG_CONSUME_COIN((int)gm.MasterParam.FixParam.ContinueCoinCost);
				}
				self.CloseBattleUI();
				// The start count goes back to zero before the battle restarts with the saved ID
				// and seed.
				self.mUnitStartCount = 0;
				self.mBattle.ContinueStart(this.BtlID, this.Seed);
				self.ShowLivingUnits();
				UnitQueue.Instance.Refresh(0);
				self.GotoState<State_WaitForLog>();
			}

			protected override void Cancel()
			{
				this.self.mBattle.SetQuestResult(BattleCore.QuestResult.Retreat);
				this.self.GotoState<State_ExitQuest>();
			}
		}
	}
}
