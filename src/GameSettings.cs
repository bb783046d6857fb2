/*
 * Parses its JSON once, on the first use of Instance, and reuses the result afterwards; nothing
 * here reloads it.
 */
using UnityEngine;

namespace SRPG
{
	/// <summary>Tuning values read from Resources/Data/GameSettings.json.</summary>
	public class GameSettings
	{
		private static GameSettings mInstance;

		public QuestSettings Quest;
		public ColorSettings Colors;
		public float GameCamera_SkillCameraDistance;

		public static GameSettings Instance
		{
			get
			{
				if (mInstance == null)
				{
					TextAsset asset = Resources.Load<TextAsset>("Data/GameSettings");
					mInstance = JsonUtility.FromJson<GameSettings>(asset.text);
				}
				return mInstance;
			}
		}

		public class QuestSettings
		{
			public float MapRunSpeedMax;
			public float MapRunSpeedMin;
			public float GridSnapDelay;
			/// <summary>Camera offset from its target while a skill plays.</summary>
			public Vector3 UnitCameraPosition;

			/// <summary>
			/// Created on the first use of UnitCamera, so later changes to UnitCameraPosition do
			/// not move it.
			/// </summary>
			private Transform mUnitCamera;

			/// <summary>Placed at UnitCameraPosition, looking at the target (the origin).</summary>
			public Component UnitCamera
			{
				get
				{
					// A destroyed camera compares equal to null in Unity, so a new one would be
					// made.
					if (this.mUnitCamera == null)
					{
						this.mUnitCamera = new GameObject("UnitCamera").transform;
						this.mUnitCamera.position = this.UnitCameraPosition;
						// Faces from the offset back toward the origin: at (0, 5, -10), the camera
						// looks along (0, -5, 10).
						this.mUnitCamera.rotation = Quaternion.LookRotation(-this.UnitCameraPosition);
					}
					return this.mUnitCamera;
				}
			}
		}

		public class ColorSettings
		{
			public Color AttackArea;
		}
	}
}
