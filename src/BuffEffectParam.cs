/*
 * Buff effect data; status starts as a new BaseStatus rather than null.
 */
namespace SRPG
{
	public class BuffEffectParam
	{
		public string iname;
		public EAppType mAppType;
		public int mAppMct;
		public EEffRange mEffRange;
		public SkillParamCalcTypes CalcType;
		public BaseStatus status = new BaseStatus();
	}
}
