using UnityEngine;

namespace SRPG
{
	public partial class SceneBattle : Scene
	{
		/// <summary>
		/// The chosen skill is announced, the camera goes to the user, and after a short wait
		/// (longer for a skill with its own scene) the battle carries it out.
		/// </summary>
		private partial class State_PrepareSkill : State<SceneBattle>
		{
			public override void Begin(SceneBattle self)
			{
				this.mLoadSplash = !string.IsNullOrEmpty(self.mSkill.SkillParam.SceneName);
				this.mWaitCount = this.mLoadSplash ? 1f : 0.5f;
				self.InterpCameraTargetToCurrent();
				Debug.Log("skill: " + self.mBattle.CurrentUnit.UnitName + " uses " + self.mSkill.Name + " on (" + self.mSkillTarget.x + ", " + self.mSkillTarget.y + ")");
			}

			public override void Update(SceneBattle self)
			{
				this.mWaitCount -= Time.deltaTime;
				if (this.mWaitCount > 0f || self.IsCameraMoving)
				{
					return;
				}
				Unit unit = self.mBattle.CurrentUnit;
				if (unit.Side == EUnitSide.Player)
				{
					self.mLastPlayerSideUseSkillUnit = unit;
				}
				EBattleCommand command = self.mSkill == unit.GetAttackSkill() ? EBattleCommand.Attack : EBattleCommand.Skill;
				self.mBattle.EntryBattle(command, unit, self.mSkill, null, self.mSkillTarget.x, self.mSkillTarget.y);
				self.SendInputEntryBattle(command, unit, self.mSkill, self.mSkillTarget.x, self.mSkillTarget.y);
				self.GotoState<State_WaitForLog>();
			}
		}
	}
}
