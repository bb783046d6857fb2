using UnityEngine;

namespace SRPG
{
	public partial class SceneBattle : Scene
	{
		/// <summary>
		/// Moving the current unit on the map; VirtualStickInput is the one way there is.
		/// </summary>
		public abstract class MoveInput
		{
			public SceneBattle SceneOwner { get; set; }

			public virtual bool IsBusy
			{
				get { return false; }
			}

			public virtual void Reset()
			{
			}

			public virtual void Start()
			{
			}

			public virtual void End()
			{
			}

			public virtual void Update()
			{
			}

			/// <summary>Attacks target from where the unit stands, unless it has acted.</summary>
			protected void SelectAttackTarget(Unit target)
			{
				Unit unit = this.SceneOwner.Battle.CurrentUnit;
				if (!unit.IsActed)
				{
					this.SceneOwner.OnSelectSkillTarget(target.x, target.y, unit.GetAttackSkill(), true);
				}
			}
		}

		/// <summary>
		/// The player's command for the current unit: it moves by the move input while the menu
		/// offers attack, skill, the grid event of its cell and the end of its turn. A command
		/// waits until the unit stands still.
		/// </summary>
		private class State_MapCommand : State<SceneBattle>
		{
			private MoveInput mMoveInput;
			private TacticsUnitController mController;
			private string mCommand;

			public override void Begin(SceneBattle self)
			{
				this.mController = self.FindUnitController(self.mBattle.CurrentUnit);
				self.mBattleUI.OnCommandSelectStart();
				// The gauges show the attack previews; a tap on a target's gauge attacks it.
				foreach (TacticsUnitController controller in self.mTacticsUnits)
				{
					controller.ShowHPGauge(!controller.Unit.IsDead && !IsJumping(controller.Unit));
				}
				this.mMoveInput = new VirtualStickInput();
				this.mMoveInput.SceneOwner = self;
				this.mMoveInput.Start();
			}

			public override void Update(SceneBattle self)
			{
				this.mMoveInput.Update();
				if (this.mCommand == null || this.mMoveInput.IsBusy || !this.mController.isIdle || !self.IsInState<State_MapCommand>())
				{
					return;
				}
				Unit unit = self.mBattle.CurrentUnit;
				string command = this.mCommand;
				this.mCommand = null;
				if (command == "EndTurn")
				{
					self.GotoState<State_InputDirection>();
				}
				else if (unit.IsActed)
				{
					Debug.Log(unit.UnitName + " has acted");
					self.mBattleUI.OnSkillSelectEnd();
					self.mBattleUI.OnCommandSelectStart();
				}
				else if (command == "Attack")
				{
					self.StepToNear(unit);
					self.GotoSelectTarget(unit.GetAttackSkill(), self.GotoMapCommand, self.OnSelectSkillTarget, null, true);
				}
				else if (command == "Skill")
				{
					self.StepToNear(unit);
					self.GotoState<State_SelectSkillV2>();
				}
				else if (self.IsGridEventCell(self.CalcCoord(this.mController.CenterPosition)))
				{
					self.GotoState<State_SelectGridEventV2>();
				}
				else
				{
					Debug.Log("no grid event here");
					self.mBattleUI.OnCommandSelectStart();
				}
			}

			public override void End(SceneBattle self)
			{
				this.mMoveInput.End();
				self.mBattleUI.OnCommandSelectEnd();
				self.HideAllHPGauges();
			}

			public void OnCommand(string command)
			{
				this.mCommand = command;
			}
		}

		private bool IsGridEventCell(IntVector2 cell)
		{
			return this.mBattle.CurrentMap.Events.Exists(e => e.x == cell.x && e.y == cell.y && e.trigger == EEventTrigger.ExecuteOnGrid);
		}

		/// <summary>The auto unit acts through the battle, then walks its route on the map.</summary>
		private class State_MapCommandAI : State<SceneBattle>
		{
			private TacticsUnitController mController;

			public override void Begin(SceneBattle self)
			{
				Unit unit = self.mBattle.CurrentUnit;
				this.mController = self.FindUnitController(unit);
				int x = unit.x;
				int y = unit.y;
				GridMap<int> walkable = self.CreateCurrentAccessMap();
				self.mBattle.ExecuteAI();
				if (this.mController != null && (unit.x != x || unit.y != y))
				{
					Vector3[] path = self.FindPath(x, y, unit.x, unit.y, unit.DisableMoveGridHeight, walkable);
					if (path != null)
					{
						this.mController.StartMove(path, -1f);
					}
					else
					{
						this.mController.transform.position = self.CalcGridCenter(unit.x, unit.y);
					}
				}
			}

			public override void Update(SceneBattle self)
			{
				if (this.mController != null && !this.mController.isIdle)
				{
					self.SetCameraTarget(this.mController.transform.position);
					return;
				}
				if (!self.IsCameraMoving)
				{
					self.GotoState<State_WaitForLog>();
				}
			}
		}

		/// <summary>
		/// Choosing the target of a skill: its range is shown from the unit's cell; a tap on a cell
		/// in range (on a unit it may target, for a skill without an area) accepts, a tap outside
		/// the range or Back cancels.
		/// </summary>
		private class State_SelectTargetV2 : State<SceneBattle>
		{
			private GridMap<bool> mRange;

			public override void Begin(SceneBattle self)
			{
				Unit unit = self.mBattle.CurrentUnit;
				IntVector2 cell = self.CalcCoord(self.FindUnitController(unit).CenterPosition);
				this.mRange = self.mBattle.CreateSelectGridMap(unit, cell.x, cell.y, self.mTargetSelectorParam.Skill);
				self.mTacticsSceneRoot.ShowGridLayer(1, this.mRange, GameSettings.Instance.Colors.AttackArea, true);
				self.mTouchController.OnClick += this.OnClick;
				self.mOnRequestStateChange = this.OnStateChange;
				self.mBattleUI.OnTargetSelectStart();
				Debug.Log("select target: " + self.mTargetSelectorParam.Skill.Name);
			}

			public override void End(SceneBattle self)
			{
				self.mTouchController.OnClick -= this.OnClick;
				self.mOnRequestStateChange = null;
				self.mTacticsSceneRoot.HideGridLayer(1);
				self.mBattleUI.OnTargetSelectEnd();
			}

			private void OnClick(Vector2 screenPosition)
			{
				IntVector2 cell = this.self.CalcClickedGrid(screenPosition);
				if (!this.mRange.isValid(cell.x, cell.y) || !this.mRange.get(cell.x, cell.y))
				{
					this.self.mTargetSelectorParam.OnCancel();
					return;
				}
				Unit unit = this.self.mBattle.CurrentUnit;
				SkillData skill = this.self.mTargetSelectorParam.Skill;
				IntVector2 own = this.self.CalcCoord(this.self.FindUnitController(unit).CenterPosition);
				Unit target = this.self.mBattle.Units.Find(u => (u == unit ? own == cell : (u.x == cell.x && u.y == cell.y)) && this.self.mBattle.CheckSkillTarget(unit, u, skill));
				if (target == null && skill.SkillParam.scope == 0)
				{
					return;
				}
				((SelectTargetPositionWithSkill)this.self.mTargetSelectorParam.OnAccept)(cell.x, cell.y, skill, target != null);
			}

			private void OnStateChange(StateTransitionTypes req)
			{
				if (req == StateTransitionTypes.Back)
				{
					this.self.mTargetSelectorParam.OnCancel();
				}
			}
		}
	}
}
