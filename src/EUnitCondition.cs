/*
 * Unit conditions with one bit each, bits 0 to 24, so they can be combined with | and tested with
 * &; for example, Poison | Stun is 5.
 */
namespace SRPG
{
	public enum EUnitCondition
	{
		Poison = 1 << 0,
		Paralysed = 1 << 1,
		Stun = 1 << 2,
		Sleep = 1 << 3,
		Charm = 1 << 4,
		Stone = 1 << 5,
		Blindness = 1 << 6,
		DisableSkill = 1 << 7,
		DisableMove = 1 << 8,
		DisableAttack = 1 << 9,
		Zombie = 1 << 10,
		DeathSentence = 1 << 11,
		Berserk = 1 << 12,
		DisableKnockback = 1 << 13,
		DisableBuff = 1 << 14,
		DisableDebuff = 1 << 15,
		Stop = 1 << 16,
		Fast = 1 << 17,
		Slow = 1 << 18,
		AutoHeal = 1 << 19,
		Donsoku = 1 << 20,
		Rage = 1 << 21,
		GoodSleep = 1 << 22,
		AutoJewel = 1 << 23,
		DisableHeal = 1 << 24,
	}
}
