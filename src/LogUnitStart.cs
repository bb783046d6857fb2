/*
 * Log entry for self's start; the scene counts it and brings the camera to self.
 */
namespace SRPG
{
	public class LogUnitStart : BattleLogData
	{
		public Unit self;
	}
}
