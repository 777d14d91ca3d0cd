using System;
using System.Collections.Generic;
using UnityEngine;

namespace QUADETRA.QUADETRACockpit
{
	/// <summary>
	/// Loading progress. The shown percentage climbs toward the share of steps reached (held below
	/// 100) at a speed that fills the whole bar in the given milliseconds of game time; 100 comes
	/// only from FinishedLoading, once. Pause holds the reports until Continue.
	/// </summary>
	public class ProgressManager
	{
		public event Action<int, string> OnProgress;

		private readonly int steps;
		private readonly List<string> texts;
		private readonly float percentPerSecond;
		private int reached;
		private float shown;
		private int reported = -1;
		private bool paused;
		private bool finishing;
		private bool finished;
		private ProgressManagerUpdater updater;

		public ProgressManager(int steps, List<string> texts, int ms)
		{
			this.steps = Math.Max(1, steps);
			this.texts = texts ?? new List<string>();
			percentPerSecond = ms > 0 ? 100000f / ms : float.MaxValue;
		}

		public void Start()
		{
			if (updater != null || finished)
			{
				return;
			}
			GameObject go = new GameObject("ProgressManagerUpdater");
			UnityEngine.Object.DontDestroyOnLoad(go);
			updater = go.AddComponent<ProgressManagerUpdater>();
			updater.manager = this;
			Report(0);
		}

		public void StepReached()
		{
			if (reached < steps)
			{
				reached++;
			}
		}

		public void Pause()
		{
			paused = true;
		}

		public void Continue()
		{
			paused = false;
			if (finishing)
			{
				Finish();
			}
		}

		public void FinishedLoading()
		{
			finishing = true;
			if (!paused)
			{
				Finish();
			}
		}

		private void Finish()
		{
			if (finished)
			{
				return;
			}
			finished = true;
			if (updater != null)
			{
				UnityEngine.Object.Destroy(updater.gameObject);
				updater = null;
			}
			Report(100);
		}

		internal void Tick(float deltaTime)
		{
			if (paused || finished)
			{
				return;
			}
			float target = Math.Min(99f, reached * 100f / steps);
			if (shown < target)
			{
				shown = Math.Min(target, shown + percentPerSecond * deltaTime);
			}
			if ((int)shown != reported)
			{
				Report((int)shown);
			}
		}

		private void Report(int percent)
		{
			reported = percent;
			if (OnProgress != null)
			{
				OnProgress(percent, texts.Count == 0 ? string.Empty : texts[percent * texts.Count / 101]);
			}
		}
	}

	/// <summary>
	/// Drives a ProgressManager on game time, one tick a frame.
	/// </summary>
	internal class ProgressManagerUpdater : MonoBehaviour
	{
		internal ProgressManager manager;

		void Update()
		{
			if (manager != null)
			{
				manager.Tick(Time.deltaTime);
			}
		}
	}
}
