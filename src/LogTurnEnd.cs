/*
 * Log entry for the end of self's turn, handled by the scene's turn-end state.
 */
namespace SRPG
{
	public class LogTurnEnd : BattleLogData
	{
		public Unit self;
	}
}
