/*
 * Replays another player's unit on this client from the multiplayer inputs it receives. RecvInput
 * turns each received packet into one MultiPlayInput per nonzero command and queues it in mRecv,
 * tagged with a running packet number. Begin, once per unit turn, drops stale entries and aligns
 * the replay state with the unit's grid cell. Update then runs each frame while commands are being
 * chosen: it paces each packet's commands over SEND_TURN_SEC, steers the controller toward
 * mTargetPos3D and mTargetRot, and snaps it onto the grid. End undoes Begin's controller changes,
 * and IsMoveCompleted holds back battle, grid-event and end commands until the model has settled
 * on the expected cell.
 */
using System;
using GR;
using UnityEngine;
using UnityEngine.UI;

namespace SRPG
{
	public partial class SceneBattle : Scene
	{
		private partial class MultiPlayerUnit
		{
			/// <summary>
			/// Returns true when replay is inactive. Otherwise it returns true only when the grid
			/// snap is DONE, no run animation is playing, and the controller's position lies in
			/// cell (x, y). Update treats false as "not yet" and leaves the command queued for the
			/// next frame.
			/// </summary>
			public bool IsMoveCompleted(SceneBattle self, int x, int y, TacticsUnitController controller)
			{
				if (this.mBegin == false)
					return true;

				if (this.mGridSnap != EGridSnap.DONE)
					return false;

				if (mIsRunning)
					return false;

				var curgrid = self.CalcCoord(controller.transform.position);
				if (curgrid.x != x || curgrid.y != y)
				{
					return false;
				}

				return true;
			}

			// マルチ用 data を受信してキューに入れる
			public void RecvInput(SceneBattle self, MultiPlayRecvData data)
			{
				// cnt is the length of the longest per-field array, and the loop visits that many
				// slots. Only slots with a nonzero command c make an input, and fields whose
				// arrays are shorter keep the MultiPlayInput defaults. Example: c has 3 entries
				// and gx has 5, so cnt is 5 and slots 3 and 4 are skipped because c has no entry
				// there.
				int cnt = 0;
				cnt = System.Math.Max(cnt, data.c == null ? 0 : data.c.Length);
				cnt = System.Math.Max(cnt, data.u == null ? 0 : data.u.Length);
				cnt = System.Math.Max(cnt, data.s == null ? 0 : data.s.Length);
				cnt = System.Math.Max(cnt, data.i == null ? 0 : data.i.Length);
				cnt = System.Math.Max(cnt, data.gx == null ? 0 : data.gx.Length);
				cnt = System.Math.Max(cnt, data.gy == null ? 0 : data.gy.Length);
				cnt = System.Math.Max(cnt, data.d == null ? 0 : data.d.Length);
				cnt = System.Math.Max(cnt, data.x == null ? 0 : data.x.Length);
				cnt = System.Math.Max(cnt, data.z == null ? 0 : data.z.Length);
				cnt = System.Math.Max(cnt, data.r == null ? 0 : data.r.Length);
				for (int i = 0; i < cnt; ++i)
				{
					if (data.c == null || i >= data.c.Length || data.c[i] == 0)
						continue;

					var input = new MultiPlayInput();
					input.b = data.b;
					// Every input from this packet gets the same t, the number of packets received
					// since Begin, so Update can replay one packet as one turn.
					input.t = this.mRecvTurnNum;
					input.c = (data.c == null || i >= data.c.Length) ? input.c : data.c[i];
					input.u = (data.u == null || i >= data.u.Length) ? input.u : data.u[i];
					input.s = (data.s == null || i >= data.s.Length) ? input.s : data.s[i];
					input.i = (data.i == null || i >= data.i.Length) ? input.i : data.i[i];
					input.gx = (data.gx == null || i >= data.gx.Length) ? input.gx : data.gx[i];
					input.gy = (data.gy == null || i >= data.gy.Length) ? input.gy : data.gy[i];
					input.ul = (data.ul == null || i >= data.ul.Length) ? input.ul : data.ul[i];
					input.d = (data.d == null || i >= data.d.Length) ? input.d : data.d[i];
					input.x = (data.x == null || i >= data.x.Length) ? input.x : data.x[i];
					input.z = (data.z == null || i >= data.z.Length) ? input.z : data.z[i];
					input.r = (data.r == null || i >= data.r.Length) ? input.r : data.r[i];

					// Inputs that fail IsValid are logged and dropped rather than queued.
					if (!input.IsValid(self))
					{
						DebugUtility.LogError("[PUN] illegal input recv.");
						continue;
					}

					if (input.c == (int)SceneBattle.EMultiPlayCommand.MOVE_END)
						self.MultiPlayLog("[PUN] recv MOVE_END");
					else if (input.c == (int)SceneBattle.EMultiPlayCommand.ENTRY_BATTLE)
						self.MultiPlayLog("[PUN] recv ENTRY_BATTLE");
					else if (input.c == (int)SceneBattle.EMultiPlayCommand.GRID_EVENT)
						self.MultiPlayLog("[PUN] recv GRID_EVENT");
					else if (input.c == (int)SceneBattle.EMultiPlayCommand.UNIT_END)
						self.MultiPlayLog("[PUN] recv UNIT_END");
					else if (input.c == (int)SceneBattle.EMultiPlayCommand.UNIT_TIME_LIMIT)
						self.MultiPlayLog("[PUN] recv TIME_LIMIT");

					mRecv.Add(input);
				}

				// Incremented once per packet, even when no input was queued from it.
				this.mRecvTurnNum++;
				self.MultiPlayLog("[PUN]RecvInput from unitID:" + UnitID + " " + this.mRecvTurnNum + " sq:" + data.sq + " b:" + data.b + "/" + self.UnitStartCountTotal);
			}

			public void Begin(SceneBattle self)
			{
				// Calling Begin again while active does nothing; only End clears mBegin.
				if (this.mBegin)
					return;

				this.mBegin = true;
				this.mRecvTurnNum = 0;
				this.mCurrentTurn = 0;
				this.mTurnSec = 0.0f;
				// A value of -1 means the current turn's commands have not been counted yet;
				// Update counts them on the first frame that has queued data.
				this.mTurnCmdNum = -1;
				this.mTurnCmdDoneNum = 0;

				// Discards queued inputs whose battle counter b is below the scene's unit-start
				// total, which are inputs left over from earlier unit turns.
				this.mRecv.RemoveAll(delegate (SceneBattle.MultiPlayInput r) {
					return r.b < self.mUnitStartCountTotal;
				});

				// The target is set before the controller check, so steering starts from the
				// unit's grid center.
				this.mTargetPos3D = self.CalcGridCenter(mUnit.x, mUnit.y);
				var controller = self.FindUnitController(mUnit);
				self.MultiPlayLog("[PUN]Begin MultiPlayer unitID: " + UnitID + " name:" + mUnit.UnitName + " ux:" + mUnit.x + " uy:" + mUnit.y + " dir:" + mUnit.Direction + " sx:" + mUnit.startX + " sy:" + mUnit.startY);

				// For a dead unit or one without a controller, the snap, run and walkable-field
				// setup is skipped; Update returns early for these units too.
				if (controller == null || this.mUnit.IsDead)
					return;

				this.mTargetRot = controller.transform.rotation;
				// With automatic rotation off, Update's own steering toward mTargetRot controls
				// the facing.
				controller.AutoUpdateRotation = false;
				this.mGridSnap = EGridSnap.DONE;
				this.mIsRunning = false;
				this.mStopTime = 0.0f;
				this.mGridX = this.mUnit.x;
				this.mGridY = this.mUnit.y;
				// The controller receives the current access map as its walkable field.
				controller.WalkableField = self.CreateCurrentAccessMap();

				if(self.Battle.IsMultiVersus == false)
					controller.ShowOwnerIndexUI(true);

				// A separate access map is kept in mMoveGrid so CheckMoveable can judge the final
				// cell on MOVE_END against the reach at Begin.
				this.mMoveGrid = self.CreateCurrentAccessMap();
			}

			public void End(SceneBattle self)
			{
				if (this.mBegin == false)
					return;
				this.mBegin = false;

				// Stops any run animation and puts the model back at the unit's grid center before
				// control is returned.
				var controller = self.FindUnitController(mUnit);
				if (controller != null)
				{
					if (mIsRunning)
					{
						this.mIsRunning = false;
						controller.StopRunning();
					}
					controller.transform.position = self.CalcGridCenter(mUnit.x, mUnit.y);
					controller.AutoUpdateRotation = true;
					controller.WalkableField = null;
					controller.ShowOwnerIndexUI(false);
				}
				self.MultiPlayLog("MultiPlayerEnd. ux:" + mUnit.x + " uy:" + mUnit.y + " gx:" + mGridX + " gy:" + mGridY);
			}

			/// <summary>
			/// Keeps the given x and z and takes the height from the center of the grid cell that
			/// contains that point, so route points follow each cell's height.
			/// </summary>
			private Vector3 GetPosition3D(SceneBattle self, float x, float z)
			{
				var pos = new Vector3(x, 0, z);
				var grid = self.CalcCoord(pos);
				pos.y = self.CalcGridCenter(grid.x, grid.y).y;

				return pos;
			}

			/// <summary>
			/// A cell counts as reachable when mMoveGrid holds a value of 0 or more there; with no
			/// map, every cell passes.
			/// </summary>
			private bool CheckMoveable(int x, int y)
			{
				if (mMoveGrid != null)
					return this.mMoveGrid.get(x, y) >= 0;
				else
					return true;
			}

			/// <summary>
			/// Per-frame driver. The order is: gate on the command-selection states, wait for a
			/// pending snap, wait out field actions, then either check for a disconnect (empty
			/// queue) or run the due commands, and finally steer and snap.
			/// </summary>
			public void Update(SceneBattle self)
			{
				if (this.mBegin == false)
					return;

				var controller = self.FindUnitController(this.mUnit);
				if (controller == null || this.mUnit.IsDead)
					return;

				// コマンド選択中以外は何も処理を走らせないようにする
				if (!self.IsInState<SceneBattle.State_MapCommandMultiPlay>()
				 && !self.IsInState<SceneBattle.State_MapCommandVersus>()
				 && !self.IsInState<SceneBattle.State_SelectTargetV2>())
					return;

				// Forced off every frame because the hand-off paths below switch it on; the
				// steering section runs only while it stays off.
				controller.AutoUpdateRotation = false;

				// グリッドにぴたっとあわせる
				if (this.mGridSnap == EGridSnap.ACTIVE)
				{
					// A snap started by StepTo is marked DONE only once the controller is idle,
					// and IsMoveCompleted requires DONE.
					if (!controller.isIdle)
						return;
					this.mGridSnap = EGridSnap.DONE;
				}

				if (controller.IsPlayingFieldAction)
					return;

				// The disconnect check runs only when nothing is queued and the model has settled
				// on mGridX/mGridY, so a move already in progress finishes first.
				if (this.mRecv.Count <= 0)
				{
					// 操作プレイヤーが切断された場合は自動戦闘に切り替える
					if (Owner != null && this.IsMoveCompleted(self, this.mGridX, this.mGridY, controller))
					{
						var photon = PunMonoSingleton<MyPhoton>.Instance;
						var playerlist = photon.GetRoomPlayerList();
						var player = playerlist.Find(p => p.playerID == Owner.PlayerID);
						// The owner counts as gone when missing from the room list, or when not
						// started and marked Disconnected. The unit is then set back on its own
						// cell and facing, and the scene returns to map command with the time-up
						// and auto-battle flags set.
						if (player == null || (!player.start && Owner.Disconnected))
						{
							this.mTargetPos3D = self.CalcGridCenter(this.mUnit.x, this.mUnit.y);
							controller.transform.position = this.mTargetPos3D;
							controller.CancelAction();
							this.mTargetRot = this.mUnit.Direction.ToRotation();
							controller.transform.rotation = this.mTargetRot;
							controller.AutoUpdateRotation = true;
							self.Battle.EntryBattleMultiPlayTimeUp = true;
							self.Battle.MultiPlayDisconnectAutoBattle = true;
							self.GotoMapCommand();
							DebugUtility.LogWarning("[PUN] detect player disconnected");
						}
					}
				}
				else if (Owner != null)	// 観戦者の場合何もしない
				{
					// データを TurnSec で進行させる
					this.mTurnSec += Time.deltaTime;

					// 現在のターンのコマンド数を数えておく
					if (this.mTurnCmdNum < 0)
					{
						// The head input's t selects the turn to play. mTurnCmdNum becomes the
						// number of consecutive queued inputs sharing that t; mCurrentTurn is
						// compared only for logging.
						this.mTurnCmdNum = 0;
						var cmdTurnNum = this.mRecv[0].t;
						// 送信ターン本来よりも大きい場合、通信エラーが起こっている
						if (cmdTurnNum > this.mCurrentTurn)
							DebugUtility.LogError("[PUN] illegal send turn:" + cmdTurnNum + " <> " + this.mCurrentTurn);
						// 受信が細切れで進行が遅れた場合
						else if (cmdTurnNum < this.mCurrentTurn)
							DebugUtility.LogWarning("[PUN] skip send turn:" + cmdTurnNum + " <> " + this.mCurrentTurn);
						// 同じターンのコマンド数を数える
						while (this.mTurnCmdNum < this.mRecv.Count)
						{
							var input = this.mRecv[this.mTurnCmdNum];
							if (input.t != cmdTurnNum)
								break;
							this.mTurnCmdNum++;
						}

						self.MultiPlayLog("[PUN] start send turn:" + cmdTurnNum + "/" + mCurrentTurn + " cmdNum:" + this.mTurnCmdNum + " recvTurnNum:" + this.mRecvTurnNum + " recvCount:" + this.mRecv.Count);
					}

					// 経過時間に応じた数のコマンドを実行する
					int dueCmdNum = System.Math.Min(this.mTurnCmdNum, (int)(this.mTurnSec * this.mTurnCmdNum / self.SEND_TURN_SEC)); // これだけ実行し切るまで時間を使う
					// dueCmdNum spreads the turn's commands evenly over SEND_TURN_SEC. With 4
					// commands, (int)(0.25*4) = 1 is due at a quarter of SEND_TURN_SEC, 2 at half,
					// and all 4 from SEND_TURN_SEC on. A slow frame runs several commands in one
					// pass to catch up.
					while (this.mTurnCmdDoneNum < dueCmdNum)
					{
						int wait_next_unit = 0;
						// Always works on the queue head. The head is removed only after its case
						// finishes, so a break leaves it in place for a retry on the next frame.
						var input = this.mRecv[0];
						if (input.c == (int)SceneBattle.EMultiPlayCommand.NOP)
						{ 
						}
						else if (input.c == (int)SceneBattle.EMultiPlayCommand.GRID_XY)
						{
							// Only records the destination cell and facing; the model moves by
							// ROUTE_POINT targets, and the final snap uses mGridX/mGridY.
							this.mGridX = input.gx;
							this.mGridY = input.gy;
							this.mDir = (EUnitDirection)input.d;
							self.MultiPlayLog("recv GRID_XY:" + this.mGridX + " " + this.mGridY);
						}
						else if (input.c == (int)SceneBattle.EMultiPlayCommand.POS_ROT)
						{ 
						}
						else if (input.c == (int)SceneBattle.EMultiPlayCommand.MOVE_END)
						{
							self.MultiPlayLog("recv MOVE_END:" + this.mGridX + " " + this.mGridY);
							if (this.mGridX != input.gx || this.mGridY != input.gy)
								DebugUtility.LogWarning("move pos not match gx:" + this.mGridX + " gy:" + this.mGridY + " tx:" + input.gx + " ty:" + input.gy);
							// Applies the move using the locally tracked cell; the input's gx/gy
							// are only logged when they differ. A cheat report follows if that
							// cell lies outside mMoveGrid.
							self.Battle.MoveMultiPlayer(mUnit, mGridX, mGridY, this.mDir);
							if(CheckMoveable(this.mGridX, this.mGridY) == false)
							{
								self.SendCheat(CHEAT_TYPE.MOVE, Owner.PlayerIndex);
							}
						}
						else if (input.c == (int)SceneBattle.EMultiPlayCommand.MOVE_CANCEL)
						{ 
							// Returns to the start cell and facing. The targets are copied from
							// the reset transform so the steering does not move the model again.
							this.mGridX = this.mUnit.startX;
							this.mGridY = this.mUnit.startY;
							this.mDir = this.mUnit.startDir;
							self.ResetMultiPlayerTransform(this.mUnit);
							this.mTargetPos3D = controller.transform.position;
							this.mTargetRot = controller.transform.rotation;
							this.mGridSnap = EGridSnap.DONE;
							self.MultiPlayLog("[PUN] recv MOVE_CANCEL (" + this.mGridX + "," + this.mGridY + ")" + this.mDir);
						}
						else if (input.c == (int)SceneBattle.EMultiPlayCommand.ROUTE_POINT)
						{
							// The new steering target comes from x and z, and the rotation is r
							// degrees around the vertical axis.
							this.mTargetPos3D = GetPosition3D(self, input.x, input.z);
							this.mTargetRot = Quaternion.AngleAxis(input.r, Vector3.up);
						}
						else if (input.c == (int)SceneBattle.EMultiPlayCommand.ENTRY_BATTLE)
						{
							// For ENTRY_BATTLE, d carries the battle command. Wait ends the unit's
							// map command directly and leaves wait_next_unit at 0, so the queue
							// keeps being processed.
							var btlcmd = (EBattleCommand)input.d;
							if (btlcmd == EBattleCommand.Wait)
							{
								self.Battle.MapCommandEnd(this.mUnit);
							}
							else
							{
								// A unit index outside AllUnits gives a null target.
								var target = (input.u < 0 || input.u >= self.Battle.AllUnits.Count) ? null : self.Battle.AllUnits[input.u];
								var skill = this.mUnit.GetSkillData(input.s);
								// A skill the unit cannot use is reported as an MP cheat, but the
								// command still goes ahead.
								if (skill != null && !this.mUnit.CheckEnableUseSkill(skill, true))
								{
									self.SendCheat(CHEAT_TYPE.MP, Owner.PlayerIndex);
								}
								var item = GameManager.Instance.Player.FindInventoryByItemID(input.i);
								int x = input.gx;
								int y = input.gy;
								bool a_flag = (input.ul != 0);

								// Breaking here consumes nothing, so the entry waits at the queue
								// head until the model has settled on the unit's cell.
								if (!this.IsMoveCompleted(self, this.mUnit.x, this.mUnit.y, controller))
								{
									self.MultiPlayLog("[PUN]waiting move completed for ENTRY_BATTLE... SNAP:" + mGridSnap + " RUN:" + mIsRunning + " ux:" + mUnit.x + " uy:" + mUnit.y);
									break;
								}
								if (skill != null)
								{
									// The target cell (gx, gy) must lie in the skill's selectable
									// grid from the unit's cell; otherwise a RANGE cheat is
									// reported and the battle is still entered.
									var map = self.Battle.CreateSelectGridMap(mUnit, mUnit.x, mUnit.y, skill);
									if (!map.get(x, y))
									{
										self.SendCheat(CHEAT_TYPE.RANGE, Owner.PlayerIndex);
									}
								}
								self.MultiPlayLog("[PUN]MultiPlayerUnit ENTRY_BATTLE");
								self.HideAllHPGauges();
								self.HideAllUnitOwnerIndex();
								self.Battle.EntryBattleMultiPlay(btlcmd, this.mUnit, target, skill, item, x, y, a_flag);
								// After the battle is entered, the replay state is re-synced to
								// the unit's cell and direction; wait_next_unit 1 switches to
								// State_WaitForLog once this input is removed.
								wait_next_unit = 1; // バトル終了待ち
								this.mDir = this.mUnit.Direction;
								this.mTargetRot = this.mDir.ToRotation();
								this.mGridX = mUnit.x;
								this.mGridY = mUnit.y;
								this.mTargetPos3D = self.CalcGridCenter(mGridX, mGridY);
							}
						}
						else if (input.c == (int)SceneBattle.EMultiPlayCommand.GRID_EVENT)
						{
							// A position mismatch is only logged here; the event still waits for
							// the model to settle.
							if (this.mGridX != input.gx || this.mGridY != input.gy)
								DebugUtility.LogWarning("GRID_EVENT move pos not match gx:" + this.mGridX + " gy:" + this.mGridY + " tx:" + input.gx + " ty:" + input.gy);
							if (!this.IsMoveCompleted(self, this.mUnit.x, this.mUnit.y, controller))
							{
								self.MultiPlayLog("[PUN]waiting move completed for GRID_EVENT...begin:" + mBegin + " run:" + mIsRunning + " snap:" + mGridSnap + " ux:" + mUnit.x + " uy:" + mUnit.y);
								break;
							}
							self.MultiPlayLog("[PUN]MultiPlayerUnit GRID_EVENT");
							self.Battle.ExecuteEventTriggerOnGrid(this.mUnit, EEventTrigger.ExecuteOnGrid, false);
							wait_next_unit = 1;
						}
						else if (input.c == (int)SceneBattle.EMultiPlayCommand.UNIT_END)
						{
							// On a mismatch the input is not consumed. The target moves to the
							// input's cell and the loop breaks, so later frames walk and snap the
							// model there, after which the cells match and the command runs.
							if (this.mGridX != input.gx || this.mGridY != input.gy)
							{
								DebugUtility.LogWarning("UNIT_END move pos not match gx:" + this.mGridX + " gy:" + this.mGridY + " tx:" + input.gx + " ty:" + input.gy);
								this.mGridX = input.gx;
								this.mGridY = input.gy;
								this.mTargetPos3D = self.CalcGridCenter(mGridX, mGridY);
								break;
							}
							if (!this.IsMoveCompleted(self, this.mUnit.x, this.mUnit.y, controller))
							{
								self.MultiPlayLog("[PUN]waiting move completed for UNIT_END...begin:" + mBegin + " run:" + mIsRunning + " snap:" + mGridSnap + " ux:" + mUnit.x + " uy:" + mUnit.y);
								break;
							}
							self.MultiPlayLog("[PUN]MultiPlayerUnit UNIT_END");
							// Ends the unit's turn facing d; wait_next_unit 1 then waits for the
							// log.
							self.Battle.CommandWait((EUnitDirection)input.d);
							wait_next_unit = 1;
						}
						else if (input.c == (int)SceneBattle.EMultiPlayCommand.UNIT_TIME_LIMIT)
						{
							if (this.mGridX != input.gx || this.mGridY != input.gy)
							{
								DebugUtility.LogWarning("UNIT_TIME_LIMIT move pos not match gx:" + this.mGridX + " gy:" + this.mGridY + " tx:" + input.gx + " ty:" + input.gy);
								this.mGridX = input.gx;
								this.mGridY = input.gy;
								this.mTargetPos3D = self.CalcGridCenter(mGridX, mGridY);
								break;
							}
							if (!this.IsMoveCompleted(self, this.mUnit.x, this.mUnit.y, controller))
							{
								self.MultiPlayLog("[PUN]waiting move completed for UNIT_TIME_LIMIT...begin:" + mBegin + " run:" + mIsRunning + " snap:" + mGridSnap + " ux:" + mUnit.x + " uy:" + mUnit.y);
								break;
							}
							// Sets the facing, and wait_next_unit 2 flags time-up and returns to
							// map command.
							this.mUnit.Direction = (EUnitDirection)input.d;
							wait_next_unit = 2;

							self.MultiPlayLog("[PUN]UnitTimeUp!");
						}
						else if (input.c == (int)SceneBattle.EMultiPlayCommand.UNIT_XYDIR)
						{
							// Writes position and facing straight into the unit and the replay
							// state without animation; the steering then carries the model there.
							this.mUnit.x = this.mGridX = input.gx;
							this.mUnit.y = this.mGridY = input.gy;
							this.mUnit.Direction = this.mDir = (EUnitDirection)input.d;
							self.MultiPlayLog("recv UNIT_XYDIR:" + this.mGridX + " " + this.mGridY + " " + this.mDir);
						}

						// Reached only when the case did not break, so the input is consumed and
						// counted.
						mRecv.RemoveAt(0);
						this.mTurnCmdDoneNum++;
						if (wait_next_unit == 1)
						{
							controller.AutoUpdateRotation = true;
							self.GotoState<SceneBattle.State_WaitForLog>();
							break; // バトル終了待ち
						}
						else if (wait_next_unit == 2)
						{
							controller.AutoUpdateRotation = true;
							self.Battle.EntryBattleMultiPlayTimeUp = true; // 時間切れでコマンドが決定するようになっていた
							self.GotoMapCommand();
							break;
						}
					} // while(this.mTurnCmdDoneNum < dueCmdNum)

					// 現在のターンのコマンドを実行完了したら次のターンに進める
					if (this.mTurnCmdDoneNum >= this.mTurnCmdNum)
					{
						// Every command of the turn has run, so the counters reset and the next
						// frame counts the following turn afresh.
						self.MultiPlayLog("[PUN] done send turn:" + mCurrentTurn + " cmdNum:" + this.mTurnCmdNum + " recvTurnNum:" + this.mRecvTurnNum + " recvCount:" + this.mRecv.Count);
						this.mCurrentTurn++;
						this.mTurnSec = 0.0f;
						this.mTurnCmdDoneNum = 0;
						this.mTurnCmdNum = -1;
					}
				}

				// Automatic rotation is on after a hand-off (battle, time-up, disconnect), and
				// then no steering is done.
				if (controller.AutoUpdateRotation)
					return;

				// 移動と回転のintpがほぼ停止しているか
				int stopTrigger = 2;
				// stopTrigger starts at 2 and drops by one when the horizontal distance is under
				// 0.01 and by one when the yaw gap is under 1 degree; at 0 the model counts as
				// stopped. rdist is wrapped into [-180, 180], so a yaw of 350 against a target of
				// 10 gives -20.
				var ldiff = this.mTargetPos3D - controller.transform.position;
				ldiff.y = 0;
				var ldist = ldiff.magnitude;
				var ceuler = controller.transform.eulerAngles;
				var rdist = ceuler.y - this.mTargetRot.eulerAngles.y;
				while (rdist < -180.0f) rdist += 360.0f;
				while (rdist > 180.0f) rdist -= 360.0f;
				if (ldist >= 0.01f)
				{
					// Any real movement sets the snap back to NOP, so a new snap is allowed once
					// this movement stops.
					this.mGridSnap = EGridSnap.NOP;
				}
				else
				{
					// Within the threshold, the model is placed exactly on the target.
					controller.transform.position = this.mTargetPos3D;
					ldist = 0;
					// 位置が止まる
					stopTrigger--;
				}
				if (System.Math.Abs(rdist) < 1.0f)
				{
					controller.transform.rotation = this.mTargetRot;
					rdist = 0;
					// 回転が止まる
					stopTrigger--;
				}

				if (stopTrigger <= 0)
				{
					// Stop time accumulates only while fully stopped and is capped at 1 second.
					mStopTime += Time.deltaTime;
					mStopTime = System.Math.Min(mStopTime, 1.0f);
				}
				else
				{
					// dist includes height. TriggerFieldAction gets the first chance to handle the
					// gap; if it does, the new target is the landing cell built from
					// FieldActionPoint x and y as world x and z.
					var dist = this.mTargetPos3D - controller.transform.position;
					if (controller.TriggerFieldAction(dist, false))
					{
						this.mIsRunning = false;
						this.mTargetPos3D = this.GetPosition3D(self, controller.FieldActionPoint.x, controller.FieldActionPoint.y);
						self.MultiPlayLog("start jump gx:" + mGridX + " gy:" + mGridY
							+ " tgt:(" + this.mTargetPos3D.x + "," + this.mTargetPos3D.y + "," + this.mTargetPos3D.z + ")"
							+ " pos:(" + controller.transform.position.x + "," + controller.transform.position.y + "," + controller.transform.position.z + ")");
					}
					else
					{
						// Moves by a fraction of the remaining gap, so motion slows as it closes
						// in; if speed times deltaTime is 0.1, each frame covers 10% of what is
						// left.
						controller.transform.position +=
							dist * GameSettings.Instance.Quest.MapRunSpeedMax * Time.deltaTime;

						if (ldist > 0.0f && !this.mIsRunning)
						{
							controller.StartRunning();
							this.mIsRunning = true;
						}
					}

					// Turns by up to 10*deltaTime of the remaining angle each frame, capped at the
					// full angle.
					controller.transform.rotation = Quaternion.Slerp(
						controller.transform.rotation, this.mTargetRot, Math.Min(1.0f, Time.deltaTime * 10.0f));

					// Any steering frame restarts the stop timer.
					mStopTime = 0.0f;
				}

				// 0.5秒くらい止まっているならモーションを止める
				if (mStopTime < 0.5f)
					return;
				// After half a second without motion, the run animation stops.
				if (mIsRunning)
				{
					controller.StopRunning();
					this.mIsRunning = false;
				}

				// すでに開始しているならキャンセル
				if (this.mGridSnap != EGridSnap.NOP)
				{
					// Snaps at most once per stop: ACTIVE or DONE means a snap has already
					// happened since the last movement.
					self.MultiPlayLog("skip snap gx:" + mGridX + " gy:" + mGridY
						+ " tgt:(" + this.mTargetPos3D.x + "," + this.mTargetPos3D.y + "," + this.mTargetPos3D.z + ")"
						+ " pos:(" + controller.transform.position.x + "," + controller.transform.position.y + "," + controller.transform.position.z + ")");
					return;
				}

				// Walks the model to the center of the tracked cell; Update waits for idle before
				// marking the snap DONE.
				this.mTargetPos3D = self.CalcGridCenter(mGridX, mGridY);
				controller.StepTo(this.mTargetPos3D);
				this.mGridSnap = EGridSnap.ACTIVE;
				self.MultiPlayLog("start snap gx:" + mGridX + " gy:" + mGridY
					+ " tgt:(" + this.mTargetPos3D.x + "," + this.mTargetPos3D.y + "," + this.mTargetPos3D.z + ")"
					+ " pos:(" + controller.transform.position.x + "," + controller.transform.position.y + "," + controller.transform.position.z + ")");
			}

			/// <summary>
			/// NOP means the model has moved since the last snap, ACTIVE means StepTo is under way,
			/// and DONE means settled; IsMoveCompleted needs DONE.
			/// </summary>
			private enum EGridSnap
			{
				NOP,
				ACTIVE,
				DONE,

				NUM,
			}
		}
	}
}
