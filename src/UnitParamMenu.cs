using UnityEngine;

namespace SRPG
{
	public partial class SceneBattle : Scene
	{
		/// <summary>
		/// The unit inspector's state: scroll position, the inspected unit and the shown tab.
		/// </summary>
		private partial class UnitParamMenu
		{
			private static readonly string[] SelectElementNames = new string[] { "Status", "Abilities", "Conditions" };

			private Vector2 mScrollPos;
			private int mUnitSelectIndex;
			private int mElemSelectIndex;
		}
	}
}
