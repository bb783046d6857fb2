/*
 * Wraps a SkillParam and reads its name and cast type directly from it.
 */
namespace SRPG
{
	public class SkillData
	{
		public SkillParam SkillParam;

		public SkillData(SkillParam param)
		{
			this.SkillParam = param;
		}

		public string Name
		{
			get { return this.SkillParam.name; }
		}

		public ECastTypes CastType
		{
			get { return this.SkillParam.CastType; }
		}
	}
}
