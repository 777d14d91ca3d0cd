namespace QUADETRA.QUADETRAUtils
{
	/// <summary>
	/// Runtime permissions, as the device reports them.
	/// </summary>
	public static class Permissions
	{
		public static bool IsPermissionGranted(string permission)
		{
			return StandIns.DeviceServices.IsPermissionGranted(permission);
		}
	}
}
