/*
 * An entry type, with no fields, that BattleLog queues.
 */
namespace SRPG
{
	public class BattleLogData
	{
	}
}
