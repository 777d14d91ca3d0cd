using UnityEngine;

namespace QUADETRA.QUADETRAUtils
{
	/// <summary>
	/// A MonoBehaviour with one live instance: the scene's own T, else a new GameObject carrying one.
	/// </summary>
	public class SingletonGO<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T instance;

		public static T Instance
		{
			get
			{
				if (instance == null)
				{
					instance = UnityEngine.Object.FindObjectOfType<T>();
					if (instance == null)
					{
						instance = new GameObject(typeof(T).Name).AddComponent<T>();
					}
				}
				return instance;
			}
		}
	}
}
