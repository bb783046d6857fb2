/*
 * An item's internal name and a skill name.
 */
namespace SRPG
{
	public class ItemData
	{
		public string iname;
		public string skill;
	}
}
