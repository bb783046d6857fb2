namespace SRPG
{
	public class ItemData
	{
		public string iname;
		public string name;
		public int num;
		public string skill;
	}
}
