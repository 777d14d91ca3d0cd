using UnityEngine;
using QUADETRA.QUADETRAUtils;

namespace QUADETRA.QUADETRACockpit
{
	/// <summary>
	/// Project-wide Cockpit configuration. CockpitHttp reads the force flags and localURL from it
	/// once, when its static constructor runs.
	/// </summary>
	public class CockpitSettings : SettingsObject<CockpitSettings>
	{
		/// <summary>
		/// Flag to toggle Cockpit ON and OFF. Used to disable Cockpit dependency on debug and testing games
		/// </summary>
		public bool Enabled = true;

		/// <summary>
		/// Per-platform names and app ids. syncPlatformsNames controls whether they are kept equal.
		/// </summary>
		public string GameNameIos = string.Empty;
		public string GameNameAndroid = string.Empty;
		public string AppIdAndroid = string.Empty;
		public string AppIdiOS = string.Empty;

		/// <summary>
		/// Syncs names between platforms. Syncs GameName and AppId fields.
		/// </summary>
		public bool syncPlatformsNames = true;

		/// <summary>
		/// Flag to use the dev host
		/// </summary>
		public bool forceDev;

		/// <summary>
		/// Flag to use the prod host
		/// </summary>
		public bool forceProd;

		/// <summary>
		/// Flag to force local url on Debug mode
		/// </summary>
		public bool forceLocaL;

		/// <summary>
		/// Url to use when forceLocaL flag is true
		/// </summary>
		public string localURL = string.Empty;

		// Editor Settings
		public bool ShowPromotionManagerEditor = true;
		public bool ShowIAPEditor = true;

		public string AndroidLicenseKey = string.Empty;
		public string AppUrlScheme = string.Empty;
		public string[] AndroidInAppProductIds;
		public string[] IOSInAppProductIds;
		public string[] ProgressTexts;
		public string[] IOSUrlSchemeWhiteList;
		public int ShareSRDGameID;
		public string ShareCaption = string.Empty;
		public string ShareAppName = string.Empty;

		public string FlurryAndroidAPIKey = string.Empty;
		public string FlurryIOSAPIKey = string.Empty;

		/// <summary>
		/// Starts both product id lists empty rather than null for a fresh settings asset.
		/// </summary>
		protected override void InitOnInstantiation ()
		{
			AndroidInAppProductIds = new string[0];
			IOSInAppProductIds = new string[0];
		}
	}
}
