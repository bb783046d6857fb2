namespace SRPG
{
	public partial class SceneBattle : Scene
	{
		/// <summary>The rival's unit in a versus battle, replayed like a co-op partner's.</summary>
		private class State_MapCommandVersus : State_MapCommandMultiPlay
		{
		}
	}
}
