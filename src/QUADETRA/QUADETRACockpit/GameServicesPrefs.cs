/*
 * Keeps two game-services flags in ExtendedPlayerPrefs, each false until set and flushed on every
 * write; ConnectedBefore can be set only within its own assembly.
 */
using QUADETRA.QUADETRAExtendedPlayerPrefs;

namespace QUADETRA.QUADETRACockpit
{
	public static class GameServicesPrefs
	{
		private const string KEY_DID_FIRST_LOGIN = "gsDidFirstLogin";
		private const string KEY_CONNECTED_BEFORE = "gsConnectedBefore";

		public static bool DidFirstLogin
		{
			get { return ExtendedPlayerPrefs.GetBool(KEY_DID_FIRST_LOGIN, false); }
			set
			{
				ExtendedPlayerPrefs.SetBool(KEY_DID_FIRST_LOGIN, value);
				ExtendedPlayerPrefs.Flush();
			}
		}

		public static bool ConnectedBefore
		{
			get { return ExtendedPlayerPrefs.GetBool(KEY_CONNECTED_BEFORE, false); }
			// GameServices.Authenticate sets this to true after a successful sign-in.
			internal set
			{
				ExtendedPlayerPrefs.SetBool(KEY_CONNECTED_BEFORE, value);
				ExtendedPlayerPrefs.Flush();
			}
		}
	}
}
