/*
 * Persistent object that forwards focus changes to Cockpit's Pause and Resume and forces Finished
 * if OnInitialized has not fired within 30 seconds.
 */
using UnityEngine;
using QUADETRA.QUADETRAUtils;
using QUADETRA.QUADETRACockpit;

namespace QUADETRA.QUADETRACockpit
{
	public class CockpitController : SingletonGO<CockpitController>
	{
		private const int TIMEOUT = 30;

		public Cockpit cockpit;

		void Awake()
		{
			DontDestroyOnLoad(this);
		}

		void Start()
		{
			Cockpit.OnInitialized += CockpitOnInitialized;

			// A disabled Cockpit never links itself, so no timeout runs.
			if (cockpit == null)
				return;

			Invoke("FinishOnTimeout", TIMEOUT);
		}

		void CockpitOnInitialized()
		{
			CancelInvoke("FinishOnTimeout");
		}

		void FinishOnTimeout()
		{
			cockpit.FinishOnTimeout();
		}

		void OnApplicationFocus(bool focus)
		{
			if (cockpit == null)
				return;

			if (!focus)
			{
				cockpit.Pause();
			}
			else
			{
				cockpit.Resume();
			}
		}
	}
}
