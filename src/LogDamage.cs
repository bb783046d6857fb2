namespace SRPG
{
	// damage is the hp taken by self (negative for a heal); user is null for condition damage.
	public class LogDamage : BattleLogData
	{
		public Unit self;
		public Unit user;
		public int damage;
	}
}
