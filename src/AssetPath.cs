/*
 * Builds a skill scene's resource path under the SkillScenes folder.
 */
namespace SRPG
{
	public static class AssetPath
	{
		public static string SkillScene(string name)
		{
			return "SkillScenes/" + name;
		}
	}
}
