/*
 * Holds the master tables and links them: Init turns each job's ability names into its
 * LearnAbilitys, then gives each unit its job's list followed by the unit's own abilities. Jobs
 * must be linked first, because units copy their job's list. Each Get method is a linear search by
 * iname that returns null on no match, so an unknown ability name becomes a null entry.
 */
namespace SRPG
{
	using System.Collections.Generic;

	public class MasterParam
	{
		public FixParam FixParam;
		public List<UnitData> Units;
		public List<JobData> Jobs;
		public List<AbilityData> Abilities;
		public List<SkillParam> Skills;
		public List<ItemData> Items;
		public List<BuffEffectParam> Buffs;
		public List<QuestParam> Quests;
		public ChapterParam[] Chapters;

		public void Init()
		{
			foreach (JobData job in this.Jobs)
			{
				job.LearnAbilitys = job.abilities.ConvertAll(this.GetAbility);
			}
			foreach (UnitData unit in this.Units)
			{
				// Copied so that adding the unit's own abilities leaves the shared job list
				// unchanged.
				unit.LearnAbilitys = new List<AbilityData>(this.GetJob(unit.job).LearnAbilitys);
				unit.LearnAbilitys.AddRange(unit.abilities.ConvertAll(this.GetAbility));
			}
		}

		public UnitData GetUnit(string iname) { return this.Units.Find(p => p.iname == iname); }
		public JobData GetJob(string iname) { return this.Jobs.Find(p => p.iname == iname); }
		public AbilityData GetAbility(string iname) { return this.Abilities.Find(p => p.iname == iname); }
		public SkillParam GetSkill(string iname) { return this.Skills.Find(p => p.iname == iname); }
		public ItemData GetItem(string iname) { return this.Items.Find(p => p.iname == iname); }
		public BuffEffectParam GetBuff(string iname) { return this.Buffs.Find(p => p.iname == iname); }
		public QuestParam GetQuest(string iname) { return this.Quests.Find(p => p.iname == iname); }
	}
}
