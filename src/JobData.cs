/*
 * A job's data; the three lists start empty, while LearnAbilitys starts as null.
 */
namespace SRPG
{
	using System.Collections.Generic;

	public class JobData
	{
		public string iname;
		public string atkskill;
		public int avoid;
		public List<string> abilities = new List<string>();
		public List<string> buffs = new List<string>();
		public List<EUnitCondition> conds = new List<EUnitCondition>();
		public List<AbilityData> LearnAbilitys;
	}
}
