/*
 * Log entry naming self and its cast type; the scene then prepares the cast.
 */
namespace SRPG
{
	public class LogCast : BattleLogData
	{
		public Unit self;
		public ECastTypes type;
	}
}
