using System.Linq;

namespace QUADETRA.QUADETRAUtils
{
	/// <summary>
	/// A SyncObject whose data step takes arguments: the first InstanceP call makes it and acquires
	/// with its arguments; a later call with other arguments acquires again with those; ReInit()
	/// starts over with the stored ones.
	/// </summary>
	public class SyncObjectParams<T> : SyncObject<T> where T : SyncObjectParams<T>, new()
	{
		private object[] args = new object[0];

		protected static T InstanceP(params object[] args)
		{
			lock (instanceLock)
			{
				if (instance == null)
				{
					creating = true;
					try
					{
						instance = new T();
						instance.args = args;
						instance.Init();
						instance.AcquireData(args);
					}
					finally
					{
						creating = false;
					}
				}
				else if (!instance.args.SequenceEqual(args))
				{
					instance.args = args;
					instance.ReInit();
				}
				return instance;
			}
		}

		protected virtual void AcquireData(params object[] args)
		{
			StepFinished();
		}

		public void ReInit()
		{
			Init();
			AcquireData(args);
		}
	}
}
