using UnityEngine;

namespace QUADETRA.QUADETRAUtils
{
	/// <summary>
	/// A settings asset: loaded from the resource named after T, else a fresh T set up by
	/// InitOnInstantiation.
	/// </summary>
	public class SettingsObject<T> where T : SettingsObject<T>, new()
	{
		private static T instance;
		private static readonly object instanceLock = new object();

		public static T Instance
		{
			get
			{
				lock (instanceLock)
				{
					if (instance == null)
					{
						T loaded = Resources.Load<T>(typeof(T).Name);
						if (loaded == null)
						{
							loaded = new T();
							loaded.InitOnInstantiation();
						}
						instance = loaded;
					}
					return instance;
				}
			}
		}

		protected virtual void InitOnInstantiation()
		{
		}
	}
}
