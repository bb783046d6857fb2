/*
 * Holds a unit's setup, which Unit's constructor reads for name, level, job, base status and
 * drops.
 */
namespace SRPG
{
	using System.Collections.Generic;

	public class UnitData
	{
		public string iname;
		public string name;
		public int Lv;
		public string job;
		public BaseStatus Status = new BaseStatus();
		public List<string> abilities = new List<string>();
		public List<string> drops = new List<string>();
		public List<AbilityData> LearnAbilitys;
	}
}
