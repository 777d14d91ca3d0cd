using QUADETRA.QUADETRACockpit;

public static class StoreURL
{
    /// <summary>
    /// The store address the game server gave, else the store page built from the Android app id.
    /// </summary>
    public static string GetStoreURL()
    {
        if (!string.IsNullOrEmpty(CockpitPrefs.GameStoreUrl))
        {
            return CockpitPrefs.GameStoreUrl;
        }
        return "https://play.google.com/store/apps/details?id=" + CockpitPrefs.AppIdAndroid;
    }
}
