using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using UnityEngine;

namespace QUADETRA.QUADETRALoom
{
	/// <summary>
	/// Runs work on new threads and hands actions back to the main thread. Dispatched actions are
	/// always queued (also when dispatched from the main thread) and run by the hidden "[Loom]"
	/// object in its next Update.
	/// </summary>
	public static class Loom
	{
		private static readonly List<Action> queue = new List<Action>();
		private static LoomUpdater updater;
		private static volatile int mainThreadId = -1;

		public static void StartSingleThread(ThreadStart start, System.Threading.ThreadPriority priority, bool isBackground)
		{
			EnsureUpdater();
			Thread thread = new Thread(delegate()
			{
				try
				{
					start();
				}
				catch (Exception e)
				{
					// Reported on the main thread, where the engine logs script exceptions.
					ExceptionDispatchInfo error = ExceptionDispatchInfo.Capture(e);
					DispatchToMainThread(error.Throw);
				}
			});
			thread.Priority = priority;
			thread.IsBackground = isBackground;
			thread.Start();
		}

		public static void DispatchToMainThread(Action action)
		{
			lock (queue)
			{
				queue.Add(action);
			}
			EnsureUpdater();
		}

		public static bool CheckIfMainThread()
		{
			return Thread.CurrentThread.ManagedThreadId == mainThreadId;
		}

		private static void EnsureUpdater()
		{
			if (updater != null)
			{
				return;
			}
			if (CheckIfMainThread())
			{
				MakeUpdater();
			}
			else
			{
				// Objects are made on the main thread only: at the start of the next frame.
				Engine.NextFrame(MakeUpdater);
			}
		}

		private static void MakeUpdater()
		{
			mainThreadId = Thread.CurrentThread.ManagedThreadId;
			if (updater != null)
			{
				return;
			}
			GameObject go = new GameObject("[Loom]");
			UnityEngine.Object.DontDestroyOnLoad(go);
			updater = go.AddComponent<LoomUpdater>();
		}

		internal static void RunQueued(LoomUpdater from)
		{
			mainThreadId = Thread.CurrentThread.ManagedThreadId;
			if (from != updater)
			{
				return;
			}
			Action[] actions;
			lock (queue)
			{
				actions = queue.ToArray();
				queue.Clear();
			}
			for (int i = 0; i < actions.Length; i++)
			{
				try
				{
					actions[i]();
				}
				catch (Exception)
				{
					// The engine reports the exception; the actions after it run next frame, first.
					lock (queue)
					{
						queue.InsertRange(0, actions.Skip(i + 1));
					}
					throw;
				}
			}
		}
	}

	/// <summary>
	/// The hidden per-frame runner of Loom's main-thread queue.
	/// </summary>
	internal class LoomUpdater : MonoBehaviour
	{
		void Update()
		{
			Loom.RunQueued(this);
		}
	}
}
