namespace QUADETRA.QUADETRAUtils
{
	/// <summary>
	/// One plain instance of T, made on first use.
	/// </summary>
	public class Singleton<T> where T : class, new()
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
						instance = new T();
					}
					return instance;
				}
			}
		}
	}
}
