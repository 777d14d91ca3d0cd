using System;
using QUADETRA.QUADETRALoom;

namespace QUADETRA.QUADETRAUtils
{
	/// <summary>
	/// An object that gets ready in steps: Instance makes it, runs Init() then AcquireData(); each
	/// finished step counts stepsToInitialize down and OnInitialized is raised when it reaches zero.
	/// Steps that finish while Instance is still making the object raise it on the next frame, so
	/// that callers hold the instance before their handlers run. A handler added once the object is
	/// initialized runs at once.
	/// </summary>
	public class SyncObject<T> where T : SyncObject<T>, new()
	{
		internal static T instance;
		internal static readonly object instanceLock = new object();
		internal static bool creating;
		private readonly object stepsLock = new object();

		private static Action onInitialized;

		public static event Action OnInitialized
		{
			add
			{
				onInitialized += value;
				if (instance != null && instance.Initialized)
				{
					value();
				}
			}
			remove
			{
				onInitialized -= value;
			}
		}

		protected int stepsToInitialize;

		public bool Initialized { get; private set; }

		public static T Instance
		{
			get
			{
				lock (instanceLock)
				{
					if (instance == null)
					{
						creating = true;
						try
						{
							instance = new T();
							instance.Init();
							instance.AcquireData();
						}
						finally
						{
							creating = false;
						}
					}
					return instance;
				}
			}
		}

		protected virtual void Init()
		{
			lock (stepsLock)
			{
				Initialized = false;
				stepsToInitialize = 1;
			}
		}

		protected virtual void AcquireData()
		{
			StepFinished();
		}

		protected void StepFinished()
		{
			lock (stepsLock)
			{
				if (Initialized)
				{
					return;
				}
				stepsToInitialize--;
				if (stepsToInitialize > 0)
				{
					return;
				}
				Initialized = true;
			}
			RaiseInitialized();
		}

		protected void SkipAllSteps()
		{
			lock (stepsLock)
			{
				if (Initialized)
				{
					return;
				}
				stepsToInitialize = 0;
				Initialized = true;
			}
			RaiseInitialized();
		}

		private static void RaiseInitialized()
		{
			if (creating)
			{
				Loom.DispatchToMainThread(RaiseInitialized);
				return;
			}
			Action handlers = onInitialized;
			if (handlers != null)
			{
				handlers();
			}
		}
	}
}
