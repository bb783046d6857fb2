using UnityEngine;

namespace SRPG
{
	// Singleton component kept across scenes, made on first use of Instance.
	public class PunMonoSingleton<T> : MonoBehaviour where T : PunMonoSingleton<T>
	{
		private static T mInstance;

		public static T Instance
		{
			get
			{
				if (mInstance == null)
				{
					GameObject go = new GameObject(typeof(T).Name);
					Object.DontDestroyOnLoad(go);
					mInstance = go.AddComponent<T>();
				}
				return mInstance;
			}
		}
	}
}
