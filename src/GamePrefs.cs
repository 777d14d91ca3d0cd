/*
 * Stores the game's saved settings and progress in the ExtendedPlayerPrefs key-value store, each
 * under its own string key with a typed getter and setter. Reads fall back to 0 or false when a
 * key has never been written. The flag setters without a parameter only ever write true, and
 * nothing here writes false back to them. Theme unlocks are five separate bool keys:
 * SetUnlockedTheme writes one, and GetUnlockedThemes reads all five and turns them into a list of
 * names. Flush passes straight through to the store.
 */
using UnityEngine;
using QUADETRA.QUADETRAExtendedPlayerPrefs;
using System.Collections.Generic;

public static class GamePrefs {
    /// <summary>
    /// Each constant is the storage key for one value, so renaming a string orphans any data
    /// already saved under the old key.
    /// </summary>
    private const string FIRST_LAUNCH = "FirstLaunch";
    private const string VERSION_2_USER = "Version2User";
    private const string BEST = "Best";
    private const string COINS = "Coins";
    private const string RATEUSCOUNTER = "RateUsCounter";
    private const string RATEUSCLICKED = "RateUsClicked";
    private const string SOUND = "Sound";
    private const string CURRENT_PRIZE_INDEX = "CurrentPrizeIndex";
    private const string CURRENT_GIFT_INDEX = "CurrentGiftIndex";
    private const string DOUBLE_COINS = "DoubleCoins";
    private const string NO_TUTORIAL = "NoTutorial";

    /// <summary>
    /// One bool key per unlockable theme, written by SetUnlockedTheme and read back by
    /// GetUnlockedThemes.
    /// </summary>
    private const string SNOW_THEME = "SnowTheme";
    private const string DESERT_THEME = "DesertTheme";
    private const string DISCO_THEME = "DiscoTheme";
    private const string CANDY_THEME = "CandyTheme";
    private const string ROBOT_THEME = "RobotTheme";

    public static void SetBest(int best) {
        // Stores the value as given, with no check that it beats the current best.
        ExtendedPlayerPrefs.SetInt(BEST, best);
    }

    public static int GetBest() {
        return ExtendedPlayerPrefs.GetInt(BEST, 0);
    }

    public static int GetCoins() {
        return ExtendedPlayerPrefs.GetInt(COINS, 0);
    }

    public static void SetCoins(int collectables) {
        // Writes the balance unchanged, with no clamping. Callers work out the new total
        // themselves, as GrabMachineAnimation does when it subtracts 500.
        ExtendedPlayerPrefs.SetInt(COINS, collectables);
    }

    /// <summary>
    /// Returns false until SetFirstLaunch has been called once, and true from then on.
    /// </summary>
    public static bool GetFirstLaunch() {
        return ExtendedPlayerPrefs.GetBool(FIRST_LAUNCH, false);
    }

    public static void SetFirstLaunch() {
        ExtendedPlayerPrefs.SetBool(FIRST_LAUNCH, true);
    }

    public static bool GetVersion2User() {
        return ExtendedPlayerPrefs.GetBool(VERSION_2_USER, false);
    }

    public static void SetVersion2User() {
        ExtendedPlayerPrefs.SetBool(VERSION_2_USER, true);
    }

    public static int GetRateUsCounter() {
        return ExtendedPlayerPrefs.GetInt(RATEUSCOUNTER, 0);
    }

    /// <summary>
    /// Takes the full new counter value, so incrementing it is a read, add and write done by the
    /// caller.
    /// </summary>
    public static void SetRateUsCounter(int value) {
        ExtendedPlayerPrefs.SetInt(RATEUSCOUNTER, value);
    }

    public static bool GetRateUsClicked() {
        return ExtendedPlayerPrefs.GetBool(RATEUSCLICKED, false);
    }

    public static void SetRateUsClicked() {
        ExtendedPlayerPrefs.SetBool(RATEUSCLICKED, true);
    }

    public static void SetSound(bool value) {
        ExtendedPlayerPrefs.SetBool(SOUND, value);
    }

    public static bool GetSound() {
        // An unset key reads as false, so sound counts as off until SetSound(true) has been
        // stored.
        return ExtendedPlayerPrefs.GetBool(SOUND, false);
    }

    public static void SetCurrentPrizeSeqIndex(int value) {
        ExtendedPlayerPrefs.SetInt(CURRENT_PRIZE_INDEX, value);
    }

    /// <summary>
    /// The prize and gift sequence positions start at 0 when never saved.
    /// </summary>
    public static int GetCurrentPrizeSeqIndex() {
        return ExtendedPlayerPrefs.GetInt(CURRENT_PRIZE_INDEX, 0);
    }

    public static void SetCurrentGiftSeqIndex(int value) {
        ExtendedPlayerPrefs.SetInt(CURRENT_GIFT_INDEX, value);
    }

    public static int GetCurrentGiftSeqIndex() {
        return ExtendedPlayerPrefs.GetInt(CURRENT_GIFT_INDEX, 0);
    }

    public static bool GetDoubleCoins() {
        return ExtendedPlayerPrefs.GetBool(DOUBLE_COINS, false);
    }

    public static void SetDoubleCoins() {
        ExtendedPlayerPrefs.SetBool(DOUBLE_COINS, true);
    }

    public static bool GetNoTutorial() {
        return ExtendedPlayerPrefs.GetBool(NO_TUTORIAL, false);
    }

    public static void SetNoTutorial() {
        ExtendedPlayerPrefs.SetBool(NO_TUTORIAL, true);
    }


    /// <summary>
    /// Only the five listed themes have keys. Any other GameTheme value falls through the switch
    /// and nothing is written.
    /// </summary>
    public static void SetUnlockedTheme(GameManager.GameTheme themeToUnlock) {
        switch(themeToUnlock) {
            case GameManager.GameTheme.Snow:
                ExtendedPlayerPrefs.SetBool(SNOW_THEME, true);
                break;
            case GameManager.GameTheme.Desert:
                ExtendedPlayerPrefs.SetBool(DESERT_THEME, true);
                break;
            case GameManager.GameTheme.Disco:
                ExtendedPlayerPrefs.SetBool(DISCO_THEME, true);
                break;
            case GameManager.GameTheme.Candy:
                ExtendedPlayerPrefs.SetBool(CANDY_THEME, true);
                break;
            case GameManager.GameTheme.Robot:
                ExtendedPlayerPrefs.SetBool(ROBOT_THEME, true);
                break;
        }
    }

    /// <summary>
    /// Builds a new list on each call from the five stored flags, in the fixed order Snow, Desert,
    /// Disco, Candy, Robot, with names spelled like the enum members. For example, if only Candy
    /// and Snow were unlocked, the result is ["Snow", "Candy"]. With nothing unlocked it returns an
    /// empty list, not null.
    /// </summary>
    public static List<string> GetUnlockedThemes() {
        List<string> unlockedThemes = new List<string>();

        var snowTheme = ExtendedPlayerPrefs.GetBool(SNOW_THEME, false);
        var desertTheme = ExtendedPlayerPrefs.GetBool(DESERT_THEME, false);
        var discoTheme = ExtendedPlayerPrefs.GetBool(DISCO_THEME, false);
        var candyTheme = ExtendedPlayerPrefs.GetBool(CANDY_THEME, false);
        var robotTheme = ExtendedPlayerPrefs.GetBool(ROBOT_THEME, false);

        if(snowTheme)
            unlockedThemes.Add("Snow");

        if(desertTheme)
            unlockedThemes.Add("Desert");

        if(discoTheme)
            unlockedThemes.Add("Disco");

        if(candyTheme)
            unlockedThemes.Add("Candy");

        if(robotTheme)
            unlockedThemes.Add("Robot");

        return unlockedThemes;
    }


    /// <summary>
    /// Forwards to ExtendedPlayerPrefs.Flush.
    /// </summary>
    public static void Flush() {
        ExtendedPlayerPrefs.Flush();
    }
}
