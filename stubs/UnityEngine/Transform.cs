// Stands in for the game engine's Transform hierarchy, RectTransform and RectTransformUtility.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform mParent;
		internal List<Transform> mChildren = new List<Transform>();
		Vector3 mLocalPosition;
		Quaternion mLocalRotation = Quaternion.identity;
		Vector3 mLocalScale = Vector3.one;

		internal Transform() { }

		public Vector3 localPosition { get { return mLocalPosition; } set { mLocalPosition = value; } }
		public Quaternion localRotation { get { return mLocalRotation; } set { mLocalRotation = value; } }
		public Vector3 localScale { get { return mLocalScale; } set { mLocalScale = value; } }

		public Vector3 position
		{
			get { return (object)mParent == null ? mLocalPosition : mParent.TransformPoint(mLocalPosition); }
			set { mLocalPosition = (object)mParent == null ? value : mParent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return (object)mParent == null ? mLocalRotation : mParent.rotation * mLocalRotation; }
			set { mLocalRotation = (object)mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public Vector3 TransformPoint(Vector3 p)
		{
			for (Transform t = this; (object)t != null; t = t.mParent)
				p = t.mLocalRotation * Vector3.Scale(t.mLocalScale, p) + t.mLocalPosition;
			return p;
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if ((object)mParent != null)
				p = mParent.InverseTransformPoint(p);
			p = Quaternion.Inverse(mLocalRotation) * (p - mLocalPosition);
			return new Vector3(Div(p.x, mLocalScale.x), Div(p.y, mLocalScale.y), Div(p.z, mLocalScale.z));
		}

		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		public Transform parent { get { return mParent; } set { SetParent(value, true); } }

		public Transform root
		{
			get { Transform t = this; while ((object)t.mParent != null) t = t.mParent; return t; }
		}

		public void SetParent(Transform parent) { SetParent(parent, true); }

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			Vector3 pos = position;
			Quaternion rot = rotation;
			if ((object)mParent != null)
				mParent.mChildren.Remove(this);
			mParent = parent;
			if ((object)parent != null)
				parent.mChildren.Add(this);
			// Only world position and rotation are kept here; localScale is left as it was,
			// whereas Unity also adjusts localScale to keep the world scale.
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
			}
			EngineHost.RefreshTree(gameObject);
		}

		public int childCount { get { return mChildren.Count; } }
		public Transform GetChild(int index) { return mChildren[index]; }
		public IEnumerator GetEnumerator() { return mChildren.ToArray().GetEnumerator(); }

		// Finds a child by name, or a descendant by path "child/grandchild".
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t.mChildren)
					if (c.name == part)
					{
						next = c;
						break;
					}
				if ((object)next == null)
					return null;
				t = next;
			}
			return t;
		}

		internal virtual void CopyFrom(Transform o)
		{
			mLocalPosition = o.mLocalPosition;
			mLocalRotation = o.mLocalRotation;
			mLocalScale = o.mLocalScale;
		}

		// Puts t in this transform's place (same object, parent, children and pose).
		internal void ReplaceWith(Transform t)
		{
			t.CopyFrom(this);
			t.mGameObject = mGameObject;
			t.mParent = mParent;
			t.mChildren = mChildren;
			if ((object)mParent != null)
				mParent.mChildren[mParent.mChildren.IndexOf(this)] = t;
			foreach (Transform c in mChildren)
				c.mParent = t;
			mGameObject.mComponents[mGameObject.mComponents.IndexOf(this)] = t;
			mGameObject.mTransform = t;
			mDestroyed = true;
		}
	}

	// Anchors are not modelled: anchoredPosition is the local position's x and y, and rect is
	// sizeDelta placed around the pivot.
	public class RectTransform : Transform
	{
		public Vector2 sizeDelta { get; set; }
		public Vector2 pivot { get; set; }

		internal RectTransform() { pivot = new Vector2(0.5f, 0.5f); }

		public Vector2 anchoredPosition
		{
			get { return localPosition; }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}

		public Rect rect
		{
			get { return new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y); }
		}

		internal override void CopyFrom(Transform o)
		{
			base.CopyFrom(o);
			RectTransform r = o as RectTransform;
			if ((object)r != null)
			{
				sizeDelta = r.sizeDelta;
				pivot = r.pivot;
			}
		}
	}

	public static class RectTransformUtility
	{
		// The rect's world x and y are taken as its screen position.
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			// The camera is ignored and the result is always true. Unity returns false when the
			// point can't be projected onto the rect's plane.
			localPoint = screenPoint - (Vector2)rect.position;
			return true;
		}
	}
}
