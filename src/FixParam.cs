/*
 * Fixed game values, including a default turn count for each unit condition.
 */
namespace SRPG
{
	using System.Collections.Generic;

	public class FixParam
	{
		public int TokkouDamageRate;
		public int ContinueCoinCost;
		public Dictionary<EUnitCondition, int> DefaultCondTurns = new Dictionary<EUnitCondition, int>();
	}
}
