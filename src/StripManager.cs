/*
 * Picks the strips shown after a game over and lays them out in the strip slots. ActivateStrips
 * chooses the first list. Every later event then redraws from currTypes, the list last shown,
 * either unchanged or with one type swapped through Replace. Those events are a rewarded video, a
 * character purchase, or a return from the prize machine or a gift. ShowStrips re-evaluates the
 * coin and gift strips on each call, so they reflect the current coins and gift. Awake must run
 * first because it sets Instance and the gift manager.
 */
using System.Collections.Generic;
using QUADETRA.QUADETRACockpit;
using QUADETRA.QUADETRAGifts;
using QUADETRA.QUADETRAUtils;
using UnityEngine;

/// <summary>
/// Fills the game-over strip slots, top to bottom, with the strips that apply after a run.
/// </summary>
public class StripManager : MonoBehaviour
{
    public enum StripType
    {
        None, BLUE_CoinsToGo, RED_EarnCoins, RED_CoinsEarned, BLUE_WinAPrize, PURPLE_NewRecord, PURPLE_GiftIn,
        ORANGE_RateGame, PURPLE_GiftReady, BLUE_CharIAP, BLUE_ThankYou
    }

    [System.Serializable]
    public struct StripPreset
    {
        public StripType stripType;
        public Color stripColor;
        public Sprite stripIcon;
        public string stripText;
        public float stripTextXPos;
    }

    public static StripManager Instance;

    public List<StripPreset> stripPresetsList;
    public List<Strip> strips;
    public List<StripCharacter> stripCharacters;
    public GameObject characterLight;
    /// <summary>
    /// Slot i is placed at firstStripY - i * stripSpacing and starts after i * stripDelay; with the
    /// defaults the third slot (i = 2) goes to y = -240 after 0.2 s.
    /// </summary>
    public float firstStripY = 400f;
    public float stripSpacing = 320f;
    public float stripDelay = 0.1f;
    public float stripHeight = 300f;

    private List<StripType> currTypes = new List<StripType>();
    private int coinsEarned;
    private GiftManager giftManager;

    private void Awake()
    {
        Instance = this;
        giftManager = GiftsFactory.GetGiftManager(GiftsIdentifiers.SillySlideGiftManager);
    }

    private void OnEnable()
    {
        AdsManager.OnRewardedVideoWatched += RewardedVideoWatched;
    }

    private void OnDisable()
    {
        AdsManager.OnRewardedVideoWatched -= RewardedVideoWatched;
    }

    /// <summary>
    /// After a game over: new record, prize or coins to go, gift ready or gift countdown, earn coins when a
    /// rewarded video is loaded, rate the game every fifth game over until rated, then a character to buy.
    /// </summary>
    public void ActivateStrips()
    {
        List<StripType> types = new List<StripType>();
        if (SingletonGO<GameManager>.Instance.newBest)
        {
            types.Add(StripType.PURPLE_NewRecord);
        }
        types.Add(StripType.BLUE_CoinsToGo);
        types.Add(StripType.PURPLE_GiftIn);
        if (SyncObject<AdsManager>.Instance.HasRewardedVideo())
        {
            types.Add(StripType.RED_EarnCoins);
        }
        // The counter grows on every game over and is saved at once; while no rate click is
        // recorded, game overs 5, 10, 15 and so on add the rate strip.
        int rateUsCounter = GamePrefs.GetRateUsCounter() + 1;
        GamePrefs.SetRateUsCounter(rateUsCounter);
        if (!GamePrefs.GetRateUsClicked() && rateUsCounter % 5 == 0)
        {
            types.Add(StripType.ORANGE_RateGame);
        }
        types.Add(StripType.BLUE_CharIAP);
        ShowStrips(types);
    }

    public void ResetStrips()
    {
        foreach (Strip strip in strips)
        {
            if (strip.gameObject.activeSelf)
            {
                strip.DisableStrip();
            }
        }
    }

    public void ExitFromPrizeMachine()
    {
        ShowStrips(currTypes);
    }

    public void ExitFromGift()
    {
        ShowStrips(currTypes);
    }

    public void ReturnFromCharacterPurchase()
    {
        // If the character strip was dropped from currTypes, Replace appends ThankYou at the end
        // instead.
        ShowStrips(Replace(StripType.BLUE_CharIAP, StripType.BLUE_ThankYou));
    }

    public StripCharacter GetStripCharacter()
    {
        // The first strip character, in list order, whose skin index is not owned; null once all
        // are owned, which makes ShowStrips leave out the character strip.
        return stripCharacters.Find(x => !SingletonGO<SSManager>.Instance.IsSkinOwned(x.characterStripIndex));
    }

    public void ActivateLight()
    {
        characterLight.SetActive(true);
    }

    public void DisableLight()
    {
        characterLight.SetActive(false);
    }

    public int GetCoinsEarned()
    {
        return coinsEarned;
    }

    /// <summary>
    /// Handler for the AdsManager event, subscribed only while this object is enabled; the coins
    /// are credited and saved before the redraw, so the coin strip is judged on the new total.
    /// </summary>
    private void RewardedVideoWatched(int coins)
    {
        coinsEarned = coins;
        GamePrefs.SetCoins(GamePrefs.GetCoins() + coins);
        GamePrefs.Flush();
        CollectablesManager.Instance.RefreshCoins();
        ShowStrips(Replace(StripType.RED_EarnCoins, StripType.RED_CoinsEarned));
    }

    private List<StripType> Replace(StripType from, StripType to)
    {
        List<StripType> types = new List<StripType>(currTypes);
        // Only the first occurrence is swapped; when the type is absent, the new one is appended,
        // so it appears even though its counterpart was never shown.
        int index = types.IndexOf(from);
        if (index >= 0)
        {
            types[index] = to;
        }
        else
        {
            types.Add(to);
        }
        return types;
    }

    /// <summary>
    /// Shows the strips for the current coins and gift (prize or coins to go, gift ready or countdown),
    /// leaving out the character strip once every strip character is owned.
    /// </summary>
    private void ShowStrips(List<StripType> types)
    {
        ResetStrips();
        List<StripType> shown = new List<StripType>();
        foreach (StripType type in types)
        {
            StripType current = type;
            if (type == StripType.BLUE_CoinsToGo || type == StripType.BLUE_WinAPrize)
            {
                // Either coin variant is re-chosen from the saved coins: 500 or more gives the
                // prize strip, e.g. 480 coins plus a 50-coin video makes 530 and switches to
                // WinAPrize.
                current = GamePrefs.GetCoins() >= 500 ? StripType.BLUE_WinAPrize : StripType.BLUE_CoinsToGo;
            }
            else if (type == StripType.PURPLE_GiftIn || type == StripType.PURPLE_GiftReady)
            {
                current = giftManager.IsGiftReady() ? StripType.PURPLE_GiftReady : StripType.PURPLE_GiftIn;
            }
            else if (type == StripType.BLUE_CharIAP && GetStripCharacter() == null)
            {
                continue;
            }
            shown.Add(current);
        }
        currTypes = shown;

        // Types beyond the number of slots are not drawn, though they stay in currTypes.
        for (int i = 0; i < shown.Count && i < strips.Count; i++)
        {
            // Find on a list of structs gives a default preset (type None, no icon, empty text)
            // when no preset matches.
            StripPreset preset = stripPresetsList.Find(x => x.stripType == shown[i]);
            strips[i].ActivateStripNew(preset, firstStripY - i * stripSpacing, i * stripDelay, stripHeight);
        }
    }
}
