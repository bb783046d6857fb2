/*
 * Plain holder of one skill's settings; SkillData reads name and CastType, and a non-empty
 * SceneName lengthens the skill preparation wait.
 */
namespace SRPG
{
	public class SkillParam
	{
		public string iname;
		public string name;
		public SkillEffectTypes effect_type;
		public ESkillTarget target;
		public int range_min;
		public int range_max;
		public int scope;
		public int power;
		public bool magic;
		public int cost;
		public int cast_time;
		public ECastTypes CastType;
		public string SceneName;
		public string tokkou;
		public int tk_rate;
	}
}
