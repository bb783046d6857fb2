namespace SRPG
{
	// Written after the heal is applied: beforeHp is the hp before it, value the hp or jewels gained.
	public class LogAutoHeal : BattleLogData
	{
		public Unit self;
		public HealType type;
		public int beforeHp;
		public int value;

		public enum HealType
		{
			Hp,
			Jewel,
		}
	}
}
