/*
 * Runs the startup sequence of the Cockpit services behind a lazily created singleton and reports
 * its progress to listeners. The first read of Instance runs the constructor. Unless settings
 * disable Cockpit, the constructor creates the controller and a ProgressManager, starts
 * third-party services and begins a chain of asynchronous steps. In that chain each completion
 * handler unsubscribes itself and starts the next step. Off production the chain loads game,
 * device and user, registers or updates the user, then brings up the ads updater, ads manager and
 * game parameters; on production it goes straight to the ads manager. Finished, reached by the
 * chain or by the controller's timeout, completes the progress.
 */
using UnityEngine;
using QUADETRA.QUADETRAUtils;
using QUADETRA.QUADETRACockpit;
using System;
using System.Collections.Generic;
using QUADETRA.QUADETRALogger;
using QUADETRA.QUADETRAConfig;
using CockpitHttp = QUADETRA.QUADETRACockpit.CockpitHttp;
using QUADETRA.QUADETRAPromotion;
using Prime31;
using System.Threading;
using QUADETRA.QUADETRANative;
using QUADETRA.QUADETRALoom;
using BestHTTP;
using QUADETRA.POAIAP;

namespace QUADETRA.QUADETRACockpit
{
	public class Cockpit
	{
		static Cockpit instance = null;
		static object CockpitLock = new object();

		/// <summary>
		/// The longest chain (off production, with an existing user re-registered) calls
		/// StepReached 18 times and the production chain 3 times, so the number of steps reached
		/// depends on the path taken.
		/// </summary>
		private const int NUM_OF_PROGRESS_STEPS = 20;

		/// <summary>
		/// Becomes true on the main thread when progress 100 is delivered, and only if
		/// OnInitialized has a listener at that moment; ResumeForAds does nothing until then.
		/// </summary>
		public bool Initialized = false;

		private Session session;

		/// <summary>
		/// These stay null on the production path, since only the non-production chain assigns
		/// them.
		/// </summary>
		private Game game;
		private Device device;
		private User user;

		public static event Action<int, string> OnProgress;
		public static event Action OnInitialized;

		/// <summary>
		/// The double null check under CockpitLock lets concurrent first reads build only one
		/// Cockpit, and that first read runs the whole startup inside the lock.
		/// </summary>
		public static Cockpit Instance
		{
			get
			{
				if (instance == null)
				{
					lock(CockpitLock)
					{
						if (instance == null)
						{
							instance = new Cockpit();
						}
					}
				}

				return instance;
			}
		}

		/// <summary>
		/// When Cockpit is disabled it reports 100 at once and skips the controller link, the
		/// ProgressManager and Init, so cockpitProgress and session stay null.
		/// </summary>
		private Cockpit ()
		{
			if (!SettingsObject<CockpitSettings>.Instance.Enabled)
			{
				ProgressManagerOnProgress(100, "Cockpit is disabled");
				return;
			}

			CreateController();
			cockpitProgress = new ProgressManager(NUM_OF_PROGRESS_STEPS, new List<string>(SettingsObject<CockpitSettings>.Instance.ProgressTexts), 4000);
			// Subscribed before Init, which starts the manager and reaches the first step.
			cockpitProgress.OnProgress += ProgressManagerOnProgress;
			Init ();
		}

		/// <summary>
		/// Linking the persistent controller lets its focus and timeout callbacks reach Pause,
		/// Resume and FinishOnTimeout; the dispatcher object created here is what
		/// ProgressManagerOnProgress queues onto.
		/// </summary>
		private void CreateController()
		{
			CockpitController controller = SingletonGO<CockpitController>.Instance;
			controller.cockpit = this;

			//init main thread dispatcher
			GameObject dispatcher = new GameObject("UnityMainThreadDispatcher");
			dispatcher.AddComponent<UnityMainThreadDispatcher>();
		}

		/// <summary>
		/// Forwards every report to OnProgress on the main thread; the report of 100 also detaches
		/// from cockpitProgress so no later reports arrive, sets Initialized and raises
		/// OnInitialized.
		/// </summary>
		private void ProgressManagerOnProgress (int progress, string text)
		{
			//on progress reached 100, the dispatcher doesn't work, thats why we used UnityMainThreadDispatcher here.

			UnityMainThreadDispatcher.Instance().Enqueue(() =>
			{
				if(OnProgress != null)
				{
					OnProgress(progress, text);
				}

				if(progress == 100 && OnInitialized!=null)
				{
					if(cockpitProgress != null)
					{
						cockpitProgress.OnProgress -= ProgressManagerOnProgress;
					}

					Logger.d(Logger.Type.Cockpit, "Cockpit Initialized");
					Initialized = true;
					OnInitialized.Invoke();
				}
			});
		}

		/// <summary>
		/// Schedules local notifications and halts progress and session while focus is lost; Resume
		/// undoes these in reverse order. Both use cockpitProgress and session, which exist only
		/// when Cockpit was enabled at construction.
		/// </summary>
		public void Pause()
		{
			Logger.d(Logger.Type.Cockpit, "Cockpit Paused");
			LocalNotificationManager.Schedule();
			cockpitProgress.Pause();
			session.Pause();
		}

		public void Resume()
		{
			Logger.d(Logger.Type.Cockpit, "Cockpit Resumed");
			session.Resume();
			cockpitProgress.Continue();
			LocalNotificationManager.Unschedule();
			CallResumeForAds();

		}

		/// <summary>
		/// Runs ResumeForAds on the main thread about half a second after Resume, by sleeping on a
		/// worker thread and then dispatching.
		/// </summary>
		private void CallResumeForAds()
		{
			Loom.StartSingleThread(delegate()
			{
				Thread.Sleep(500); //taken from AdColony. need to do so ad colony scree records. 
				Loom.DispatchToMainThread(delegate()
				{
					ResumeForAds ();
				});
			},System.Threading.ThreadPriority.Normal, true);
		}

		/// <summary>
		/// Raised on each focus return once initialized; the argument tells listeners whether the
		/// app came back from a WillLeaveForActions exit.
		/// </summary>
		public static event Action<bool> BecameActiveAfterBackgroundEvent;

		/// <summary>
		/// A return from a WillLeaveForActions exit clears the flag and skips the refetch;
		/// otherwise, off production, game parameters are fetched again for the stored user and
		/// game.
		/// </summary>
		private void ResumeForAds()
		{
			if (!Initialized)
			{
				return;
			}

			bool backFromActions = WentOutForActions();
			if (backFromActions)
			{
				ResumedFromActions();
			}
			else if(!CockpitHttp.IsConnectedToProd && user != null)
			{
				// Uses user and game, which are set only on the non-production path; a timeout
				// finish can come before user init, and then there is nothing to refetch yet.
				GameParameters.Instance(user.Id, game.Id).ReInit();
			}

			if(BecameActiveAfterBackgroundEvent!=null)
				BecameActiveAfterBackgroundEvent(backFromActions);
		}

		/// <summary>
		/// Sets a flag in CockpitPrefs before the app is left on purpose; the next ResumeForAds
		/// reads and clears it.
		/// </summary>
		public static void WillLeaveForActions()
		{
			Logger.d(Logger.Type.Cockpit, "----- WillLeaveForActions -----");
			CockpitPrefs.OutFromAppForActions = true;
		}

		private void ResumedFromActions()
		{
			Logger.d(Logger.Type.Cockpit, "----- ResumedFromActions -----");

			CockpitPrefs.OutFromAppForActions = false;
		}

		public static bool WentOutForActions()
		{
			return CockpitPrefs.OutFromAppForActions;
		}

		private void Init ()
		{
			// Session is read first because Pause and Resume call into it; InitThirds then runs on
			// both paths before the production branch picks the chain.
			session = Session.Instance;

			cockpitProgress.Start ();
			cockpitProgress.StepReached ();

			Logger.d(Logger.Type.Cockpit, "Started Cockpit Initialization...");

			InitCockpitVars();
			InitThirds ();

			AdsLoggerManager loggerManager = Singleton<AdsLoggerManager>.Instance;

			if(!CockpitHttp.IsConnectedToProd)
			{
				InitGame();
			}
			else
			{
				InitAdsManager();
			}
		}

		private void InitCockpitVars()
		{
			CockpitSettings settings = SettingsObject<CockpitSettings>.Instance;

			// The display name comes from the iOS game name on every platform.
			CockpitPrefs.GameDisplayName = settings.GameNameIos;
			CockpitPrefs.AppIdAndroid = settings.AppIdAndroid;
			CockpitPrefs.AppIdiOS = settings.AppIdiOS;
		}

		private ProgressManager cockpitProgress;

		/// <summary>
		/// Authenticates on the very first run, and afterwards only when an earlier connection is
		/// recorded. Example: first launch, DidFirstLogin false, authenticates and sets it; a later
		/// launch with ConnectedBefore false skips authentication.
		/// </summary>
		private void InitGameServices()
		{
			if(!GameServicesPrefs.DidFirstLogin || GameServicesPrefs.ConnectedBefore)
			{
				GameServicesPrefs.DidFirstLogin = true;
				Logger.d(Logger.Type.Cockpit, "Connecting to game services");
				Singleton<GameServices>.Instance.Authenticate(null);
			}
		}

		/// <summary>
		/// Starts services that do not wait on the server chain: optional iOS notification
		/// permission, the BestHTTP manager, a Flurry session with the Android key, the Facebook
		/// manager singleton and an IAP product request.
		/// </summary>
		private void InitThirds()
		{
			Logger.d(Logger.Type.Cockpit, "Initializing Thirds...");

			if(SettingsObject<NotificationManagerSettings>.Instance.requestNotificationPermissionOnLaunchForIOS)
				LocalNotificationManager.RequestPermissions();
			//init best http manager
			HTTPManager.Setup();

			//init flurry
			string flurryAndroidKey = SettingsObject<CockpitSettings>.Instance.FlurryAndroidAPIKey;
			FlurryAnalytics.startSession(flurryAndroidKey, true);

			FacebookManager facebook = SingletonGO<FacebookManager>.Instance;

			IAP.RequestProductData();
		}

		private void InitGame()
		{
			cockpitProgress.StepReached ();

			// Each step subscribes before reading Instance, so an object that finishes
			// initializing while it is created still reaches its handler.
			SyncObject<Game>.OnInitialized += HandleOnGameInitialized;
			game = SyncObject<Game>.Instance;
		}

		void HandleOnGameInitialized ()
		{
			Logger.d(Logger.Type.Cockpit, "Game initialized");

			cockpitProgress.StepReached ();

			// Unsubscribing keeps later Game initialization events from starting the device step
			// again.
			SyncObject<Game>.OnInitialized -= HandleOnGameInitialized;

			InitDevice ();
		}

		private void InitDevice()
		{
			cockpitProgress.StepReached ();

			SyncObject<Device>.OnInitialized += HandleOnDeviceInitialized;
			device = SyncObject<Device>.Instance;
		}

		void HandleOnDeviceInitialized ()
		{
			Logger.d(Logger.Type.Cockpit, "Device initialized");

			cockpitProgress.StepReached ();

			SyncObject<Device>.OnInitialized -= HandleOnDeviceInitialized;

			InitUser ();
		}

		private void InitUser()
		{
			cockpitProgress.StepReached ();

			// User.Id is read from CockpitPrefs, so an id stored by an earlier run skips
			// registration and goes straight to login.
			user = SyncObject<User>.Instance;

			if(user.Id == User.USER_ID_DOES_NOT_EXIST)
			{
				RegisterUser();
			}
			else
			{
				UserInitFinished();
			}
		}

		private void RegisterUser()
		{
			cockpitProgress.StepReached ();

			user.Register(game.Platform,
				game.Id,
				device.DeviceIdentifier,
				device.DeviceModel,
				device.SystemVersion,
				device.Language,
				device.Location,
				device.GameVersion,
				true,
				string.Empty,
				device.DeviceJailbroken,
				string.Empty,
				OnUserRegistered);
		}

		/// <summary>
		/// An existing-user reply deletes that user's data for this game and then updates the
		/// record with this device's details; success and any error both finish user init, an error
		/// leaving Id at zero.
		/// </summary>
		private void OnUserRegistered(int userId, int registrationStatus)
		{
			Logger.d(Logger.Type.Cockpit, "User registered");

			cockpitProgress.StepReached ();

			if(registrationStatus == User.REGISTER_FAILED_USER_EXIST)
			{
				user.DeleteData(game.Id, OnUserDataDeleted);
			}
			else
			{
				UserInitFinished();
			}
		}

		/// <summary>
		/// success is ignored: the update runs whether or not the delete worked.
		/// </summary>
		private void OnUserDataDeleted(bool success)
		{
			cockpitProgress.StepReached ();

			UpdateUser();
		}

		private void UpdateUser()
		{
			cockpitProgress.StepReached ();

			user.Update(game.Platform,
				game.Id,
				device.DeviceIdentifier,
				device.DeviceModel,
				device.SystemVersion,
				device.Language,
				device.Location,
				device.GameVersion,
				true,
				string.Empty,
				device.DeviceJailbroken,
				string.Empty,
				OnUserUpdated);
		}

		private void OnUserUpdated()
		{
			cockpitProgress.StepReached ();

			UserInitFinished();
		}

		/// <summary>
		/// Ads-free users skip the ads updater, so RequestPromotionData is never subscribed for
		/// them.
		/// </summary>
		private void UserInitFinished()
		{
			Logger.d(Logger.Type.Cockpit, "User initialized");

			cockpitProgress.StepReached ();

			user.Login();

			if (CockpitPrefs.AdsFree)
			{
				InitAdsManager();
			}
			else
			{
				InitAdsUpdater();
			}
		}

		private void InitAdsUpdater()
		{
			cockpitProgress.StepReached ();

			SyncObjectParams<AdsUpdater>.OnInitialized += AdsUpdaterOnInitialized;
			AdsUpdater.Instance(user.Id, game.Id);
		}

		void AdsUpdaterOnInitialized ()
		{
			Logger.d(Logger.Type.Cockpit, "Ads updater initialized");

			cockpitProgress.StepReached ();

			SyncObjectParams<AdsUpdater>.OnInitialized -= AdsUpdaterOnInitialized;

			// Subscribed only here, so promotion refetches happen only on the non-production,
			// non-ads-free path, where user and game are set.
			AdsManagerEventHandler.RequestPromotionDataEvent += RequestPromotionData;

			InitAdsManager();
		}

		/// <summary>
		/// Re-initializes the AdsUpdater for the same user and game on each
		/// RequestPromotionDataEvent.
		/// </summary>
		private void RequestPromotionData ()
		{
			AdsUpdater.Instance(user.Id, game.Id).ReInit();

		}

		private void InitAdsManager()
		{
			cockpitProgress.StepReached ();

			SyncObject<AdsManager>.OnInitialized += AdsManagerOnInitialized;
			AdsManager manager = AdsManager.Instance;
		}

		void AdsManagerOnInitialized ()
		{
			Logger.d(Logger.Type.Cockpit, "Ads manager initialized");

			cockpitProgress.StepReached ();

			SyncObject<AdsManager>.OnInitialized -= AdsManagerOnInitialized;

			// Game parameters load only off production, on the same path that set user and game.
			if(!CockpitHttp.IsConnectedToProd)
			{
				InitGameParameters();
			}
			else
			{
				Finished();
			}
		}

		private void InitGameParameters()
		{
			cockpitProgress.StepReached ();

			SyncObjectParams<GameParameters>.OnInitialized += GameParametersOnInitialized;
			GameParameters.Instance(user.Id, game.Id);
		}

		void GameParametersOnInitialized ()
		{
			Logger.d(Logger.Type.Cockpit, "Game parameters initialized");

			SyncObjectParams<GameParameters>.OnInitialized -= GameParametersOnInitialized;

			cockpitProgress.StepReached ();

			Finished ();
		}

		/// <summary>
		/// Reached at the end of the chain and from the controller's timeout, whichever steps have
		/// run by then.
		/// </summary>
		private void Finished()
		{
			InitGameServices();
			cockpitProgress.FinishedLoading ();
		}

		/// <summary>
		/// callback may be null; it is passed as the dialog's action.
		/// </summary>
		public static void ShowNoConnectivityDialog(Action callback)
		{
			SingletonGO<DialogManager>.Instance.Message("No Internet Connection", "Hold your horses!\nNo internet detected. Please check your connection to God.", "Mmm... Ok...?",
				()=>
				{
					if(callback!=null)
						callback();
				});
		}

		/// <summary>
		/// Called by CockpitController when its timeout fires before OnInitialized.
		/// </summary>
		public void FinishOnTimeout()
		{

			Finished ();
		}

		/// <summary>
		/// Stores the flag that UserInitFinished checks on the next startup and hides the current
		/// banner.
		/// </summary>
		public static void AdsFreeAcquired()
		{
			CockpitPrefs.AdsFree = true;
			SyncObject<AdsManager>.Instance.HideBanner ();
		}

		public static bool AdsFree
		{
			get { return CockpitPrefs.AdsFree; } 
		}

		public static void ScheduleNotification(string notificationTitle, string notificationText, float delayInSecs)
		{
			LocalNotificationManager.ScheduleNotification(notificationTitle,notificationText,delayInSecs);
		}

		public static void RequestNotificationPermissions()
		{
			LocalNotificationManager.RequestPermissions();
		}
	}
}
