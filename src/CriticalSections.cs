/*
 * Kinds of work passed to CriticalSection.Enter and Leave; so far only scene change.
 */
namespace SRPG
{
	public enum CriticalSections
	{
		SceneChange = 1,
	}
}
