/*
 * Player input states and free-movement control for a battle scene: choosing a facing direction,
 * choosing a skill, confirming a grid event, and steering the current unit with a virtual stick or
 * by clicks. Each state wires its handlers in Begin or Start and clears them in End, and its
 * OnStateChange turns any non-forward request into a return to the map command. VirtualStickInput
 * keeps a base cell and a target cell in cell units and advances them each Update from the
 * camera-relative stick vector. It also resends the unit's cell and move to the battle whenever
 * these change, and refreshes the attack-range grid and HP previews whenever the unit enters a new
 * cell.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using GR;

namespace SRPG
{
	public partial class SceneBattle : Scene
	{
		private partial class State_InputDirection : State<SceneBattle>
		{
			/// <summary>
			/// Picks the direction arrow whose screen projection lies nearest the click, within
			/// Screen.height / 5 pixels (integer division, so 1080 gives 216). The arrow's index is
			/// cast to EUnitDirection, so mArrows must be ordered like the enum. A click farther
			/// than that from every arrow is ignored.
			/// </summary>
			private void OnScreenClick(Vector2 position)
			{
				Camera main = Camera.main;
				float maxDistance = (float)(Screen.height / 5);
				int nearestIndex = -1;
				float nearestDistance = float.MaxValue;
				for (int i = 0; i < this.mArrows.Length; i++)
				{
					Vector2 screenPos = main.WorldToScreenPoint(this.mArrows[i].transform.position);
					float magnitude = (screenPos - position).magnitude;
					if (magnitude < maxDistance && magnitude < nearestDistance)
					{
						nearestDistance = magnitude;
						nearestIndex = i;
					}
				}
				if (nearestIndex != -1)
				{
					// Clears any grid highlight before the choice is committed.
					if (SGHighlightObject.Instance() != null)
					{
						SGHighlightObject.Instance().GridSelected(-1, -1);
					}
					this.SelectDirection((EUnitDirection)nearestIndex);
				}
			}

			/// <summary>
			/// Commits a facing: applies the pending move, shows the arrow pressed, and plays a
			/// sound. In multiplayer it sends the end of input and flushes before CommandWait runs
			/// locally, then waits for the battle log.
			/// </summary>
			private void SelectDirection(EUnitDirection dir)
			{
				this.self.ApplyUnitMovement(false);
				this.mArrows[(int)dir].State = DirectionArrow.ArrowStates.Press;
				GR.MonoSingleton<MySound>.Instance.PlaySEOneShot("SE_0003", 0f);
				this.mSelectedDirection = (int)dir;
				this.self.mBattleUI.OnInputDirectionEnd();
				if (this.self.Battle.IsMultiPlay)
				{
					this.self.SendInputUnitEnd(this.self.Battle.CurrentUnit, dir);
					this.self.SendInputFlush();
				}
				this.self.mBattle.CommandWait(dir);
				this.self.GotoState_WaitSignal<SceneBattle.State_WaitForLog>();
			}

			/// <summary>
			/// Any request other than Forward closes the direction UI and returns to the map
			/// command; Forward is ignored here.
			/// </summary>
			private void OnStateChange(SceneBattle.StateTransitionTypes req)
			{
				if (req != SceneBattle.StateTransitionTypes.Forward)
				{
					this.self.mBattleUI.OnInputDirectionEnd();
					this.self.GotoMapCommand();
				}
			}
		}

		/// <summary>
		/// Skill choice state: recentres the camera, snaps the unit to a clean facing and listens
		/// to the skill window until a skill is picked or the state is left.
		/// </summary>
		private class State_SelectSkillV2 : State<SceneBattle>
		{
			private UnitAbilitySkillList mSkillList;

			public override void Begin(SceneBattle self)
			{
				self.InterpCameraTargetToCurrent();
				this.mSkillList = self.mBattleUI.SkillWindow;
				Unit currentUnit = self.mBattle.CurrentUnit;
				TacticsUnitController tacticsUnitController = self.FindUnitController(currentUnit);
				// Rounds the controller's current rotation to a unit direction and writes it back,
				// so the model faces exactly one of the enum directions.
				EUnitDirection dir = tacticsUnitController.CalcUnitDirectionFromRotation();
				tacticsUnitController.transform.rotation = SRPG_Extensions.ToRotation(dir);
				self.mOnRequestStateChange = new SceneBattle.StateTransitionRequest(this.OnStateChange);
				// The skill window may be absent; then no selection callback is wired and only
				// state-change requests can leave.
				if (this.mSkillList != null)
				{
					this.mSkillList.OnSelectSkill = new UnitAbilitySkillList.SelectSkillEvent(this.OnSelectSkill);
				}
				self.StepToNear(currentUnit);
			}

			/// <summary>
			/// Clears both callbacks so a later click in the skill window or a late transition
			/// request cannot reach this state after it ends.
			/// </summary>
			public override void End(SceneBattle self)
			{
				self.mOnRequestStateChange = null;
				if (this.mSkillList != null)
				{
					this.mSkillList.OnSelectSkill = null;
				}
			}

			/// <summary>
			/// Closes the skill window and moves to target selection, giving GotoSkillSelect and
			/// OnSelectSkillTarget as its callbacks.
			/// </summary>
			private void OnSelectSkill(SkillData skill)
			{
				this.self.mBattleUI.OnSkillSelectEnd();
				this.self.GotoSelectTarget(skill, new SceneBattle.SelectTargetCallback(this.self.GotoSkillSelect), new SceneBattle.SelectTargetPositionWithSkill(this.self.OnSelectSkillTarget), null, true);
			}

			/// <summary>
			/// Both branches close the skill window; only a non-forward request also returns to the
			/// map command.
			/// </summary>
			private void OnStateChange(SceneBattle.StateTransitionTypes req)
			{
				if (req != SceneBattle.StateTransitionTypes.Forward)
				{
					this.self.mBattleUI.OnSkillSelectEnd();
					this.self.GotoMapCommand();
				}
				else
				{
					this.self.mBattleUI.OnSkillSelectEnd();
				}
			}
		}

		/// <summary>
		/// Grid-event confirmation state: opens the grid-event UI and waits for a transition
		/// request.
		/// </summary>
		private class State_SelectGridEventV2 : State<SceneBattle>
		{
			public override void Begin(SceneBattle self)
			{
				self.InterpCameraTargetToCurrent();
				self.mBattleUI.OnGridEventSelectStart();
				self.mOnRequestStateChange = new SceneBattle.StateTransitionRequest(this.OnStateChange);
			}

			public override void End(SceneBattle self)
			{
				self.mOnRequestStateChange = null;
			}

			/// <summary>
			/// On Forward the pending move must apply first; if ApplyUnitMovement returns false
			/// nothing happens and the state stays. The grid event is sent to other players only
			/// when the trigger actually ran, but the log wait starts either way.
			/// </summary>
			private void OnStateChange(SceneBattle.StateTransitionTypes req)
			{
				if (req != SceneBattle.StateTransitionTypes.Forward)
				{
					this.self.mBattleUI.OnGridEventSelectEnd();
					this.self.GotoMapCommand();
				}
				else if (this.self.ApplyUnitMovement(false))
				{
					if (this.self.Battle.ExecuteEventTriggerOnGrid(this.self.Battle.CurrentUnit, EEventTrigger.ExecuteOnGrid, false))
					{
						this.self.SendInputGridEvent(this.self.Battle.CurrentUnit);
					}
					this.self.GotoState_WaitSignal<SceneBattle.State_WaitForLog>();
				}
			}
		}

		/// <summary>
		/// Plain holder of a world position, an integer priority and a vertical offset, all set by
		/// the constructor.
		/// </summary>
		private class PopupData
		{
			public int priority;

			public Vector3 position;

			public float yOffset;

			public PopupData(Vector3 position, int priority, float yOffset)
			{
				this.priority = priority;
				this.position = position;
				this.yOffset = yOffset;
			}
		}

		/// <summary>
		/// Moves the current unit by virtual stick or by tapping cells, one cell at a time in eight
		/// directions, and shows attack range and HP previews while the unit stands still.
		/// </summary>
		public class VirtualStickInput : SceneBattle.MoveInput
		{
			/// <summary>
			/// Stick magnitude and step length below this count as no movement.
			/// </summary>
			private const float STOP_RADIUS = 0.1f;

			private TacticsUnitController mController;

			/// <summary>
			/// Access map for the current unit; a negative value or a cell outside the map counts
			/// as blocked.
			/// </summary>
			private GridMap<int> mWalkableGrids;

			/// <summary>
			/// World centre of the starting cell, restored by Reset.
			/// </summary>
			private Vector3 mStart;

			private int mDestX;

			private int mDestY;

			/// <summary>
			/// Cell the unit is moving from, as cell index + 0.5; Update compares it directly with
			/// the unit's world x and z.
			/// </summary>
			private Vector2 mBasePos = Vector2.zero;

			/// <summary>
			/// Adjacent cell the stick is aiming at, in the same units as mBasePos.
			/// </summary>
			private Vector2 mTargetPos = Vector2.zero;

			private bool mTargetSet;

			private bool mMoveStarted;

			private bool mClickedOK;

			/// <summary>
			/// Countdown after the stick is released before the unit steps to the centre of mDestX,
			/// mDestY.
			/// </summary>
			private float mGridSnapTime;

			private bool mJumping;

			private bool mHasInput;

			private int mCurrentX;

			private int mCurrentY;

			/// <summary>
			/// Cells the attack skill can reach from mCurrentX, mCurrentY; null until
			/// RecalcAttackTargets first succeeds.
			/// </summary>
			private GridMap<bool> mShateiGrid;

			private float mStopTime;

			/// <summary>
			/// True while the controller follows a path built from a tapped cell rather than stick
			/// input.
			/// </summary>
			private bool mRouteSet;

			/// <summary>
			/// Set once the unit faces its move direction, so later frames turn more slowly and run
			/// at full stick speed.
			/// </summary>
			private bool mFullAccel;

			private bool mHasDesiredRotation;

			private bool mGridSnapping;

			private Quaternion mDesiredRotation;

			private bool mUpdateShateiGrid;

			private bool mShateiVisible;

			/// <summary>
			/// Reports busy while the stick is held, a grid snap is running, the snap countdown has
			/// not gone negative, or a turn is still in progress.
			/// </summary>
			public override bool IsBusy
			{
				get
				{
					return this.mHasInput || this.mGridSnapping || this.mGridSnapTime >= 0f || this.mHasDesiredRotation;
				}
			}

			/// <summary>
			/// Puts the unit back on its starting cell centre, cancels its action and tells the
			/// battle the move ended.
			/// </summary>
			public override void Reset()
			{
				this.mController.transform.position = this.mStart;
				this.mController.CancelAction();
				this.SceneOwner.SetCameraTarget(this.mStart);
				this.SceneOwner.SendInputMoveEnd(this.SceneOwner.Battle.CurrentUnit, true);
				this.mMoveStarted = false;
			}

			/// <summary>
			/// Disables free camera panning, builds and shows the walkable grid, and sets base,
			/// target, destination and current cell to the unit's starting cell. It then subscribes
			/// to touch events; End removes the same handlers, so Start and End must be called in
			/// pairs.
			/// </summary>
			public override void Start()
			{
				this.SceneOwner.mAllowCameraTranslation = false;
				Unit currentUnit = this.SceneOwner.Battle.CurrentUnit;
				this.mController = this.SceneOwner.FindUnitController(currentUnit);
				this.mController.AutoUpdateRotation = false;
				this.SceneOwner.ShowUnitCursorOnCurrent();
				BattleMap currentMap = this.SceneOwner.Battle.CurrentMap;
				this.mWalkableGrids = this.SceneOwner.CreateCurrentAccessMap();
				this.mController.WalkableField = this.mWalkableGrids;
				this.SceneOwner.ShowWalkableGrids(this.mWalkableGrids, 0);
				IntVector2 startCell = this.SceneOwner.CalcCoord(this.mController.CenterPosition);
				Grid grid = currentMap[startCell.x, startCell.y];
				this.mStart = this.SceneOwner.CalcGridCenter(grid);
				this.mDestX = startCell.x;
				this.mDestY = startCell.y;
				this.mCurrentX = this.mDestX;
				this.mCurrentY = this.mDestY;
				// Cell centres use +0.5, so cell (3, 4) gives a base of (3.5, 4.5).
				this.mBasePos.x = startCell.x + 0.5f;
				this.mBasePos.y = startCell.y + 0.5f;
				this.mTargetPos = this.mBasePos;
				this.SceneOwner.SetMoveCamera();
				this.SceneOwner.SendInputMoveStart(this.SceneOwner.Battle.CurrentUnit);
				this.SceneOwner.mTouchController.OnClick += new TouchController.ClickEvent(this.OnClick);
				this.SceneOwner.mTouchController.OnDragDelegate += new TouchController.DragEvent(this.OnDrag);
				this.SceneOwner.mTouchController.OnDragEndDelegate += new TouchController.DragEvent(this.OnDragEnd);
				this.RecalcAttackTargets();
			}

			/// <summary>
			/// Undoes Start: unsubscribes, restores camera panning, resets every unit's HP gauge to
			/// normal with its visible HP as preview, and releases the walkable field.
			/// </summary>
			public override void End()
			{
				this.SceneOwner.mTouchController.OnClick -= new TouchController.ClickEvent(this.OnClick);
				this.SceneOwner.mTouchController.OnDragDelegate -= new TouchController.DragEvent(this.OnDrag);
				this.SceneOwner.mTouchController.OnDragEndDelegate -= new TouchController.DragEvent(this.OnDragEnd);
				this.SceneOwner.mAllowCameraTranslation = true;
				this.SceneOwner.mDisplayBlockedGridMarker = false;
				List<TacticsUnitController> controllers = this.SceneOwner.mTacticsUnits;
				for (int i = 0; i < controllers.Count; i++)
				{
					controllers[i].SetHPGaugeMode(TacticsUnitController.HPGaugeModes.Normal, null, null);
					controllers[i].SetHPChangeYosou(controllers[i].VisibleHPValue);
				}
				if (this.SceneOwner.Battle.EntryBattleMultiPlayTimeUp)
				{
					this.mController.AutoUpdateRotation = true;
				}
				this.mController.StopRunning();
				this.mController.WalkableField = null;
				this.mController.HideCursor(false);
				this.SceneOwner.mTacticsSceneRoot.HideGridLayer(0);
			}

			private void OnDrag()
			{
			}

			private void OnDragEnd()
			{
			}

			/// <summary>
			/// A tap first tries to select an attack target by its HP gauge, then falls back to
			/// pathing to the tapped cell. Taps are ignored once the multiplayer entry time is up.
			/// </summary>
			private void OnClick(Vector2 screenPos)
			{
				if (this.SceneOwner.Battle.EntryBattleMultiPlayTimeUp)
				{
					return;
				}
				Unit unit = this.mController.Unit;
				if (this.mShateiGrid != null)
				{
					RectTransform rectTransform = this.SceneOwner.mTouchController.transform as RectTransform;
					Vector2 localPos;
					// Converts the tap into the touch controller's local space and subtracts the
					// rect's min corner, so the point is measured from the lower-left corner like
					// the gauges' anchoredPosition.
					RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, screenPos, null, out localPos);
					localPos -= rectTransform.rect.position;
					Unit nearestTarget = null;
					float nearestDistance = float.MaxValue;
					SkillData attackSkill = unit.GetAttackSkill();
					for (int i = 0; i < this.SceneOwner.mTacticsUnits.Count; i++)
					{
						TacticsUnitController tacticsUnitController = this.SceneOwner.mTacticsUnits[i];
						if (!(tacticsUnitController == null))
						{
							Unit targetUnit = tacticsUnitController.Unit;
							if (targetUnit != null)
							{
								RectTransform hpGaugeTransform = tacticsUnitController.HPGaugeTransform;
								if (!(hpGaugeTransform == null) && hpGaugeTransform.gameObject.activeInHierarchy)
								{
									// Only units whose cell lies inside the attack grid, and which
									// the attack skill can target, are candidates; the closest
									// gauge within 80 units wins.
									if (this.mShateiGrid.isValid(targetUnit.x, targetUnit.y) && this.mShateiGrid.get(targetUnit.x, targetUnit.y))
									{
										if (this.SceneOwner.mBattle.CheckSkillTarget(unit, targetUnit, attackSkill))
										{
											float magnitude = (hpGaugeTransform.anchoredPosition - localPos).magnitude;
											if (magnitude < nearestDistance && magnitude < 80f)
											{
												nearestTarget = targetUnit;
												nearestDistance = magnitude;
											}
										}
									}
								}
							}
						}
					}
					if (nearestTarget != null)
					{
						this.SelectAttackTarget(nearestTarget);
						return;
					}
				}
				IntVector2 clickedCell = this.SceneOwner.CalcClickedGrid(screenPos);
				IntVector2 unitCell = this.SceneOwner.CalcCoord(this.mController.transform.position);
				// Tapping the unit's own cell, or tapping during a field action, does nothing.
				if (unitCell != clickedCell && !this.mController.IsPlayingFieldAction)
				{
					if (SGHighlightObject.Instance() != null)
					{
						// When a highlight object exists, a tap moves the unit only if it lands on
						// the highlighted cell; any other cell returns without moving.
						if (clickedCell != SGHighlightObject.Instance().highlightedGrid)
						{
							return;
						}
						SGHighlightObject.Instance().GridSelected(clickedCell.x, clickedCell.y);
					}
					Vector3[] path = this.SceneOwner.FindPath(unitCell.x, unitCell.y, clickedCell.x, clickedCell.y, unit.DisableMoveGridHeight, this.mWalkableGrids);
					if (path != null)
					{
						// The first path point is replaced by the unit's current centre so the
						// walk starts from where it stands, not from the cell centre.
						path[0] = this.mController.CenterPosition;
						this.mController.StartMove(path, -1f);
						// The attack overlay is hidden only when a route starts; retargeting an
						// active route leaves it as is.
						if (!this.mRouteSet)
						{
							this.HideShatei();
						}
						this.mRouteSet = true;
						this.mTargetSet = false;
						this.mGridSnapping = false;
						this.mDestX = clickedCell.x;
						this.mDestY = clickedCell.y;
					}
				}
			}

			/// <summary>
			/// Shows the blocked marker when the unit's centre is off the map or on a cell the
			/// battle rules it cannot move to.
			/// </summary>
			private void UpdateBlockMarker()
			{
				IntVector2 cell = this.SceneOwner.CalcCoord(this.mController.CenterPosition);
				Grid grid = this.SceneOwner.mBattle.CurrentMap[cell.x, cell.y];
				this.SceneOwner.mDisplayBlockedGridMarker = (grid == null || !this.SceneOwner.mBattle.CheckMove(this.mController.Unit, grid));
			}

			private bool IsGridBlocked(Vector2 co)
			{
				return this.IsGridBlocked(co.x, co.y);
			}

			/// <summary>
			/// Floors the position to a cell index, so 2.9 and 2.0 both test cell 2.
			/// </summary>
			private bool IsGridBlocked(float x, float y)
			{
				int gridX = Mathf.FloorToInt(x);
				int gridY = Mathf.FloorToInt(y);
				return !this.mWalkableGrids.isValid(gridX, gridY) || this.mWalkableGrids.get(gridX, gridY) < 0;
			}

			/// <summary>
			/// A step is allowed when the target cell is open and at least one of the two corner
			/// cells between them is open. For a straight step, from (2.5, 3.5) to (3.5, 3.5), the
			/// corners are the start and target cells themselves.
			/// </summary>
			private bool CanMoveToAdj(Vector2 from, Vector2 to)
			{
				return !this.IsGridBlocked(to) && (!this.IsGridBlocked(from.x, to.y) || !this.IsGridBlocked(to.x, from.y));
			}

			/// <summary>
			/// Stricter test: both corner cells must be open. Update uses it to decide whether a
			/// diagonal may be walked in a straight line.
			/// </summary>
			private bool CanMoveToAdjDirect(Vector2 from, Vector2 to)
			{
				return !this.IsGridBlocked(from.x, to.y) && !this.IsGridBlocked(to.x, from.y);
			}

			private bool GridEqualIn2D(Vector2 a, Vector2 b)
			{
				// Truncating int casts compare cell indices for the non-negative positions used
				// here.
				return (int)a.x == (int)b.x && (int)a.y == (int)b.y;
			}

			/// <summary>
			/// When the aimed cell is not reachable, tries nearby directions close to the stick
			/// direction; if none fits, the target collapses onto the base cell so the unit stays.
			/// </summary>
			private void AdjustTargetPos(ref Vector2 basePos, ref Vector2 targetPos, Vector2 inputDir, Vector2 unitPos)
			{
				if (this.CanMoveToAdj(basePos, targetPos))
				{
					return;
				}
				bool found = false;
				Vector3 forward = (targetPos - basePos).normalized;
				float progress = Vector3.Dot(forward, unitPos - basePos);
				// Only searches when the unit has not fallen more than 0.1 behind the base along
				// the aimed direction.
				if (progress >= -0.1f)
				{
					Vector2[] directions = new Vector2[]
					{
						new Vector2(-1f, 1f),
						new Vector2(0f, 1f),
						new Vector2(1f, 1f),
						new Vector2(1f, 0f),
						new Vector2(1f, -1f),
						new Vector2(0f, -1f),
						new Vector2(-1f, -1f),
						new Vector2(-1f, 0f)
					};
					float[] scores = new float[directions.Length];
					inputDir.Normalize();
					for (int i = 0; i < directions.Length; i++)
					{
						scores[i] = Vector2.Dot(directions[i].normalized, inputDir);
					}
					// Sorts the eight directions by their dot product with the stick, best first.
					for (int j = 0; j < directions.Length; j++)
					{
						for (int k = j + 1; k < directions.Length; k++)
						{
							if (scores[j] < scores[k])
							{
								GameUtility.swap<float>(ref scores[j], ref scores[k]);
								GameUtility.swap<Vector2>(ref directions[j], ref directions[k]);
							}
						}
					}
					Vector2 candidate = Vector2.zero;
					// Starts at index 1, skipping the best-aligned direction, and stops once
					// alignment drops below 0.5 (more than 60 degrees off). With the stick
					// pointing +x, the only candidates are (1, 1) and (1, -1), each scoring about
					// 0.707.
					for (int l = 1; l < directions.Length; l++)
					{
						if (scores[l] < 0.5f)
						{
							break;
						}
						candidate.x = basePos.x + directions[l].x;
						candidate.y = basePos.y + directions[l].y;
						if (this.CanMoveToAdj(this.mBasePos, candidate))
						{
							targetPos = candidate;
							found = true;
							break;
						}
					}
				}
				if (!found || !this.CanMoveToAdj(basePos, targetPos))
				{
					targetPos = basePos;
				}
			}

			/// <summary>
			/// Turns the stick vector into a map-plane vector using the camera's right and forward
			/// axes flattened to the ground, so pushing up moves away from the camera. Gives zero
			/// when there is no main camera or stick.
			/// </summary>
			private Vector2 Velocity
			{
				get
				{
					Camera main = Camera.main;
					VirtualStick2 virtualStick = this.SceneOwner.mBattleUI.VirtualStick;
					if (main != null && virtualStick != null)
					{
						Transform transform = main.transform;
						Vector3 forward = transform.forward;
						Vector3 right = transform.right;
						forward.y = 0f;
						forward.Normalize();
						right.y = 0f;
						right.Normalize();
						Vector2 velocity = virtualStick.Velocity;
						return new Vector2(right.x * velocity.x + forward.x * velocity.y, right.z * velocity.x + forward.z * velocity.y);
					}
					return Vector2.zero;
				}
			}

			private void SyncCameraPosition()
			{
				Vector3 position = this.mController.transform.position;
				this.SceneOwner.SetCameraTarget(position.x, position.z);
			}

			/// <summary>
			/// Per-frame driver. It waits for a grid snap, leaves when OK was clicked, and pauses
			/// during camera moves and field actions. It then either follows a tapped route or
			/// turns the stick into a cell step, rotates and runs the unit, and refreshes attack
			/// previews when the cell changes.
			/// </summary>
			public override void Update()
			{
				if (this.mGridSnapping)
				{
					this.SyncCameraPosition();
					if (!this.mController.isIdle)
					{
						return;
					}
					this.UpdateBlockMarker();
					this.mGridSnapping = false;
				}
				if (this.mClickedOK)
				{
					this.SceneOwner.GotoState_WaitSignal<SceneBattle.State_WaitForLog>();
					return;
				}
				if (this.SceneOwner.IsCameraMoving)
				{
					return;
				}
				if (this.mController.IsPlayingFieldAction)
				{
					this.SyncCameraPosition();
					return;
				}
				// After a field action ends, the new position is sent once on the first idle
				// frame.
				if (this.mJumping)
				{
					this.mJumping = false;
					this.SceneOwner.SendInputMove(this.SceneOwner.Battle.CurrentUnit, this.mController);
				}
				Transform transform = this.mController.transform;
				Vector3 position = this.mController.CenterPosition;
				bool moved = false;
				Vector2 unitPos2D = new Vector2(position.x, position.z);
				// Once the unit enters the target cell, that cell becomes the new base and
				// destination, and its coordinates are sent.
				if (this.mTargetSet && this.GridEqualIn2D(unitPos2D, this.mTargetPos))
				{
					this.mBasePos = this.mTargetPos;
					this.mDestX = Mathf.FloorToInt(this.mBasePos.x);
					this.mDestY = Mathf.FloorToInt(this.mBasePos.y);
					this.SceneOwner.SendInputGridXY(this.SceneOwner.Battle.CurrentUnit, this.mDestX, this.mDestY, this.SceneOwner.Battle.CurrentUnit.Direction);
				}
				Vector2 velocity = this.Velocity;
				if (this.mRouteSet)
				{
					this.SyncCameraPosition();
					// A tapped route ends when the controller stops or when the stick is pushed
					// past STOP_RADIUS outside a field action. Base and destination are then
					// re-centred on the cell the unit stands in.
					if (!this.mController.isMoving || (this.Velocity.magnitude >= STOP_RADIUS && !this.mController.IsPlayingFieldAction))
					{
						this.mRouteSet = false;
						this.mTargetSet = false;
						this.mGridSnapping = false;
						this.mController.StopRunning();
						IntVector2 standingCell = this.SceneOwner.CalcCoord(this.mController.CenterPosition);
						this.mDestX = standingCell.x;
						this.mDestY = standingCell.y;
						this.mBasePos.x = this.mDestX + 0.5f;
						this.mBasePos.y = this.mDestY + 0.5f;
					}
					this.UpdateBlockMarker();
					IntVector2 currentCell = this.SceneOwner.CalcCoord(this.mController.CenterPosition);
					this.SceneOwner.SendInputGridXY(this.SceneOwner.Battle.CurrentUnit, currentCell.x, currentCell.y, this.SceneOwner.Battle.CurrentUnit.Direction);
					this.SceneOwner.SendInputMove(this.SceneOwner.Battle.CurrentUnit, this.mController);
					return;
				}
				else if (velocity.sqrMagnitude > 0f)
				{
					if (!this.mMoveStarted)
					{
						this.mMoveStarted = true;
					}
					// Snaps the stick angle to the nearest multiple of 45 degrees. A stick at 16.7
					// degrees gives floor(39.2 / 45) * 45 = 0, so the step is (1, 0). One at -170
					// gives -180, so the step is (-1, 0), because the sine near zero is dropped by
					// the 0.0001 test.
					float angle = Mathf.Atan2(velocity.y, velocity.x) * 57.29578f;
					angle = Mathf.Floor((angle + 22.5f) / 45f) * 45f;
					float cos = Mathf.Cos(angle * Mathf.Deg2Rad);
					float sin = Mathf.Sin(angle * Mathf.Deg2Rad);
					float stepX = Mathf.Abs(cos) >= 0.0001f ? Mathf.Sign(cos) : 0f;
					float stepY = Mathf.Abs(sin) >= 0.0001f ? Mathf.Sign(sin) : 0f;
					this.mTargetPos.x = this.mBasePos.x + stepX;
					this.mTargetPos.y = this.mBasePos.y + stepY;
					this.AdjustTargetPos(ref this.mBasePos, ref this.mTargetPos, velocity, unitPos2D);
					Vector3 lookDirection = new Vector3(velocity.x, 0f, velocity.y);
					this.mDesiredRotation = Quaternion.LookRotation(lookDirection);
					this.mHasDesiredRotation = true;
					this.mTargetSet = true;
					// Every frame with input restarts the snap countdown, so snapping starts only
					// after the stick has been released for the configured delay.
					this.mGridSnapTime = GameSettings.Instance.Quest.GridSnapDelay;
					this.mHasInput = true;
				}
				else
				{
					this.mFullAccel = false;
					this.mTargetSet = false;
					this.mHasInput = false;
					this.mController.StopRunning();
					// The countdown runs only after the turn toward the last stick direction has
					// finished; at zero the unit steps to the destination cell centre.
					if (this.mGridSnapTime >= 0f && !this.mHasDesiredRotation)
					{
						this.mGridSnapTime -= Time.deltaTime;
						if (this.mGridSnapTime <= 0f)
						{
							Grid grid = this.SceneOwner.mBattle.CurrentMap[this.mDestX, this.mDestY];
							this.mController.StepTo(this.SceneOwner.CalcGridCenter(grid));
							this.mGridSnapping = true;
						}
					}
				}
				Vector3 moveDir = Vector3.zero;
				if (this.mTargetSet)
				{
					// When both corners are open the unit walks straight at the target. Otherwise
					// it moves along a single axis, so it does not clip a blocked corner cell.
					if (this.CanMoveToAdjDirect(this.mBasePos, this.mTargetPos))
					{
						moveDir = this.mTargetPos - unitPos2D;
					}
					else if (this.IsGridBlocked(unitPos2D.x, this.mTargetPos.y))
					{
						moveDir.x = this.mTargetPos.x - unitPos2D.x;
					}
					else if (this.IsGridBlocked(this.mTargetPos.x, unitPos2D.y))
					{
						moveDir.y = this.mTargetPos.y - unitPos2D.y;
					}
					else
					{
						moveDir = this.mTargetPos - unitPos2D;
					}
					// Ignores leftover steps shorter than STOP_RADIUS, so the unit does not jitter
					// at the cell centre.
					if (moveDir.magnitude < STOP_RADIUS)
					{
						moveDir = Vector2.zero;
					}
				}
				bool hasMoveDir = moveDir.sqrMagnitude > 0f;
				if (this.mHasDesiredRotation || hasMoveDir)
				{
					Quaternion to;
					if (hasMoveDir)
					{
						to = Quaternion.LookRotation(new Vector3(moveDir.x, 0f, moveDir.y));
					}
					else
					{
						to = this.mDesiredRotation;
					}
					GameSettings instance = GameSettings.Instance;
					float magnitude = velocity.magnitude;
					float speedRate = 0f;
					// Before full acceleration, speed scales with how well the unit faces the
					// move: 7.5 degrees off gives 1 - 7.5 / 15 = 0.5 of the stick magnitude, and
					// 15 degrees or more gives zero.
					if (this.mFullAccel)
					{
						speedRate = magnitude;
						this.mController.transform.rotation = Quaternion.Slerp(this.mController.transform.rotation, to, Time.deltaTime * 5f);
					}
					else
					{
						this.mController.transform.rotation = Quaternion.Slerp(this.mController.transform.rotation, to, Time.deltaTime * 10f);
						float angleDiff = Quaternion.Angle(to, this.mController.transform.rotation);
						if (magnitude > STOP_RADIUS)
						{
							if (angleDiff < 1f)
							{
								this.mFullAccel = true;
								speedRate = magnitude;
							}
							else
							{
								float maxAngle = 15f;
								float accel = Mathf.Clamp01(1f - angleDiff / maxAngle);
								speedRate = magnitude * accel;
							}
						}
						if (angleDiff < 1f)
						{
							this.mController.transform.rotation = to;
							this.mHasDesiredRotation = false;
						}
					}
					if (speedRate > 0f && hasMoveDir)
					{
						this.mController.StartRunning();
						// Mathf.Lerp clamps the rate, so stick magnitudes above 1 still run at the
						// configured maximum speed.
						float speed = Mathf.Lerp(instance.Quest.MapRunSpeedMin, instance.Quest.MapRunSpeedMax, speedRate);
						Vector3 moveDelta = new Vector3(moveDir.x, 0f, moveDir.y).normalized * speed;
						// If the step triggers a field action, the destination becomes the
						// action's landing cell and normal movement stops until it finishes; the
						// unit is not moved directly this frame.
						if (this.mController.TriggerFieldAction(moveDelta, false))
						{
							Vector2 fieldActionPoint = this.mController.FieldActionPoint;
							this.mDestX = Mathf.FloorToInt(fieldActionPoint.x);
							this.mDestY = Mathf.FloorToInt(fieldActionPoint.y);
							this.mHasDesiredRotation = false;
							this.mTargetSet = false;
							this.mJumping = true;
							this.SceneOwner.SendInputGridXY(this.SceneOwner.Battle.CurrentUnit, this.mDestX, this.mDestY, this.SceneOwner.Battle.CurrentUnit.Direction);
						}
						else
						{
							position += moveDelta * Time.deltaTime;
							moved = true;
						}
					}
					this.SceneOwner.SendInputMove(this.SceneOwner.Battle.CurrentUnit, this.mController);
				}
				// Crossing into a new cell rebuilds the attack grid and HP previews for that cell.
				IntVector2 currentCoord = this.SceneOwner.CalcCoord(position);
				if (currentCoord.x != this.mCurrentX || currentCoord.y != this.mCurrentY)
				{
					this.mCurrentX = currentCoord.x;
					this.mCurrentY = currentCoord.y;
					this.RecalcAttackTargets();
				}
				if (moved)
				{
					transform.position = position;
					this.UpdateBlockMarker();
					this.mStopTime = 0f;
					this.HideShatei();
				}
				else
				{
					this.mStopTime += Time.deltaTime;
					// The range overlay and skill cast display return only after 0.3 seconds
					// still, with the snap done and the controller idle, and only if the grid
					// changed or is hidden.
					if (this.mStopTime > 0.3f && (this.mUpdateShateiGrid || !this.mShateiVisible) && this.mGridSnapTime <= 0f && this.mController.isIdle)
					{
						this.mUpdateShateiGrid = false;
						if (this.mShateiGrid != null)
						{
							this.SceneOwner.mTacticsSceneRoot.ShowGridLayer(1, this.mShateiGrid, GameSettings.Instance.Colors.AttackArea, true);
						}
						this.mShateiVisible = true;
						this.SceneOwner.ShowCastSkill();
					}
				}
				this.SyncCameraPosition();
			}

			private void HideShatei()
			{
				this.SceneOwner.mTacticsSceneRoot.HideGridLayer(1);
				this.mShateiVisible = false;
				this.SceneOwner.HideCastSkill(false);
			}

			/// <summary>
			/// Builds the attack grid from mCurrentX, mCurrentY and previews damage on every unit
			/// the attack would hit. If the unit cannot attack, it returns early and leaves the
			/// previous grid and previews unchanged.
			/// </summary>
			private void RecalcAttackTargets()
			{
				Unit unit = this.mController.Unit;
				if (!unit.IsEnableAttackCondition(false))
				{
					return;
				}
				SkillData attackSkill = unit.GetAttackSkill();
				this.mUpdateShateiGrid = true;
				this.mShateiGrid = this.SceneOwner.Battle.CreateSelectGridMap(unit, this.mCurrentX, this.mCurrentY, attackSkill);
				// Counts target entries across all aimed units, so a unit hit from several aim
				// points adds more than once.
				this.SceneOwner.mNumHotTargets = 0;
				List<Unit> units = this.SceneOwner.mBattle.Units;
				for (int i = 0; i < units.Count; i++)
				{
					TacticsUnitController tacticsUnitController = this.SceneOwner.FindUnitController(units[i]);
					if (!(tacticsUnitController == null))
					{
						if (this.mShateiGrid.isValid(units[i].x, units[i].y) && this.mShateiGrid.get(units[i].x, units[i].y) && this.SceneOwner.mBattle.CheckSkillTarget(unit, units[i], attackSkill))
						{
							BattleCore.CommandResult commandResult = this.SceneOwner.mBattle.GetCommandResult(unit, this.mCurrentX, this.mCurrentY, units[i].x, units[i].y, attackSkill);
							if (commandResult != null && commandResult.targets != null && commandResult.targets.Count > 0)
							{
								bool selfTargeted = false;
								for (int j = 0; j < commandResult.targets.Count; j++)
								{
									Unit targetUnit = commandResult.targets[j].unit;
									TacticsUnitController targetController = this.SceneOwner.FindUnitController(targetUnit);
									if (!(targetController == null))
									{
										// The preview HP is the current HP minus the predicted
										// damage; 120 HP taking 45 shows 75.
										targetController.SetHPChangeYosou((int)targetUnit.CurrentStatus.param.hp - commandResult.targets[j].hp_damage);
										targetController.SetHPGaugeMode(TacticsUnitController.HPGaugeModes.Attack, attackSkill, unit);
										this.SceneOwner.mNumHotTargets++;
										if (tacticsUnitController == targetController)
										{
											selfTargeted = true;
										}
									}
								}
								// If the aimed unit itself is not among the hit targets, its gauge
								// is reset to normal.
								if (!selfTargeted)
								{
									tacticsUnitController.SetHPGaugeMode(TacticsUnitController.HPGaugeModes.Normal, null, null);
									tacticsUnitController.SetHPChangeYosou(tacticsUnitController.VisibleHPValue);
								}
							}
						}
						else
						{
							tacticsUnitController.SetHPGaugeMode(TacticsUnitController.HPGaugeModes.Normal, null, null);
							tacticsUnitController.SetHPChangeYosou(tacticsUnitController.VisibleHPValue);
						}
					}
				}
			}
		}
	}
}
