/*
 * An arrow component whose State records whether it is pressed.
 */
using UnityEngine;

namespace SRPG
{
	public class DirectionArrow : MonoBehaviour
	{
		public enum ArrowStates
		{
			Normal,
			Press,
		}

		public ArrowStates State;
	}
}
