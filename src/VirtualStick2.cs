using UnityEngine;

namespace SRPG
{
	/// <summary>
	/// On-screen stick: a drag that starts within Radius pixels of Position gives a Velocity of
	/// (pointer - Position) / Radius, at most 1 long. Releasing the pointer zeroes it.
	/// </summary>
	public class VirtualStick2 : MonoBehaviour
	{
		public Vector2 Position = new Vector2(200f, 200f);
		public float Radius = 150f;

		private Vector2 mVelocity;
		private bool mDragging;

		public bool Visible
		{
			get { return this.gameObject.activeSelf; }
			set
			{
				if (!value)
				{
					this.mDragging = false;
					this.mVelocity = Vector2.zero;
				}
				this.gameObject.SetActive(value);
			}
		}

		public Vector2 Velocity
		{
			get { return this.mVelocity; }
		}

		private void Update()
		{
			Vector2 pointer = Input.mousePosition;
			if (Input.GetMouseButtonDown(0))
				this.mDragging = (pointer - this.Position).magnitude <= this.Radius;
			if (!Input.GetMouseButton(0))
				this.mDragging = false;
			if (!this.mDragging)
			{
				this.mVelocity = Vector2.zero;
				return;
			}
			this.mVelocity = (pointer - this.Position) / this.Radius;
			if (this.mVelocity.magnitude > 1f)
				this.mVelocity = this.mVelocity.normalized;
		}
	}
}
