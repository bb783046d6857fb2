/*
 * Runs the room-wide agreement on whether and how a multiplayer battle continues. On the first
 * Update it resets the global choice, picks the oldest player as room owner and opens the subclass
 * UI. The owner broadcasts its own choice as a CONTINUE message, while others broadcast a copy of
 * the owner's request once it arrives; requests received for the current unit-start count are
 * pooled alongside them. When every started player has a request and all match in flag, units,
 * seed and battle ID, the UI closes and ExecContinue or Cancel runs. A mismatch, or an owner who
 * has left while the pool is empty, restarts the round.
 */
using System.Collections.Generic;
using System.Linq;

namespace SRPG
{
	public partial class SceneBattle : Scene
	{
		/// <summary>
		/// マルチプレイ継続選択状態の基底クラス
		/// </summary>
		private class State_MultiPlayContinueBase : State<SceneBattle>
		{
			/// <summary>
			/// One player's decision. units starts empty, so the comparison with SequenceEqual
			/// works when no units were sent.
			/// </summary>
			protected class MultiPlayContinueRequest
			{
				public int playerID;
				public bool flag;
				public long btlid;
				public int seed;
				public List<int> units = new List<int>();
			}
			private bool mInitFlag = false;
			private List<MultiPlayContinueRequest> mReqPool = new List<MultiPlayContinueRequest>();
			private int mRoomOwnerPlayerID = 0;

			public int Seed { get; set; }
			public long BtlID { get; set; }

			/// <summary>
			/// Sends one message per unit, or a single unitless message when the list is empty,
			/// each carrying seed and battle ID as strings; the flag goes in the header as 1 or 0.
			/// Returns null without sending when there is no local player.
			/// </summary>
			private MultiPlayContinueRequest SendMultiPlayContinueRequest(SceneBattle self, bool flag, List<int> units, int seed, long btlid)
			{
				var photon = PunMonoSingleton<MyPhoton>.Instance;
				var player = photon.GetMyPlayer();
				if (player == null)
					return null;

				var messages = new List<SceneBattle.MultiPlayInput>();
				if(units == null || units.Count <= 0)
				{
					var message = new SceneBattle.MultiPlayInput();
					message.s = seed.ToString();
					message.i = btlid.ToString();
					messages.Add(message);
				}
				else
				{
					for (int i = 0; i < units.Count; ++i)
					{
						var message = new SceneBattle.MultiPlayInput();
						message.s = seed.ToString();
						message.i = btlid.ToString();
						message.u = units[i];
						messages.Add(message);
					}
				}
				var sendmsg = self.CreateMultiPlayInputList(SceneBattle.EMultiPlayRecvDataHeader.CONTINUE, flag ? 1 : 0, messages);
				photon.SendRoomMessage(true, sendmsg, MyPhoton.SEND_TYPE.Normal);
				var ret = new MultiPlayContinueRequest();
				ret.playerID = player.playerID;
				ret.flag = flag;
				// With null units, ret keeps its empty list.
				if (units != null)
					ret.units = units;
				ret.seed = seed;
				ret.btlid = btlid;
				// Pooling the own request lets the agreement check below include this player.
				this.mReqPool.Add(ret);
				return ret;
			}
			public override void Update(SceneBattle self)
			{
				var photon = PunMonoSingleton<MyPhoton>.Instance;
				var me = photon.GetMyPlayer();
				var playerlist = photon.GetRoomPlayerList();
				var startplayerlist = photon.GetMyPlayersStarted();
				// Missing player lists, local player or UI end the state through Cancel.
				if (me == null || playerlist == null || startplayerlist == null || self.mBattleUI_MultiPlay == null)
				{
					Cancel();
					return;
				}

				if (!mInitFlag)
				{
					// 初期化
					GlobalVars.SelectedMultiPlayContinue = GlobalVars.EMultiPlayContinue.PENDING;
					GlobalVars.SelectedMultiPlayerUnitIDs = null;
					this.mReqPool.Clear();

					// 部屋主の決定
					this.mRoomOwnerPlayerID = photon.GetOldestPlayer();

					// UI表示
					OpenUI(this.mRoomOwnerPlayerID == me.playerID);

					mInitFlag = true;
				}

				// 選択結果の受信
				while (self.mRecvContinue.Count > 0)
				{
					// A message with a later unit-start count stops the drain and stays queued; an
					// earlier one is discarded. A matching CONTINUE message replaces that player's
					// pooled request.
					var recv = self.mRecvContinue[0];
					if (recv.b > self.UnitStartCountTotal)
					{
						DebugUtility.LogWarning("[PUN] new turn data. sq:" + recv.sq + " h:" + ((SceneBattle.EMultiPlayRecvDataHeader)recv.h) + " b:" + recv.b + "/" + self.UnitStartCountTotal
							+ " test:"+ self.mRecvBattle.FindIndex(r=> r.b < recv.b));
						break;
					}
					else if (recv.b < self.UnitStartCountTotal)
					{
						DebugUtility.LogWarning("[PUN] old turn data. sq:" + recv.sq + " h:" + ((SceneBattle.EMultiPlayRecvDataHeader)recv.h) + " b:" + recv.b + "/" + self.UnitStartCountTotal);
					}
					else if (recv.h == (byte)SceneBattle.EMultiPlayRecvDataHeader.CONTINUE)
					{
						this.mReqPool.RemoveAll(r => r.playerID == recv.pid);
						var continueInfo = new MultiPlayContinueRequest();
						continueInfo.playerID = recv.pid;
						// Negative unit entries are skipped, so a unitless message gives an empty
						// list, the same as the sender's own request.
						continueInfo.flag = !(recv.uid == 0);
						if (recv.i != null && recv.i.Length > 0)
							long.TryParse(recv.i[0], out continueInfo.btlid);
						if (recv.s != null && recv.s.Length > 0)
							int.TryParse(recv.s[0], out continueInfo.seed);
						if (recv.u != null)
						{
							for (int i = 0; i < recv.u.Length; ++i)
							{
								if (recv.u[i] < 0)
									continue;
								continueInfo.units.Add(recv.u[i]);
							}
						}
						this.mReqPool.Add(continueInfo);
					}
					self.mRecvContinue.RemoveAt(0);
				}

				// 部屋主がいなくなった場合決定し直し
				if (this.mReqPool.Count == 0 && playerlist.Find(p => p.playerID == this.mRoomOwnerPlayerID) == null)
				{
					// Restarting makes the next Update pick the current oldest player as owner and
					// reopen the UI.
					this.mInitFlag = false;
					CloseUI(this.mRoomOwnerPlayerID == me.playerID, false);
					return;
				}

				// A pooled own request means this round has already been sent. Only the owner
				// decides; others copy the owner's request so every request should match.
				var ireq = this.mReqPool.Find(r => r.playerID == me.playerID);
				if(ireq != null)
				{
					// 実行済み
				}
				else if (me.playerID == this.mRoomOwnerPlayerID)
				{
					// 自分が部屋主の場合、決めたらリクエストに投げる
					if (GlobalVars.SelectedMultiPlayContinue == GlobalVars.EMultiPlayContinue.PENDING)
						return;

					// When present, the battle ID and seed come from MultiPlayBattleCont;
					// otherwise the earlier property values are kept.
					if (GlobalVars.MultiPlayBattleCont != null && GlobalVars.MultiPlayBattleCont.btlinfo != null)
					{
						this.BtlID = GlobalVars.MultiPlayBattleCont.btlid;
						this.Seed = GlobalVars.MultiPlayBattleCont.btlinfo.seed;
					}
					ireq = SendMultiPlayContinueRequest(self, GlobalVars.SelectedMultiPlayContinue == GlobalVars.EMultiPlayContinue.CONTINUE, GlobalVars.SelectedMultiPlayerUnitIDs, this.Seed, this.BtlID);
				}
				else
				{
					// 自分が部屋主でない場合、部屋主の決定を待つ
					var oldestpid = photon.GetOldestPlayer();
					var ownerreq = this.mReqPool.Find(r => r.playerID == oldestpid);
					if (ownerreq == null)
						return;

					// 部屋主の情報を利用して決める
					this.BtlID = ownerreq.btlid;
					this.Seed = ownerreq.seed;
					ireq = SendMultiPlayContinueRequest(self, ownerreq.flag, ownerreq.units, this.Seed, this.BtlID);
				}

				// 全プレイヤー分とも同じならOKにする
				foreach (var player in playerlist)
				{
					// Players that have not started are not waited for.
					if (!player.start)
						continue;
					if (this.mReqPool.Find(r => r.playerID == player.playerID) == null)
						return;
				}

				foreach (var r in this.mReqPool)
				{
					// Every pooled request must equal this client's own; any difference resets the
					// round for everyone.
					if (ireq.flag != r.flag
					 || !ireq.units.SequenceEqual(r.units)
					 || ireq.seed != r.seed
					 || ireq.btlid != r.btlid)
					{
						// 誰かが違うので全員決定し直し
						this.mInitFlag = false;
						CloseUI(this.mRoomOwnerPlayerID == me.playerID, false);
						return;
					}
				}

				// Agreement reached: a false flag retreats through Cancel, and otherwise
				// ExecContinue receives the agreed units before the check data is reset.
				CloseUI(this.mRoomOwnerPlayerID == me.playerID, true);
				if (!ireq.flag)	// 撤退した場合
				{
					Cancel();
					return;
				}

				// 継続
				ExecContinue(ireq.units);
				self.ResetCheckData();
			}

			//=====================================
			// 継承クラスでUIなどを自由に定義

			// 選択UI開始
			protected virtual void OpenUI(bool roomOwner) { }

			// 選択UI終了
			protected virtual void CloseUI(bool roomOwner, bool decided) { }

			// 継続ボタンを押した場合
			protected virtual void ExecContinue(List<int> units) { }

			// 撤退ボタンを押した場合
			protected virtual void Cancel() { }
		}
	}
}
