/*
 * Declares State_Disconnected, a battle scene state that overrides nothing.
 */
namespace SRPG
{
	public partial class SceneBattle : Scene
	{
		private class State_Disconnected : State<SceneBattle>
		{
		}
	}
}
