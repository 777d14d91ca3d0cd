using QUADETRA.QUADETRALogger;
using QUADETRA.QUADETRAExtendedPlayerPrefs;

namespace QUADETRA.QUADETRACockpit
{
	/// <summary>
	/// Static store for Cockpit state on top of ExtendedPlayerPrefs. Every setter flushes right
	/// away, so a value survives the app being killed just after the write, at the cost of one disk
	/// write per assignment.
	/// </summary>
	public class CockpitPrefs
	{
		private const string KEY_ACCESS_TOKEN = "accessToken";
		private const string KEY_ACCESS_TOKEN_EXPIRATION_DATE = "accessTokenExp";
		private const string KEY_USER_ID = "userId";
		private const string KEY_GAME_ID = "gameId";
		private const string KEY_GAME_DISPLAY_NAME = "gameDisplayName";
		private const string KEY_GAME_NAME = "gameName";
		private const string KEY_GAME_ACRONYM = "gameAcronym";
		private const string KEY_GAME_ORIENTATION = "gameOrientation";
		private const string KEY_GAME_PLATFORM = "gamePlatform";
		private const string KEY_GAME_APP_ID = "gameAppId";
		private const string KEY_GAME_APP_ADDRESS = "gameAddress";
		private const string KEY_GAME_STORE_URL = "gameStoreUrl";

		/// <summary>
		/// Prefix for in-game parameter keys: a parameter named "coins" is stored under
		/// "igp_coins".
		/// </summary>
		private const string KEY_IN_GAME_PARAM = "igp_";
		private const string KEY_IN_GAME_PARAM_LAST_UPDATED = "igpsLastUpdated";

		private const string KEY_RATE_US_RATED_DECLINED = "rateUsRatedDeclined";
		private const string KEY_RATE_US_COUNTER = "rateUsCounter";

		private const string KEY_PROMOTIONS_LAST_UPDATED = "promotionsLastUpdated";
		/// <summary>
		/// The cross-promotion keys ending in "_" are prefixes. The POPs enum member name is
		/// appended, giving one slot per POP.
		/// </summary>
		private const string KEY_CROSS_PROMOTION_LAST_UPDATED = "crossPromotionLastUpdated_";
		private const string KEY_CROSS_PROMOTION_LAST_LOCATION_IN_QUEUE = "cpLastLocationInQueue_";
		private const string KEY_CROSS_PROMOTION_RESET_TIME = "cpResetTime_";
		private const string KEY_CROSS_PROMOTION_LAST_RESET_TIME = "cpLastResetTime_";

		private const string KEY_RESTORED_IAP = "restoredIAP";
		private const string KEY_OUT_FROM_APP_FOR_ACTIONS = "outFromAppForActions";

		private const string KEY_POP_INTERVAL_COUNTER = "popIntervalCounter";
		private const string KEY_POP_START_INTERVAL_FINISHED = "popStartIntervalFinished";

		private const string KEY_ADS_FREE = "adsFree";
		private const string KEY_REGISTERED_FOR_NOTIFICATION = "registeredForNotifications";
		private const string KEY_APP_ID_ANDROID = "appIdAndroid";
		private const string KEY_APP_ID_IOS = "appIdiOS";

		public CockpitPrefs ()
		{
		}

		/// <summary>
		/// Player authentication token.
		/// </summary>
		public static string AccessToken 
		{
			get 
			{ 
				return ExtendedPlayerPrefs.GetString (KEY_ACCESS_TOKEN, string.Empty);
			} 

			set
			{
				ExtendedPlayerPrefs.SetString (KEY_ACCESS_TOKEN, value);
				ExtendedPlayerPrefs.Flush ();
			}
		}

		/// <summary>
		/// True once any token has been stored, even an empty string. The expiration date is not
		/// checked here.
		/// </summary>
		public static bool HasAccessToken ()
		{
			return ExtendedPlayerPrefs.HasKey (KEY_ACCESS_TOKEN);
		}

		/// <summary>
		/// Player authentication token expiration date.
		/// </summary>
		public static long AccessTokenExpirationDate 
		{
			get 
			{ 
				return ExtendedPlayerPrefs.GetLong (KEY_ACCESS_TOKEN_EXPIRATION_DATE, 0);
			} 

			set
			{
				ExtendedPlayerPrefs.SetLong (KEY_ACCESS_TOKEN_EXPIRATION_DATE, value);
				ExtendedPlayerPrefs.Flush ();
			}
		}

		public static int UserId 
		{
			get 
			{ 
				return ExtendedPlayerPrefs.GetInt (KEY_USER_ID, 0);
			} 

			set
			{
				ExtendedPlayerPrefs.SetInt (KEY_USER_ID, value);
				ExtendedPlayerPrefs.Flush ();
			}
		}

		public static int GameId 
		{
			get 
			{ 
				return ExtendedPlayerPrefs.GetInt (KEY_GAME_ID, 0);
			} 

			set
			{
				ExtendedPlayerPrefs.SetInt (KEY_GAME_ID, value);
				ExtendedPlayerPrefs.Flush ();
			}
		}

		public static string GameDisplayName 
		{
			get 
			{ 
				return ExtendedPlayerPrefs.GetString (KEY_GAME_DISPLAY_NAME, string.Empty);
			} 

			set
			{
				ExtendedPlayerPrefs.SetString (KEY_GAME_DISPLAY_NAME, value);
				ExtendedPlayerPrefs.Flush ();
			}
		}

		public static string GameName 
		{
			get 
			{ 
				return ExtendedPlayerPrefs.GetString (KEY_GAME_NAME, string.Empty);
			} 

			set
			{
				ExtendedPlayerPrefs.SetString (KEY_GAME_NAME, value);
				ExtendedPlayerPrefs.Flush ();
			}
		}

		public static string GameAcronym 
		{
			get 
			{ 
				return ExtendedPlayerPrefs.GetString (KEY_GAME_ACRONYM, string.Empty);
			} 

			set
			{
				ExtendedPlayerPrefs.SetString (KEY_GAME_ACRONYM, value);
				ExtendedPlayerPrefs.Flush ();
			}
		}

		public static string GameOrientation 
		{
			get 
			{ 
				return ExtendedPlayerPrefs.GetString (KEY_GAME_ORIENTATION, string.Empty);
			} 

			set
			{
				ExtendedPlayerPrefs.SetString (KEY_GAME_ORIENTATION, value);
				ExtendedPlayerPrefs.Flush ();
			}
		}

		public static string GamePlatform 
		{
			get 
			{ 
				return ExtendedPlayerPrefs.GetString (KEY_GAME_PLATFORM, string.Empty);
			} 

			set
			{
				ExtendedPlayerPrefs.SetString (KEY_GAME_PLATFORM, value);
				ExtendedPlayerPrefs.Flush ();
			}
		}

		public static string GameAppId 
		{
			get 
			{ 
				return ExtendedPlayerPrefs.GetString (KEY_GAME_APP_ID, string.Empty);
			} 

			set
			{
				ExtendedPlayerPrefs.SetString (KEY_GAME_APP_ID, value);
				ExtendedPlayerPrefs.Flush ();
			}
		}

		public static string GameAppAddress 
		{
			get 
			{ 
				return ExtendedPlayerPrefs.GetString (KEY_GAME_APP_ADDRESS, string.Empty);
			} 

			set
			{
				ExtendedPlayerPrefs.SetString (KEY_GAME_APP_ADDRESS, value);
				ExtendedPlayerPrefs.Flush ();
			}
		}

		public static string GameStoreUrl 
		{
			get 
			{ 
				return ExtendedPlayerPrefs.GetString (KEY_GAME_STORE_URL, string.Empty);
			} 

			set
			{
				ExtendedPlayerPrefs.SetString (KEY_GAME_STORE_URL, value);
				ExtendedPlayerPrefs.Flush ();
			}
		}

		/// <summary>
		/// Always returns a string, typed as object. A missing parameter gives string.Empty, never
		/// null.
		/// </summary>
		public static object GetInGameParameter (string inGameParameterName)
		{
			return ExtendedPlayerPrefs.GetString (KEY_IN_GAME_PARAM+inGameParameterName, string.Empty);
		}

		/// <summary>
		/// Value is stored through ToString(), so a null Value throws, and the original type is
		/// lost on read.
		/// </summary>
		public static void SetInGameParameter (string inGameParameterName, object Value)
		{
			ExtendedPlayerPrefs.SetString (KEY_IN_GAME_PARAM+inGameParameterName, Value.ToString());
			ExtendedPlayerPrefs.Flush ();
		}

		public static long InGameParametersLastUpdated 
		{
			get 
			{ 
				return ExtendedPlayerPrefs.GetLong (KEY_IN_GAME_PARAM_LAST_UPDATED, 0);
			} 

			set
			{
				ExtendedPlayerPrefs.SetLong (KEY_IN_GAME_PARAM_LAST_UPDATED, value);
				ExtendedPlayerPrefs.Flush ();
			}
		}

		/// <summary>
		/// Parses a string replacing all the in-game variables defined between [] to their values
		/// </summary>
		/// <param name="messageText">System.String.</param>
		/// <returns>The modified string with in-game variables replaced with their values.</returns>
		public static string ReplaceMessageVars(string messageText)
		{
			string varName = string.Empty;

			do
			{
				// Takes the first "[...]" match. When no bracket is left, Groups[1].Value is
				// empty, which ends the loop.
				varName = System.Text.RegularExpressions.Regex.Match(messageText, @"\[([^]]*)\]").Groups[1].Value;
				// Replace swaps every occurrence of this placeholder at once. For example, "Hi
				// [name], [name]!" needs a single pass. A literal "[]" also yields an empty name
				// and ends the loop, so any placeholders after it stay unreplaced.
				messageText = messageText.Replace("[" + varName + "]", MessageVariableValue(varName));
			}
			while(!string.IsNullOrEmpty(varName));

			return messageText;
		}

		/// <summary>
		/// Reads the in-game parameter of that name. An unknown name resolves to an empty
		/// string, so "[x]" simply disappears from the text.
		/// </summary>
		private static string MessageVariableValue(string messageVariableName)
		{
			return ExtendedPlayerPrefs.GetString (KEY_IN_GAME_PARAM+messageVariableName, string.Empty);
		}

		/// <summary>
		/// Returns true if user has already rated or pressed "don't ask again" on PromotionRateUs
		/// </summary>
		/// <value><c>true</c> if rate us already rated or declined; otherwise, <c>false</c>.</value>
		public static bool RateUsAlreadyRatedOrDeclined 
		{
			get 
			{ 
				return ExtendedPlayerPrefs.GetBool (KEY_RATE_US_RATED_DECLINED, false);
			} 

			set
			{
				ExtendedPlayerPrefs.SetBool (KEY_RATE_US_RATED_DECLINED, value);
				ExtendedPlayerPrefs.Flush ();
			}
		}

		/// <summary>
		/// Counter since the first Show of the POPRateUs. Used to trigger the next Show
		/// </summary>
		/// <value>The rate US counter.</value>
		public static int RateUsCounter
		{
			get 
			{ 
				return ExtendedPlayerPrefs.GetInt (KEY_RATE_US_COUNTER, 0);
			} 

			set
			{
				ExtendedPlayerPrefs.SetInt (KEY_RATE_US_COUNTER, value);
				ExtendedPlayerPrefs.Flush ();
			}
		}

		/// <summary>
		/// Date of last update in the promotions list
		/// </summary>
		/// <value>The promotions last updated.</value>
		public static long PromotionsLastUpdated 
		{
			get 
			{ 
				return ExtendedPlayerPrefs.GetLong (KEY_PROMOTIONS_LAST_UPDATED, 0);
			} 

			set
			{
				ExtendedPlayerPrefs.SetLong (KEY_PROMOTIONS_LAST_UPDATED, value);
				ExtendedPlayerPrefs.Flush ();
			}
		}

		/// <summary>
		/// Gets the interval counter of a POP
		/// </summary>
		/// <returns>The POP interval.</returns>
		/// <param name="pop">Pop.</param>
		public static int GetPOPInterval (POPs pop)
		{
			// Keys are built from the enum member name, so renaming a POPs member orphans its
			// stored counters.
			return ExtendedPlayerPrefs.GetInt (KEY_POP_INTERVAL_COUNTER + System.Enum.GetName (typeof(POPs), pop), 0);
		}

		/// <summary>
		/// Sets the interval counter of a POP
		/// </summary>
		/// <param name="pop">Pop.</param>
		/// <param name="interval">Interval.</param>
		public static void SetPOPInterval (POPs pop, int interval)
		{
			ExtendedPlayerPrefs.SetInt (KEY_POP_INTERVAL_COUNTER + System.Enum.GetName (typeof(POPs), pop), interval);
			ExtendedPlayerPrefs.Flush ();
		}

		/// <summary>
		/// Returns 1 once SetPOPStartIntervalFinished has run, otherwise 0.
		/// </summary>
		public static int GetPOPStartIntervalFinished (POPs pop)
		{
			return ExtendedPlayerPrefs.GetInt (KEY_POP_START_INTERVAL_FINISHED + System.Enum.GetName (typeof(POPs), pop), 0);
		}

		/// <summary>
		/// Marks the start interval of a POP as finished
		/// </summary>
		/// <param name="pop">Pop.</param>
		public static void SetPOPStartIntervalFinished (POPs pop)
		{
			ExtendedPlayerPrefs.SetInt (KEY_POP_START_INTERVAL_FINISHED + System.Enum.GetName (typeof(POPs), pop), 1);
			ExtendedPlayerPrefs.Flush ();
		}

		/// <summary>
		/// Resets the interval counter of a POP
		/// </summary>
		/// <param name="pop">Pop.</param>
		public static void ResetPOPInterval (POPs pop)
		{
			// Unlike SetPOPInterval, this writes through SetLong while the getter reads with
			// GetInt under the same key.
			ExtendedPlayerPrefs.SetLong (KEY_POP_INTERVAL_COUNTER + System.Enum.GetName (typeof(POPs), pop), 0);
			ExtendedPlayerPrefs.Flush ();
		}

		/// <summary>
		/// Gets the timestamp when user visualized a given cross promotion
		/// </summary>
		/// <returns>The last time the user visualized a cross promotion.</returns>
		/// <param name="pop">Pop.</param>
		public static long GetCrossPromotionLastUpdated (POPs pop)
		{
			return ExtendedPlayerPrefs.GetLong (KEY_CROSS_PROMOTION_LAST_UPDATED + System.Enum.GetName (typeof(POPs), pop), 0);
		}

		/// <summary>
		/// Sets the timestamp when user visualized a given cross promotion
		/// </summary>
		/// <param name="pop">Pop.</param>
		/// <param name="lastUpdated">Last updated.</param>
		public static void SetCrossPromotionLastUpdated (POPs pop, long lastUpdated)
		{
			ExtendedPlayerPrefs.SetLong (KEY_CROSS_PROMOTION_LAST_UPDATED + System.Enum.GetName (typeof(POPs), pop), lastUpdated);
			ExtendedPlayerPrefs.Flush ();
		}

		/// <summary>
		/// Gets last location in queue of a given randomly displayed cross promotion.
		/// </summary>
		/// <returns>The last location in queue.</returns>
		/// <param name="pop">Pop.</param>
		public static int GetCrossPromotionLastLocationInQueue (POPs pop)
		{
			return ExtendedPlayerPrefs.GetInt (KEY_CROSS_PROMOTION_LAST_LOCATION_IN_QUEUE + System.Enum.GetName (typeof(POPs), pop), 0);
		}

		/// <summary>
		/// Sets the last location in queue of a given randomly displayed cross promotion.
		/// </summary>
		/// <param name="pop">Pop.</param>
		/// <param name="lastLocationInQueue">Last location in queue.</param>
		public static void SetCrossPromotionLastLocationInQueue (POPs pop, int lastLocationInQueue)
		{
			ExtendedPlayerPrefs.SetInt (KEY_CROSS_PROMOTION_LAST_LOCATION_IN_QUEUE + System.Enum.GetName (typeof(POPs), pop), lastLocationInQueue);
			ExtendedPlayerPrefs.Flush ();
		}

		/// <summary>
		/// Gets the cross promotion reset time.
		/// </summary>
		/// <returns>The cross promotion reset time.</returns>
		/// <param name="pop">Pop.</param>
		public static float GetCrossPromotionResetTime (POPs pop)
		{
			// A stored float, unlike the long timestamps kept by the other cross-promotion
			// entries.
			return ExtendedPlayerPrefs.GetFloat (KEY_CROSS_PROMOTION_RESET_TIME + System.Enum.GetName (typeof(POPs), pop), 0);
		}

		/// <summary>
		/// Sets the cross promotion reset time.
		/// </summary>
		/// <param name="pop">Pop.</param>
		/// <param name="resetTime">Reset time.</param>
		public static void SetCrossPromotionResetTime (POPs pop, float resetTime)
		{
			ExtendedPlayerPrefs.SetFloat (KEY_CROSS_PROMOTION_RESET_TIME + System.Enum.GetName (typeof(POPs), pop), resetTime);
			ExtendedPlayerPrefs.Flush ();
		}

		/// <summary>
		/// Gets the cross promotion last reset time.
		/// </summary>
		/// <returns>The cross promotion last reset time.</returns>
		/// <param name="pop">Pop.</param>
		public static long GetCrossPromotionLastResetTime (POPs pop)
		{
			return ExtendedPlayerPrefs.GetLong (KEY_CROSS_PROMOTION_LAST_RESET_TIME + System.Enum.GetName (typeof(POPs), pop), 0);
		}

		/// <summary>
		/// Sets the cross promotion last reset time.
		/// </summary>
		/// <param name="pop">Pop.</param>
		/// <param name="lastResetTime">Last reset time.</param>
		public static void SetCrossPromotionLastResetTime (POPs pop, long lastResetTime)
		{
			ExtendedPlayerPrefs.SetLong (KEY_CROSS_PROMOTION_LAST_RESET_TIME + System.Enum.GetName (typeof(POPs), pop), lastResetTime);
			ExtendedPlayerPrefs.Flush ();
		}

		/// <summary>
		/// Returns true if in-app purchases have been restored
		/// </summary>
		/// <value><c>true</c> if restored IAP; otherwise, <c>false</c>.</value>
		public static bool RestoredIAP 
		{
			get 
			{ 
				return ExtendedPlayerPrefs.GetBool (KEY_RESTORED_IAP, false);
			} 

			set
			{
				ExtendedPlayerPrefs.SetBool (KEY_RESTORED_IAP, value);
				ExtendedPlayerPrefs.Flush ();
			}
		}

		/// <summary>
		/// Returns true if player is out from app to perform an action
		/// </summary>
		/// <value><c>true</c> if out from app for actions; otherwise, <c>false</c>.</value>
		public static bool OutFromAppForActions 
		{
			get 
			{ 
				return ExtendedPlayerPrefs.GetBool (KEY_OUT_FROM_APP_FOR_ACTIONS, false);
			} 

			set
			{
				ExtendedPlayerPrefs.SetBool (KEY_OUT_FROM_APP_FOR_ACTIONS, value);
				ExtendedPlayerPrefs.Flush ();
			}
		}

		/// <summary>
		/// Gets a value indicating whether game is ads free.
		/// </summary>
		/// <value><c>true</c> if ads free; otherwise, <c>false</c>.</value>
		public static bool AdsFree 
		{
			get 
			{ 
				return ExtendedPlayerPrefs.GetBool (KEY_ADS_FREE, false);
			} 

			set
			{
				ExtendedPlayerPrefs.SetBool (KEY_ADS_FREE, value);
				ExtendedPlayerPrefs.Flush ();
			}
		}

		public static bool RegisteredForNotifications 
		{
			get 
			{ 
				return ExtendedPlayerPrefs.GetBool (KEY_REGISTERED_FOR_NOTIFICATION, false);
			} 

			set
			{
				ExtendedPlayerPrefs.SetBool (KEY_REGISTERED_FOR_NOTIFICATION, value);
				ExtendedPlayerPrefs.Flush ();
			}
		}

		/// <summary>
		/// Release Manager table versions live in TalladorPrefs, not under the Cockpit keys.
		/// </summary>
		public static int GetReleaseManagerTableVersion (string tableName)
		{
			return TalladorPrefs.GetDbObjectVersion (tableName);
		}

		/// <summary>
		/// Sets the version of a Release Manager table.
		/// </summary>
		/// <param name="tableName">Table name.</param>
		/// <param name="version">Version.</param>
		public static void SetReleaseManagerTableVersion (string tableName, int version)
		{
			TalladorPrefs.SetDbObjectVersion (tableName, version);
		}

		public static string AppIdAndroid 
		{
			get 
			{ 
				return ExtendedPlayerPrefs.GetString (KEY_APP_ID_ANDROID, string.Empty);
			} 

			set
			{
				ExtendedPlayerPrefs.SetString (KEY_APP_ID_ANDROID, value);
				ExtendedPlayerPrefs.Flush ();
			}
		}

		public static string AppIdiOS 
		{
			get 
			{ 
				return ExtendedPlayerPrefs.GetString (KEY_APP_ID_IOS, string.Empty);
			} 

			set
			{
				ExtendedPlayerPrefs.SetString (KEY_APP_ID_IOS, value);
				ExtendedPlayerPrefs.Flush ();
			}
		}
	}
}
