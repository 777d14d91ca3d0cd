/// <summary>
/// Product helpers of the game's studio; the invite goes to the device's share sheet.
/// </summary>
public static class SillyProductUtils
{
    public static void ShowInviteView(string text)
    {
        StandIns.DeviceServices.Share(text);
    }
}
