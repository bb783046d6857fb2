using UnityEngine;

namespace SRPG
{
	// An asset load; Resources loads at once, so it is done when made. asset is null when not found.
	public class LoadRequest : CustomYieldInstruction
	{
		public readonly Object asset;

		public LoadRequest(Object asset)
		{
			this.asset = asset;
		}

		public bool isDone
		{
			get { return true; }
		}

		public float progress
		{
			get { return 1f; }
		}

		public override bool keepWaiting
		{
			get { return !isDone; }
		}

		public object StartCoroutine()
		{
			return this;
		}
	}
}
