/*
 * Log entry for the end of self's action, handled by the scene's unit-end state.
 */
namespace SRPG
{
	public class LogUnitEnd : BattleLogData
	{
		public Unit self;
	}
}
