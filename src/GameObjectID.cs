/*
 * Keeps a static list of each instance whose Awake has run, removing it in OnDestroy;
 * FindGameObject returns the first instance whose ID matches, or null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SRPG
{
	/// <summary>Names an object so that code can find it by ID.</summary>
	public class GameObjectID : MonoBehaviour
	{
		private static List<GameObjectID> mInstances = new List<GameObjectID>();

		public string ID;

		private void Awake()
		{
			mInstances.Add(this);
		}

		private void OnDestroy()
		{
			mInstances.Remove(this);
		}

		public static GameObject FindGameObject(string id)
		{
			for (int i = 0; i < mInstances.Count; i++)
			{
				if (mInstances[i] != null && mInstances[i].ID == id)
					return mInstances[i].gameObject;
			}
			return null;
		}
	}
}
