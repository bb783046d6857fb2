using UnityEngine;

namespace SRPG
{
	/// <summary>Tutorial highlight on one grid cell; selecting a cell closes it.</summary>
	public class SGHighlightObject : MonoBehaviour
	{
		private static SGHighlightObject mInstance;

		public IntVector2 highlightedGrid;

		public static SGHighlightObject Instance()
		{
			return mInstance;
		}

		private void Awake()
		{
			mInstance = this;
		}

		public void GridSelected(int x, int y)
		{
			Object.Destroy(this.gameObject);
		}
	}
}
