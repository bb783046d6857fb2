/*
 * Records a buff's source unit and skill, its check timing, its turn count and its status values.
 */
namespace SRPG
{
	public class BuffAttachment
	{
		public Unit user;
		public SkillData skill;
		public SkillParamCalcTypes CalcType;
		public bool IsPassive;
		public EffectCheckTimings CheckTiming;
		public int turn;
		public BaseStatus status;
		public BuffEffectParam Param;
	}
}
