/*
 * Declares three fields of this state: a Unit, a unit controller and a flag.
 */
namespace SRPG
{
	public partial class SceneBattle : Scene
	{
		private partial class State_UnitEnd : State<SceneBattle>
		{
			private Unit mCurrentUnit;
			private TacticsUnitController mController;
			private bool mIsPopDamage;
		}
	}
}
