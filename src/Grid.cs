/*
 * One map cell: its x and y position and its height.
 */
namespace SRPG
{
	public class Grid
	{
		public int x;
		public int y;
		public int height;
	}
}
