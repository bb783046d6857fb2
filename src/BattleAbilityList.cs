namespace SRPG
{
	using System.Collections.Generic;
	using System.Collections.ObjectModel;

	// A unit's equipped abilities: the debug overlay swaps one in place, which builds the unit's
	// skills again.
	public class BattleAbilityList : Collection<AbilityData>
	{
		private Unit mUnit;

		public BattleAbilityList(Unit unit, List<AbilityData> abilities) : base(new List<AbilityData>(abilities))
		{
			this.mUnit = unit;
		}

		protected override void SetItem(int index, AbilityData item)
		{
			base.SetItem(index, item);
			this.mUnit.BuildSkills();
		}
	}
}
