/*
 * Three string fields, FUID, PlayerName and unit, with no behaviour.
 */
namespace SRPG
{
	public class SupportData
	{
		public string FUID;
		public string PlayerName;
		public string unit;
	}
}
