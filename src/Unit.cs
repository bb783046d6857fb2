/*
 * Models one battle unit built from a UnitData and the master tables. The constructor resolves the
 * job, the attack skill and the abilities, builds the skill list, starts the status from the
 * unit's own data, and attaches the job's passive buffs and fail conditions. Jewels (Gems) live in
 * the mp field of the current status, and death, move, jump and skill use are read from that
 * status. UpdateBuffStatus later rebuilds both statuses from the unit's own status plus each buff,
 * counted by GetBuffCount from kills and neighbours in the battle.
 */
namespace SRPG
{
	using System;
	using System.Collections.Generic;
	using GR;

	public class Unit
	{
		private BattleCore mBattle;
		private MasterParam mMaster;
		/// <summary>
		/// Kept apart so CheckEnableUseSkill can recognise it by reference; BuildSkills puts this
		/// same instance first in BattleSkills.
		/// </summary>
		private SkillData mAttackSkill;
		/// <summary>
		/// Null until LoadBattleVoice runs, and PlayBattleVoice stays silent until then.
		/// </summary>
		private string mVoiceSheet;

		public UnitData UnitData;
		public JobData Job;
		public string UnitName;
		public int Lv;
		public int x;
		public int y;
		public int startX;
		public int startY;
		public EUnitDirection startDir;
		public EUnitDirection Direction;
		public EUnitSide Side;
		public EUnitType UnitType;
		public bool IsDestructable;
		public bool IsEntry = true;
		public bool IsSub;
		public bool IsMoved;
		public bool IsActed;
		public int KillCount;
		public int OwnerPlayerIndex;
		public int ChargeTime;
		public int CastTime;
		public int CastX;
		public int CastY;
		public SkillData CastSkill;
		public BaseStatus MaximumStatus;
		public BaseStatus CurrentStatus;
		public BattleAbilityList BattleAbilitys;
		public List<SkillData> BattleSkills = new List<SkillData>();
		public List<BuffAttachment> BuffAttachments = new List<BuffAttachment>();
		public List<CondAttachment> CondAttachments = new List<CondAttachment>();
		public UnitDrop Drop = new UnitDrop();

		public Unit(BattleCore battle, MasterParam master, UnitData data, EUnitSide side)
		{
			this.mBattle = battle;
			this.UnitData = data;
			this.Job = master.GetJob(data.job);
			this.UnitName = data.name;
			this.Lv = data.Lv;
			this.Side = side;
			this.mMaster = master;
			this.mAttackSkill = new SkillData(master.GetSkill(this.Job.atkskill));
			this.BattleAbilitys = new BattleAbilityList(this, this.Job.LearnAbilitys);
			// Reads mMaster, mAttackSkill and BattleAbilitys, so it must run after they are set
			// above.
			this.BuildSkills();
			// Status starts from the unit's data alone; the job buffs attached below change
			// nothing until UpdateBuffStatus runs.
			this.MaximumStatus = new BaseStatus(data.Status);
			foreach (string iname in this.Job.buffs)
			{
				BuffEffectParam buff = master.GetBuff(iname);
				this.BuffAttachments.Add(new BuffAttachment { user = this, Param = buff, CalcType = buff.CalcType, IsPassive = true, CheckTiming = EffectCheckTimings.Eternal, status = buff.status });
			}
			foreach (EUnitCondition condition in this.Job.conds)
			{
				this.CondAttachments.Add(new CondAttachment { user = this, CheckTarget = this, CondType = ConditionEffectTypes.FailCondition, Condition = condition, CheckTiming = EffectCheckTimings.Eternal, IsPassive = true });
			}
			this.CurrentStatus = new BaseStatus(this.MaximumStatus);
			// Gems writes into CurrentStatus, so that status must exist first; jewels start at
			// half of max mp, rounded down (mp 9 gives 4).
			this.Gems = this.MaximumStatus.param.mp / 2;
			this.Drop.items.AddRange(data.drops);
		}

		/// <summary>
		/// Jewels share the current status's mp field, so anything that replaces CurrentStatus must
		/// carry mp over, as UpdateBuffStatus does.
		/// </summary>
		public int Gems
		{
			get { return this.CurrentStatus.param.mp; }
			set { this.CurrentStatus.param.mp = value; }
		}

		public bool IsGimmick
		{
			get { return this.UnitType != EUnitType.Unit; }
		}

		public bool IsDead
		{
			// Any hp of 0 or below counts as dead.
			get { return this.CurrentStatus.param.hp <= 0; }
		}

		public int AutoJewel
		{
			get { return this.CurrentStatus[BattleBonus.AutoJewel]; }
		}

		// A step up or down by this much or more is blocked.
		public int DisableMoveGridHeight
		{
			// With jump 2 this is 3, so a step of 2 is allowed and a step of 3 or more is blocked.
			get { return this.GetMoveHeight() + 1; }
		}

		public int GetMoveCount()
		{
			// The debug flag lifts move, and jump below, to 99 whatever the status says.
			return BattleCore.DEBUG_MOVJMP_MAX ? 99 : this.CurrentStatus.param.mov;
		}

		public int GetMoveHeight()
		{
			return BattleCore.DEBUG_MOVJMP_MAX ? 99 : this.CurrentStatus.param.jmp;
		}

		public int GetBaseAvoidRate()
		{
			return this.Job.avoid;
		}

		public bool IsUnitCondition(EUnitCondition condition)
		{
			// Any attachment of the condition counts, except one of type DisableCondition.
			return this.CondAttachments.Exists(a => a.Condition == condition && a.CondType != ConditionEffectTypes.DisableCondition);
		}

		// An attachment replaces any other of its condition; a cure only clears them.
		public void SetCondAttachment(CondAttachment attachment)
		{
			this.CondAttachments.RemoveAll(a => a.Condition == attachment.Condition);
			// Example: setting a DisableCondition for Poison removes a FailCondition Poison and
			// keeps only itself, so IsUnitCondition(Poison) turns false while the attachment
			// stays.
			if (attachment.CondType != ConditionEffectTypes.CureCondition)
			{
				this.CondAttachments.Add(attachment);
			}
		}

		public bool IsUnitConditionDamage()
		{
			return this.IsUnitCondition(EUnitCondition.Poison);
		}

		// Counts living allies of user standing next to it.
		public int GetAllyUnitNum(Unit user)
		{
			// Distance 1 counts the four orthogonal neighbours and any unit on the same cell; a
			// diagonal unit is at distance 2 and is left out. Sides are compared with user's side,
			// not this unit's.
			return this.mBattle.Units.FindAll(u => u != user && u.Side == user.Side && !u.IsDead && Math.Abs(u.x - user.x) + Math.Abs(u.y - user.y) <= 1).Count;
		}

		public void LoadBattleVoice()
		{
			// A unit whose iname is abc plays cues named VO_abc_ followed by the name passed to
			// PlayBattleVoice.
			this.mVoiceSheet = "VO_" + this.UnitData.iname + "_";
		}

		public void PlayBattleVoice(string name)
		{
			if (this.mVoiceSheet != null)
			{
				MonoSingleton<MySound>.Instance.PlayVoice(this.mVoiceSheet + name);
			}
		}

		// The attack skill and the skills of the equipped abilities.
		public void BuildSkills()
		{
			// Clearing first lets BuildSkills be rerun without duplicates. The attack skill is
			// always entry 0, while ability skills get new SkillData objects on every run.
			this.BattleSkills.Clear();
			this.BattleSkills.Add(this.mAttackSkill);
			foreach (AbilityData ability in this.BattleAbilitys)
			{
				foreach (string skill in ability.skills)
				{
					this.BattleSkills.Add(new SkillData(this.mMaster.GetSkill(skill)));
				}
			}
		}

		// The unit's own status plus each buff as many times as it counts; current hp and jewels stay.
		public void UpdateBuffStatus()
		{
			// Starting from the unit's own status, not MaximumStatus, keeps buffs from piling up
			// over repeated calls.
			BaseStatus status = new BaseStatus(this.UnitData.Status);
			foreach (BuffAttachment buff in this.BuffAttachments)
			{
				for (int i = this.GetBuffCount(buff); i > 0; i--)
				{
					status.Add(buff.status);
				}
			}
			BaseStatus current = new BaseStatus(status);
			// Only hp and jewels carry over; the other current values start from the new maximum.
			current.param.hp = this.CurrentStatus.param.hp;
			current.param.mp = this.CurrentStatus.param.mp;
			this.MaximumStatus = status;
			this.CurrentStatus = current;
		}

		// As the unit inspector counts a buff: none before a kill (or with no ally near for a near-ally
		// buff), else min(kills, mAppMct) copies plus min(allies, mAppMct) - 1.
		private int GetBuffCount(BuffAttachment buff)
		{
			BuffEffectParam param = buff.Param;
			if (param == null)
			{
				// An attachment without a Param counts once.
				return 1;
			}
			int stack = 0;
			if (param.mAppType == EAppType.AllKillCount || param.mAppType == EAppType.SelfKillCount)
			{
				int kills = param.mAppType == EAppType.AllKillCount ? this.mBattle.GetDeadCountEnemy() : this.KillCount;
				if (kills == 0)
				{
					return 0;
				}
				// Example: 3 kills with mAppMct 2 give stack 1. With mAppMct 0 the result is -1,
				// which the final Max clamps to one copy.
				stack = Math.Min(kills, param.mAppMct) - 1;
			}
			if (param.mEffRange == EEffRange.SelfNearAlly && param.mAppMct > 0)
			{
				// Neighbours are counted around buff.user, the unit that attached the buff, which
				// need not be this unit.
				int allies = this.GetAllyUnitNum(buff.user);
				if (allies == 0)
				{
					return 0;
				}
				stack += Math.Min(allies, param.mAppMct) - 1;
			}
			// Example: a kill-count buff with SelfNearAlly range, 3 kills, 1 near ally and mAppMct
			// 2 gives stack 1 + 0, so the buff is added twice.
			return 1 + Math.Max(0, stack);
		}

		public bool IsDisableGimmick()
		{
			return this.IsGimmick && this.IsDead;
		}

		public SkillData GetSkillData(string iname)
		{
			// Returns the first skill whose iname matches, or null when none does.
			return this.BattleSkills.Find(s => s.SkillParam.iname == iname);
		}

		public SkillData GetAttackSkill()
		{
			return this.mAttackSkill;
		}

		public bool IsEnableAttackCondition(bool flag)
		{
			// Attack is allowed while the unit is alive and not under DisableAttack; no jewel cost
			// applies.
			return !this.IsDead && !this.IsUnitCondition(EUnitCondition.DisableAttack);
		}

		public bool CheckEnableUseSkill(SkillData skill, bool flag)
		{
			// The check is by reference, so only the instance from GetAttackSkill takes the attack
			// path; any other SkillData is charged its cost.
			if (skill == this.mAttackSkill)
			{
				return this.IsEnableAttackCondition(flag);
			}
			// Example: a skill costing 3 with 2 jewels gives false.
			return !this.IsDead && this.Gems >= skill.SkillParam.cost && !this.IsUnitCondition(EUnitCondition.DisableSkill);
		}

		public class UnitDrop
		{
			/// <summary>
			/// Filled by the constructor with the item names from UnitData.drops.
			/// </summary>
			public List<string> items = new List<string>();
		}
	}
}
