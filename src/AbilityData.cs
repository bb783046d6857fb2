/*
 * Holds an ability's identifier, display name and its skills' names.
 */
namespace SRPG
{
	using System.Collections.Generic;

	public class AbilityData
	{
		public string iname;
		public string AbilityName;
		public List<string> skills = new List<string>();
	}
}
