/*
 * Entry of the player's multi friends, matched by fuid when first contacts are counted.
 */
namespace SRPG
{
	public class MultiFuid
	{
		public string fuid;
		public string status;
	}
}
