/*
 * An enum that declares one member, NONE, with the value zero.
 */
namespace SRPG
{
	public enum SkillDmgDispType
	{
		NONE,
	}
}
