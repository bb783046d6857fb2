/*
 * A direction maps to a one-cell grid step, and that step gives a facing rotation.
 * RequireComponent returns a GameObject's component, adding one only when it is absent.
 */
using UnityEngine;

namespace SRPG
{
	public static class SRPG_Extensions
	{
		/// <summary>Grid step of a direction: x is world x, y is world z.</summary>
		public static Vector2 ToVector(this EUnitDirection dir)
		{
			switch (dir)
			{
				case EUnitDirection.PositiveX: return new Vector2(1f, 0f);
				case EUnitDirection.PositiveY: return new Vector2(0f, 1f);
				case EUnitDirection.NegativeX: return new Vector2(-1f, 0f);
				case EUnitDirection.NegativeY: return new Vector2(0f, -1f);
			}
			// Any other direction value gives a zero step, which ToRotation turns into the
			// identity rotation.
			return Vector2.zero;
		}

		public static Quaternion ToRotation(this EUnitDirection dir)
		{
			Vector2 v = dir.ToVector();
			if (v.sqrMagnitude == 0f)
				return Quaternion.identity;
			// LookRotation cannot use a zero vector, so it is guarded above. A step of (x, y)
			// faces world (x, 0, y): PositiveY looks along +z, PositiveX along +x.
			return Quaternion.LookRotation(new Vector3(v.x, 0f, v.y));
		}

		public static T RequireComponent<T>(this GameObject go) where T : Component
		{
			T component = go.GetComponent<T>();
			return component != null ? component : go.AddComponent<T>();
		}
	}
}
