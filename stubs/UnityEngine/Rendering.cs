// Stands in for the game engine's camera, canvas and texture API (a plain perspective camera, no drawing).
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public Camera() { fieldOfView = 60f; nearClipPlane = 0.3f; }

		public float fieldOfView { get; set; }
		public float nearClipPlane { get; set; }
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		// The first enabled camera on an active object.
		public static Camera main
		{
			get
			{
				foreach (GameObject go in EngineHost.mObjects)
				{
					Camera c = go.GetComponent<Camera>();
					if ((object)c != null && c.isActiveAndEnabled)
						return c;
				}
				return null;
			}
		}

		float TanHalf { get { return Mathf.Sin(fieldOfView * Mathf.Deg2Rad / 2f) / Mathf.Cos(fieldOfView * Mathf.Deg2Rad / 2f); } }

		// Screen pixels (origin bottom left); z is the depth in world units in front of the camera.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float t = TanHalf;
			float x = v.x / (v.z * t * aspect);
			float y = v.y / (v.z * t);
			return new Vector3((x + 1f) * 0.5f * Screen.width, (y + 1f) * 0.5f * Screen.height, v.z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			float t = TanHalf;
			Vector3 d = new Vector3((position.x / Screen.width * 2f - 1f) * t * aspect, (position.y / Screen.height * 2f - 1f) * t, 1f);
			Vector3 w = transform.rotation * d;
			return new Ray(transform.position + w * nearClipPlane, w);
		}
	}

	public enum RenderMode
	{
		ScreenSpaceOverlay = 0,
		ScreenSpaceCamera = 1,
		WorldSpace = 2
	}

	public class Canvas : Behaviour
	{
		public RenderMode renderMode { get; set; }
		public int sortingOrder { get; set; }
	}

	public class Texture : Object
	{
		public int width { get; set; }
		public int height { get; set; }
	}

	public class Texture2D : Texture
	{
		static Texture2D sWhite;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		public static Texture2D whiteTexture
		{
			get
			{
				if (sWhite == null)
					sWhite = new Texture2D(4, 4) { name = "UnityWhite" };
				return sWhite;
			}
		}
	}
}
