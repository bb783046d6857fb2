using System.Collections.Generic;
using UnityEngine;

namespace SRPG
{
	/// <summary>Root of a map scene: the grid mesh and its coloured layers.</summary>
	public class TacticsSceneSettings : MonoBehaviour
	{
		/// <summary>Map scenes that wake while this is set stay inactive until SetScenesActive(true).</summary>
		public static bool AutoDeactivateScene;

		private static List<TacticsSceneSettings> mScenes = new List<TacticsSceneSettings>();

		private GameObject mGridMesh;
		private Dictionary<int, GameObject> mLayers = new Dictionary<int, GameObject>();

		private void Awake()
		{
			mScenes.Add(this);
			SceneAwakeObserver.Invoke(this.gameObject);
			if (AutoDeactivateScene)
				this.gameObject.SetActive(false);
		}

		private void OnDestroy()
		{
			mScenes.Remove(this);
		}

		public static void SetScenesActive(bool active)
		{
			for (int i = 0; i < mScenes.Count; i++)
			{
				if (mScenes[i] != null)
					mScenes[i].gameObject.SetActive(active);
			}
		}

		public void GenerateGridMesh(int width, int height)
		{
			this.mGridMesh = new GameObject("GridMesh");
			this.mGridMesh.transform.SetParent(this.transform);
		}

		/// <summary>Lights the cells that are true in grid on the layer, in color.</summary>
		public void ShowGridLayer(int layer, GridMap<bool> grid, Color color, bool animate)
		{
			GameObject layerObject;
			if (!this.mLayers.TryGetValue(layer, out layerObject))
			{
				layerObject = new GameObject("GridLayer" + layer);
				layerObject.transform.SetParent(this.mGridMesh.transform);
				this.mLayers[layer] = layerObject;
			}
			layerObject.SetActive(true);
		}

		public void HideGridLayer(int layer)
		{
			GameObject layerObject;
			if (this.mLayers.TryGetValue(layer, out layerObject))
				layerObject.SetActive(false);
		}
	}
}
