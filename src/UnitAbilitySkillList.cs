/*
 * Rebuilds one button per entry of the unit's BattleSkills, in order and named after the skill,
 * and reports a click by passing that skill to OnSelectSkill.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SRPG
{
	/// <summary>Skill window: one button per skill of the unit, named after the skill.</summary>
	public class UnitAbilitySkillList : MonoBehaviour
	{
		public delegate void SelectSkillEvent(SkillData skill);

		public SelectSkillEvent OnSelectSkill;

		private List<GameObject> mItems = new List<GameObject>();

		public void Setup(Unit unit)
		{
			for (int i = 0; i < this.mItems.Count; i++)
			{
				// Hidden at once, because Destroy only takes effect at the end of the frame.
				this.mItems[i].SetActive(false);
				Object.Destroy(this.mItems[i]);
			}
			this.mItems.Clear();
			for (int i = 0; i < unit.BattleSkills.Count; i++)
			{
				SkillData skill = unit.BattleSkills[i];
				this.mItems.Add(UIUtility.CreateButton(this.transform, skill.Name, delegate
				{
					if (this.OnSelectSkill != null)
						this.OnSelectSkill(skill);
				}));
			}
		}
	}
}
