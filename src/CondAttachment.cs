/*
 * Records a condition effect: its source unit and skill, target, check timing, type and turn
 * count.
 */
namespace SRPG
{
	public class CondAttachment
	{
		public Unit user;
		public int turn;
		public SkillData skill;
		public Unit CheckTarget;
		public EffectCheckTimings CheckTiming;
		public ConditionEffectTypes CondType;
		public EUnitCondition Condition;
		public ESkillCondition UseCondition;
		public bool IsPassive;
	}
}
