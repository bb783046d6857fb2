/*
 * Log entry ending the map; the scene's log loop then ends the map.
 */
namespace SRPG
{
	public class LogMapEnd : BattleLogData
	{
	}
}
