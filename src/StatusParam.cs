/*
 * Status values: hp is an OInt, mp an OShort, and the other ten are ints.
 */
namespace SRPG
{
	public class StatusParam
	{
		public OInt hp;
		public OShort mp;
		public int atk;
		public int def;
		public int mag;
		public int mnd;
		public int dex;
		public int spd;
		public int cri;
		public int luk;
		public int mov;
		public int jmp;
	}
}
