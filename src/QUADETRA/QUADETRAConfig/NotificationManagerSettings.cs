/*
 * A settings asset with one flag, loaded through SettingsObject by class name.
 */
using QUADETRA.QUADETRAUtils;

namespace QUADETRA.QUADETRAConfig
{
	public class NotificationManagerSettings : SettingsObject<NotificationManagerSettings>
	{
		public bool requestNotificationPermissionOnLaunchForIOS;
	}
}
