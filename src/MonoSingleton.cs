/*
 * Gives lazy access to the single T: Instance first searches the loaded scenes and, only if none
 * is found, creates a persistent object named after T. InstanceDirect reads the field without that
 * step, so it can be null.
 */
namespace GR
{
	using UnityEngine;

	public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
	{
		private static T mInstance;

		public static T Instance
		{
			get
			{
				if (mInstance == null)
				{
					mInstance = Object.FindObjectOfType<T>();
					if (mInstance == null)
					{
						GameObject obj = new GameObject(typeof(T).Name);
						Object.DontDestroyOnLoad(obj);
						mInstance = obj.AddComponent<T>();
					}
				}
				return mInstance;
			}
		}

		protected static T InstanceDirect
		{
			get { return mInstance; }
		}
	}
}
