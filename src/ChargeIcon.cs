using UnityEngine;

namespace SRPG
{
	/// <summary>Icon over a unit that is casting a skill.</summary>
	public class ChargeIcon : MonoBehaviour
	{
		public void Open()
		{
			this.gameObject.SetActive(true);
		}

		public void Close()
		{
			this.gameObject.SetActive(false);
		}
	}
}
