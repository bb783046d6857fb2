using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace SRPG
{
	/// <summary>
	/// The receiving side of multiplayer: owners of the units, the room messages routed by
	/// header, the replay of other players' units and the local unit's time limit.
	/// </summary>
	public partial class SceneBattle : Scene
	{
		private const float UnitTimeLimitSec = 60f;

		// The inputs gathered in this time go out as one message, and a received message is
		// replayed over the same time.
		private readonly float SEND_TURN_SEC = 0.5f;

		private List<MultiPlayerUnit> mMultiPlayerUnits = new List<MultiPlayerUnit>();
		private float mSendTime;
		private float mUnitTime;
		private string mLastMultiPlayLog;
		private bool mJoinedRoom;

		/// <summary>
		/// Gives the units their owners: in versus the local player owns the player side and the
		/// other player the enemy side; in a multi quest the party goes round the started players
		/// by player index. Each unit another player owns gets its MultiPlayerUnit.
		/// </summary>
		private void InitMultiPlay()
		{
			if (!this.IsInRoom)
			{
				return;
			}
			this.mJoinedRoom = true;
			MyPhoton photon = PunMonoSingleton<MyPhoton>.Instance;
			List<JSON_MyPhotonPlayerParam> players = new List<JSON_MyPhotonPlayerParam>(photon.GetMyPlayersStarted());
			players.Sort((a, b) => a.playerIndex - b.playerIndex);
			JSON_MyPhotonPlayerParam rival = players.Find(p => p.playerIndex != photon.MyPlayerIndex);
			int next = 0;
			foreach (Unit unit in this.mBattle.AllUnits)
			{
				if (this.mBattle.IsMultiVersus)
				{
					unit.OwnerPlayerIndex = unit.Side == EUnitSide.Player ? photon.MyPlayerIndex : (rival != null ? rival.playerIndex : 0);
				}
				else if (unit.Side == EUnitSide.Player && players.Count > 0)
				{
					unit.OwnerPlayerIndex = players[next++ % players.Count].playerIndex;
				}
				JSON_MyPhotonPlayerParam owner = players.Find(p => p.playerIndex == unit.OwnerPlayerIndex);
				if (owner != null && owner.playerIndex != photon.MyPlayerIndex)
				{
					MultiPlayerUnit.PlayerOwner playerOwner = new MultiPlayerUnit.PlayerOwner();
					playerOwner.PlayerID = owner.playerID;
					playerOwner.PlayerIndex = owner.playerIndex;
					this.mMultiPlayerUnits.Add(new MultiPlayerUnit(unit, this.mBattle.AllUnits.IndexOf(unit), playerOwner));
				}
			}
		}

		/// <summary>Runs each frame before the state: receives, replays, sends and times the local unit.</summary>
		private void UpdateMultiPlay()
		{
			if (!this.mJoinedRoom)
			{
				return;
			}
			MyPhoton photon = PunMonoSingleton<MyPhoton>.Instance;
			if (!photon.IsMultiPlay)
			{
				if (!this.mExecDisconnected && !this.IsInState<State_Disconnected>())
				{
					DebugUtility.LogWarning("[PUN] disconnected");
					this.GotoState<State_Disconnected>();
					UIUtility.ConfirmBox(LocalizedText.Get("sys.DISCONNECTED"), null, this.OnDisconnectedOK, this.OnDisconnectedOK, null, false, -1);
				}
				return;
			}
			for (MyPhoton.MyEvent ev = photon.PopEvent(); ev != null; ev = photon.PopEvent())
			{
				MultiPlayRecvData data = JsonSerializer.Deserialize<MultiPlayRecvData>(ev.binary, MultiPlayJsonOptions);
				data.pid = ev.playerID;
				this.RecvRoomMessage(data);
			}
			List<MyPhoton.MyPlayer> players = photon.GetRoomPlayerList();
			foreach (MultiPlayerUnit mpu in this.mMultiPlayerUnits)
			{
				if (!players.Exists(p => p.playerID == mpu.Owner.PlayerID))
				{
					mpu.Owner.Disconnected = true;
				}
			}
			// Input of the current unit start goes to its unit once the unit replays; later
			// input waits, earlier input is dropped.
			while (this.mRecvBattle.Count > 0)
			{
				MultiPlayRecvData data = this.mRecvBattle[0];
				MultiPlayerUnit mpu = this.mMultiPlayerUnits.Find(m => m.UnitID == data.uid && m.Owner.PlayerID == data.pid);
				if (data.b > this.mUnitStartCountTotal || (data.b == this.mUnitStartCountTotal && mpu != null && !mpu.IsBegin))
				{
					break;
				}
				if (data.b < this.mUnitStartCountTotal || mpu == null)
				{
					DebugUtility.LogWarning("[PUN] drop input sq:" + data.sq + " uid:" + data.uid + " b:" + data.b + "/" + this.mUnitStartCountTotal);
				}
				else
				{
					mpu.RecvInput(this, data);
				}
				this.mRecvBattle.RemoveAt(0);
			}
			foreach (MultiPlayerUnit mpu in this.mMultiPlayerUnits)
			{
				mpu.Update(this);
			}
			this.mSendTime += Time.deltaTime;
			if (this.mSendTime >= this.SEND_TURN_SEC)
			{
				this.mSendTime = 0f;
				this.SendInputFlush();
			}
			this.UpdateUnitTimeLimit(photon);
		}

		// The local player's unit ends where it stands when its command takes too long.
		private void UpdateUnitTimeLimit(MyPhoton photon)
		{
			Unit unit = this.mBattle.CurrentUnit;
			if (unit == null || unit.OwnerPlayerIndex != photon.MyPlayerIndex || !(this.IsInState<State_MapCommand>() || this.IsInState<State_SelectSkillV2>()
				|| this.IsInState<State_SelectTargetV2>() || this.IsInState<State_SelectGridEventV2>() || this.IsInState<State_InputDirection>()))
			{
				return;
			}
			this.mUnitTime += Time.deltaTime;
			if (this.mUnitTime < UnitTimeLimitSec)
			{
				return;
			}
			this.mBattle.EntryBattleMultiPlayTimeUp = true;
			this.SendInput(EMultiPlayCommand.UNIT_TIME_LIMIT, unit.x, unit.y, (int)unit.Direction);
			this.SendInputFlush();
			this.GotoState<State_MapCommandMultiPlay>();
		}

		// The lost connection's box: the quest ends as a retreat and exits, the disconnect now expected.
		private void OnDisconnectedOK(GameObject dialog)
		{
			this.mExecDisconnected = true;
			this.mBattle.SetQuestResult(BattleCore.QuestResult.Retreat);
			this.GotoState<State_ExitQuest>();
		}

		private void RecvRoomMessage(MultiPlayRecvData data)
		{
			EMultiPlayRecvDataHeader header = (EMultiPlayRecvDataHeader)data.h;
			switch (header)
			{
				case EMultiPlayRecvDataHeader.INPUT:
					this.mRecvBattle.Add(data);
					break;
				case EMultiPlayRecvDataHeader.CONTINUE:
					this.mRecvContinue.Add(data);
					break;
				case EMultiPlayRecvDataHeader.CHECK:
					// Nothing compares the checks.
					break;
				case EMultiPlayRecvDataHeader.CHEAT_MOVE:
				case EMultiPlayRecvDataHeader.CHEAT_MP:
				case EMultiPlayRecvDataHeader.CHEAT_RANGE:
					DebugUtility.LogWarning("[PUN] " + header + " reported on player " + data.uid + " by player " + data.pid);
					break;
				default:
					this.MultiPlayLog("[PUN] recv " + header + " from player " + data.pid);
					break;
			}
		}

		// The replay logs the same line every frame while it waits; a line is shown once.
		private void MultiPlayLog(string line)
		{
			if (line != this.mLastMultiPlayLog)
			{
				DebugUtility.Log(line);
			}
			this.mLastMultiPlayLog = line;
		}

		/// <summary>Tells the room that the player with playerIndex broke a rule.</summary>
		private void SendCheat(CHEAT_TYPE type, int playerIndex)
		{
			DebugUtility.LogWarning("[PUN] cheat " + type + " by player " + playerIndex);
			if (this.IsInRoom)
			{
				this.SendRoomMessage(EMultiPlayRecvDataHeader.CHEAT_MOVE + (int)type, playerIndex, new List<MultiPlayInput>());
			}
		}

		// Back to where the unit started its action.
		private void ResetMultiPlayerTransform(Unit unit)
		{
			TacticsUnitController controller = this.FindUnitController(unit);
			if (controller != null)
			{
				controller.CancelAction();
				controller.transform.position = this.CalcGridCenter(unit.startX, unit.startY);
				controller.transform.rotation = unit.startDir.ToRotation();
			}
		}

		private void HideAllUnitOwnerIndex()
		{
			foreach (TacticsUnitController controller in this.mTacticsUnits)
			{
				controller.ShowOwnerIndexUI(false);
			}
		}

		// After a revive or continue the living units show again.
		private void ShowLivingUnits()
		{
			foreach (TacticsUnitController controller in this.mTacticsUnits)
			{
				if (!controller.Unit.IsDead && !IsJumping(controller.Unit))
				{
					controller.SetVisible(true);
					controller.ResetHPGauge();
				}
			}
		}
	}
}
