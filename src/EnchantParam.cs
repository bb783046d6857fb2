/*
 * Twenty-three integer fields, two fewer than EUnitCondition has members, so fields cannot be
 * matched to conditions by position alone.
 */
namespace SRPG
{
	public class EnchantParam
	{
		public int poison;
		public int paralyse;
		public int stun;
		public int sleep;
		public int charm;
		public int stone;
		public int blind;
		public int notskl;
		public int notmov;
		public int notatk;
		public int zombie;
		public int death;
		public int berserk;
		public int knockback;
		public int resist_buff;
		public int resist_debuff;
		public int stop;
		public int fast;
		public int slow;
		public int auto_heal;
		public int donsoku;
		public int rage;
		public int notheal;
	}
}
