namespace SRPG
{
	public class ChapterParam
	{
		public string iname;
		public string name;
		public string section;
	}
}
