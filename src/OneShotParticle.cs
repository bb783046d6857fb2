using UnityEngine;

namespace SRPG
{
	/// <summary>Destroys its effect object once the effect has played.</summary>
	public class OneShotParticle : MonoBehaviour
	{
		private const float Duration = 1f;

		private float mTime;

		private void Update()
		{
			this.mTime += Time.deltaTime;
			if (this.mTime >= Duration)
				Object.Destroy(this.gameObject);
		}
	}
}
