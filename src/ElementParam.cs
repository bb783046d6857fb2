/*
 * One integer per element, from fire through dark.
 */
namespace SRPG
{
	public class ElementParam
	{
		public int fire;
		public int water;
		public int wind;
		public int thunder;
		public int shine;
		public int dark;
	}
}
