using UnityEngine;

namespace SRPG
{
	/// <summary>
	/// Screen touches from the pointer state: a press and release that stays within DragDistance
	/// pixels of where it started is a click; once it moves farther it is a drag until released.
	/// </summary>
	[RequireComponent(typeof(RectTransform))]
	public class TouchController : MonoBehaviour
	{
		public delegate void ClickEvent(Vector2 screenPosition);

		public delegate void DragEvent();

		public const float DragDistance = 20f;

		public event ClickEvent OnClick;
		public event DragEvent OnDragDelegate;
		public event DragEvent OnDragEndDelegate;

		private bool mPressed;
		private bool mDragging;
		private bool mIgnore;
		private Vector2 mStart;

		/// <summary>The touch in progress raises nothing more.</summary>
		public void IgnoreCurrentTouch()
		{
			this.mIgnore = true;
		}

		private void Update()
		{
			Vector2 pointer = Input.mousePosition;
			if (Input.GetMouseButtonDown(0))
			{
				this.mPressed = true;
				this.mStart = pointer;
				this.mDragging = false;
				this.mIgnore = false;
			}
			if (!this.mPressed)
				return;
			if ((pointer - this.mStart).magnitude > DragDistance)
				this.mDragging = true;
			if (Input.GetMouseButton(0))
			{
				if (this.mDragging && !this.mIgnore && this.OnDragDelegate != null)
					this.OnDragDelegate();
				return;
			}
			this.mPressed = false;
			if (this.mIgnore)
				return;
			if (this.mDragging)
			{
				if (this.OnDragEndDelegate != null)
					this.OnDragEndDelegate();
			}
			else if (this.OnClick != null)
			{
				this.OnClick(pointer);
			}
		}
	}
}
