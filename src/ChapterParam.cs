/*
 * A chapter's internal name and the section it belongs to.
 */
namespace SRPG
{
	public class ChapterParam
	{
		public string iname;
		public string section;
	}
}
