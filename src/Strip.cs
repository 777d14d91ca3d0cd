/*
 * Drives one animated banner strip whose look, text and click behavior come from a preset type.
 * ActivateStripNew sets layout, applies the preset through SetStripNew and SetText, then plays an
 * open sequence that grows the strip, slides the text in and finally animates the icon or, for the
 * character purchase type, a purchase button. DisableStrip kills tweens, parks everything
 * off-screen and hides the object. For the gift-countdown type, Update rewrites the text each
 * frame and swaps to the gift-ready preset once the gift manager reports a gift ready.
 */
using DG.Tweening;
using QUADETRA.QUADETRACockpit;
using QUADETRA.QUADETRAGifts;
using QUADETRA.POAIAP;
using QUADETRA.QUADETRAUtils;
using QUADETRA.QUADETRAUtils.C_Sharp.mod001;
using System;
using UnityEngine;
using UnityEngine.UI;

public class Strip : BaseInternetButtonScript
{
    /// <summary>
    /// Sequences are kept in fields so KillTweens can stop them when the strip is disabled.
    /// </summary>
    private Sequence stripOpenSeq;
    private Sequence stripCloseSeq;
    private Sequence iconSeq;
    private Sequence iapIconSeq;


    private RectTransform stripRect;
    private RawImage stripImage;
    private Button stripButton;
    private Image stripIcon;
    private Text stripText;
    private RectTransform iapButton;
    private Text iapButtonText;


    /// <summary>
    /// Set while shown; ActivateStripNew returns early when it is set, so DisableStrip must run
    /// before another preset can be shown.
    /// </summary>
    private bool isActive;
    /// <summary>
    /// Preset now shown; its stripType picks the text, the icon path and the click action, and it
    /// is None after Awake and ResetStrip.
    /// </summary>
    private StripManager.StripPreset currStripPreset;


    GiftManager m_giftManager;
    private string timeToGiftText;


    /// <summary>
    /// True only while the gift-countdown preset is shown; Update uses it to refresh the countdown
    /// text.
    /// </summary>
    private bool isGiftIn;
    private float targetStripHeight;
    /// <summary>
    /// Set only for the character purchase type and cleared in DisableStrip.
    /// </summary>
    private StripCharacter _currStripCharacter;


    private void Awake()
    {
        stripRect = GetComponent<RectTransform>();
        stripImage = GetComponent<RawImage>();
        stripButton = GetComponent<Button>();
        // FindChild looks up direct children by these names; if one is missing, the GetComponent
        // call throws a null reference exception.
        stripIcon = transform.FindChild("Image").GetComponent<Image>();
        stripText = transform.FindChild("Text").GetComponent<Text>();
        iapButton = transform.FindChild("IAPButton").GetComponent<RectTransform>();
        iapButtonText = iapButton.transform.FindChild("Text").GetComponent<Text>();
        iapButton.gameObject.SetActive(false);
        m_giftManager = GiftsFactory.GetGiftManager(GiftsIdentifiers.SillySlideGiftManager);
        // None until a preset is applied, so an early click only runs the base handling.
        currStripPreset.stripType = StripManager.StripType.None;
    }

    private void ResetStrip()
    {
        currStripPreset.stripType = StripManager.StripType.None;
        // Collapsed to zero height with all content parked 2000 units left, which are the start
        // values the open animation moves from.
        stripRect.sizeDelta = new Vector2(2000f, 0f);
        stripText.GetComponent<RectTransform>().anchoredPosition = new Vector2(-2000f, 10f);
        stripIcon.GetComponent<RectTransform>().anchoredPosition = new Vector2(-2000f, 0f);
        iapButton.anchoredPosition = new Vector2(-2000f, iapButton.anchoredPosition.y);
        stripIcon.sprite = null;
        // Size 120 undoes the smaller 90 set for the purchase strip.
        stripText.fontSize = 120;
    }

    public void ActivateStripNew(StripManager.StripPreset stripPreset, float yPos, float delay = 0f, float stripHeight = 300f)
    {


        if (isActive)
        {
            return;
        }

        gameObject.SetActive(true);
        isActive = true;
        // The purchase type fetches its character before SetStripNew, because SetText reads that
        // character's display text.
        if (stripPreset.stripType==StripManager.StripType.BLUE_CharIAP)
        {
            // Text sits higher (Y 50) and smaller than the default (Y 10, size 120), with the
            // price button placed below it.
            stripText.GetComponent<RectTransform>().anchoredPosition = new Vector2(-2000f, 50f);
            stripText.fontSize = 90;
            _currStripCharacter = StripManager.Instance.GetStripCharacter();
            _currStripCharacter.ActivateStripCharacter();
            iapButton.gameObject.SetActive(true);
            iapButtonText.text = _currStripCharacter.GetCharacterDisplayPrice();

            if (_currStripCharacter.characterStripProductEnum == IAPProductEnum.GoldMiner)
            {
                iapButton.anchoredPosition = new Vector2(iapButton.anchoredPosition.x, -125f);
            }
            else
            {
                iapButton.anchoredPosition = new Vector2(iapButton.anchoredPosition.x, -75f);
            }

            StripManager.Instance.ActivateLight();
        }
        targetStripHeight = stripHeight;
        // Only Y comes from the caller; X is fixed at 0.
        stripRect.anchoredPosition = new Vector2(0f, yPos);
        SetStripNew(stripPreset);
        this.DoStripAnimation(delay);
    }

    private void SetStripNew(StripManager.StripPreset stripPreset)
    {

        stripImage.color = stripPreset.stripColor;
        this.SetText(stripPreset);

        // The icon is optional; with no sprite, the open sequence skips the icon animation because
        // it checks stripIcon.sprite.
        if (stripPreset.stripIcon != null)
        {
            stripIcon.sprite = stripPreset.stripIcon;
            stripIcon.SetNativeSize();
        }
        else
        {
            stripIcon.sprite = null;
        }

        // Stored last, so SetText above must read the preset argument; DoStripAnimation reads this
        // field afterwards.
        currStripPreset = stripPreset;
    }

    public void DisableStrip()
    {
        // Cleared first so Update stops writing the countdown over the next preset's text.
        isGiftIn = false;

        // Reads the preset still stored, since ResetStrip below sets it to None.
        if (currStripPreset.stripType==StripManager.StripType.BLUE_CharIAP)
        {
            iapButton.gameObject.SetActive(false);
            _currStripCharacter.DisableStripCharacter();
            _currStripCharacter = null;

            StripManager.Instance.DisableLight();
        }

        // Tweens are killed before the reset so none keeps moving the parked elements.
        KillTweens();
        this.ResetStrip();
        gameObject.SetActive(false);
        isActive = false;
    }

    /// <summary>
    /// Stops running open, icon and IAP button sequences so they cannot move objects after a reset.
    /// </summary>
    private void KillTweens()
    {
        if (stripOpenSeq != null && stripOpenSeq.IsPlaying())
        {
            stripOpenSeq.Kill();
        }

        if (stripCloseSeq != null && stripCloseSeq.IsPlaying())
        {
            stripCloseSeq.Kill();
        }

        if (iconSeq != null && iconSeq.IsPlaying())
        {
            iconSeq.Kill();
        }

        if (iapIconSeq != null && iapIconSeq.IsPlaying())
        {
            iapIconSeq.Kill();
        }
    }

    private void SetText(StripManager.StripPreset preset)
    {

        switch (preset.stripType)
        {
            case StripManager.StripType.None:
                break;
            case StripManager.StripType.BLUE_CoinsToGo:
                // Coins left to 500, e.g. 380 owned gives "120 " plus the preset text; exactly 1
                // uses a fixed singular line.
                int coinsToGo= 500 - GamePrefs.GetCoins();
                if(coinsToGo == 1)
                {
                    stripText.text = "1 COIN TO GO";
                }
                else
                {
                    stripText.text = coinsToGo.ToString() + " " + preset.stripText;
                }
                break;
            case StripManager.StripType.RED_EarnCoins:
                stripText.text = preset.stripText;
                break;
            case StripManager.StripType.RED_CoinsEarned:
                int coinsEarned = StripManager.Instance.GetCoinsEarned();
                stripText.text = coinsEarned.ToString() + " " + preset.stripText;
                break;
            case StripManager.StripType.BLUE_WinAPrize:
                stripText.text = preset.stripText;
                break;
            case StripManager.StripType.PURPLE_NewRecord:
                stripText.text = preset.stripText;
                break;
            case StripManager.StripType.PURPLE_GiftIn:
                // No text is set here; DisplayTimeToGift fills in the countdown each frame.
                isGiftIn = true;
                break;
            case StripManager.StripType.ORANGE_RateGame:
                stripText.text = preset.stripText;
                break;
            case StripManager.StripType.PURPLE_GiftReady:
                stripText.text = preset.stripText;
                break;
            case StripManager.StripType.BLUE_CharIAP:
                // Reads _currStripCharacter, which ActivateStripNew sets before SetStripNew for
                // this type.
                stripText.text = _currStripCharacter.GetCharacterDisplayText();
                break;
            case StripManager.StripType.BLUE_ThankYou:
                stripText.text = preset.stripText;
                break;
        }
    }

    private void DoStripAnimation(float delay = 0f)
    {

        stripOpenSeq = DOTween.Sequence();
        // Order: delay, grow to targetStripHeight in 0.18 s, woosh sound, text slides to the
        // preset X in 0.37 s, then the icon or the purchase button animates.
        stripOpenSeq.SetDelay(delay).
            Append(DOTween.To(this.DoScaleStripAnimation, 0f, targetStripHeight, 0.18f).SetEase(Ease.OutQuad)).
            AppendCallback(delegate ()
            {
                SingletonGO<SoundManager>.Instance.PlaySound(SingletonGO<SoundManager>.Instance.woosh);
            }).
            Append(stripText.transform.DOLocalMoveX(currStripPreset.stripTextXPos, 0.37f, false).SetEase(Ease.OutQuad)).
            AppendCallback(delegate ()
            {
                // Evaluated when the callback fires, about 0.55 s after the delay, against the
                // preset SetStripNew stored.
                if (currStripPreset.stripType==StripManager.StripType.BLUE_CharIAP)
                {
                    DoIAPIconAnimation();
                }
                else if (stripIcon.sprite != null)
                {
                    DoIconAnimation();
                }
            });
    }

    /// <summary>
    /// Setter for the DOTween.To in DoStripAnimation; width stays 2000, so only the height
    /// animates.
    /// </summary>
    private void DoScaleStripAnimation(float value)
    {
        stripRect.sizeDelta = new Vector2(2000f, value);
    }

    private void DoIconAnimation()
    {

        iconSeq = DOTween.Sequence();
        // Slides the icon to X 475, plays a sound, then scales it to 1.75 and settles it at 1.5.
        iconSeq.Append(stripIcon.transform.DOLocalMoveX(475f, 0.37f, false).SetEase(Ease.OutQuad)).
            AppendCallback(delegate ()
            {
                SingletonGO<SoundManager>.Instance.PlaySound(SingletonGO<SoundManager>.Instance.buttonAppears);
            }).
            Append(stripIcon.transform.DOScale(1.75f, 0.18f).SetEase(Ease.OutQuad)).
            Append(stripIcon.transform.DOScale(1.5f, 0.18f).SetEase(Ease.InQuad));
    }

    private void DoIAPIconAnimation()
    {
        iapIconSeq = DOTween.Sequence();
        // Same pattern for the purchase button: slide to X -175, then scale 0.8 settling at 0.625.
        iapIconSeq.Append(iapButton.transform.DOLocalMoveX(-175f, 0.37f, false).SetEase(Ease.OutQuad)).
            AppendCallback(delegate ()
            {
                SingletonGO<SoundManager>.Instance.PlaySound(SingletonGO<SoundManager>.Instance.buttonAppears);
            }).
            Append(iapButton.transform.DOScale(0.8f, 0.18f).SetEase(Ease.OutQuad)).
            Append(iapButton.transform.DOScale(0.625f, 0.18f).SetEase(Ease.InQuad));
    }

    public void StripButtonClicked()
    {
        // Types whose case only breaks do nothing, as do None and BLUE_ThankYou, which have no
        // case; prize and gift-ready act directly, and the other four call ButtonClicked.
        switch (currStripPreset.stripType)
        {
            case StripManager.StripType.BLUE_CoinsToGo:
                break;


            case StripManager.StripType.BLUE_WinAPrize:
                WinAPrizeAction();
                break;
            case StripManager.StripType.RED_EarnCoins:
                ButtonClicked();
                break;
            case StripManager.StripType.RED_CoinsEarned:
                break;
            case StripManager.StripType.PURPLE_NewRecord:
                ButtonClicked();
                break;
            case StripManager.StripType.PURPLE_GiftIn:
                break;
            case StripManager.StripType.ORANGE_RateGame:
                ButtonClicked();
                break;
            case StripManager.StripType.PURPLE_GiftReady:
                CollectFreeGift();
                break;

            case StripManager.StripType.BLUE_CharIAP:
                ButtonClicked();
                break;
        }
    }

    private void NewRecordAction()
    {
        SingletonGO<SoundManager>.Instance.PlaySound(SingletonGO<SoundManager>.Instance.buttonClick);

        Cockpit.WillLeaveForActions();
        SillyProductUtils.ShowInviteView("OMG! I just sled " + GamePrefs.GetBest().ToString() + "m! #SillySlide");
    }

    private void EarnCoinsAction()
    {
        SingletonGO<SoundManager>.Instance.PlaySound(SingletonGO<SoundManager>.Instance.buttonClick);
        // Without a ready rewarded video, the click only plays the sound.
        if (SyncObject<AdsManager>.Instance.HasRewardedVideo())
        {
            SyncObject<AdsManager>.Instance.ShowRewardedVideo();
        }
    }

    private void WinAPrizeAction()
    {
        SingletonGO<SoundManager>.Instance.PlaySound(SingletonGO<SoundManager>.Instance.buttonClick);
        PrizeMachineManager.Instance.ActivatePrizeScreen();
    }

    private void RateGameAction()
    {
        SingletonGO<SoundManager>.Instance.PlaySound(SingletonGO<SoundManager>.Instance.buttonClick);
        GamePrefs.SetRateUsClicked();
        Cockpit.WillLeaveForActions();
        Application.OpenURL(StoreURL.GetStoreURL());

    }

    private void CollectFreeGift()
    {
        SingletonGO<SoundManager>.Instance.PlaySound(SingletonGO<SoundManager>.Instance.buttonClick);
        GiftUI.Instance.ActivateFreeGiftScreen();
    }

    private void DoCharIAP()
    {
        // When offline, nothing happens beyond the base handling.
        if (Utils.IsOnline)
        {
            Cockpit.WillLeaveForActions();
            SingletonGO<GameManager>.Instance.PleaseWaitScript.ActivatePleaseWait();

            // The wait overlay stays up until this callback runs and is hidden on both success and
            // failure.
            IAP.Purchase(_currStripCharacter.characterStripProductEnum, delegate (bool obj)
            {
                if (obj)
                {
                    // On success, the skin is unlocked, made active and applied to the player, ads
                    // are turned off if still on, and the strip manager is told the purchase
                    // returned.
                    SingletonGO<SSManager>.Instance.UnlockSkin(_currStripCharacter.characterStripIndex);
                    SingletonGO<SSManager>.Instance.SetActiveSkinIndexOrder(_currStripCharacter.characterStripIndex);
                    SingletonGO<GameManager>.Instance.PlayerManagerScript.SetPlayer(SingletonGO<SSManager>.Instance.GetActiveSkinIndex());
                    if (!Cockpit.AdsFree)
                    {
                        Cockpit.AdsFreeAcquired();
                    }
                    StripManager.Instance.ReturnFromCharacterPurchase();
                }
                SingletonGO<GameManager>.Instance.PleaseWaitScript.DisablePleaseWait();
            });
        }
    }

    private string TimeToGiftUpdate(TimeSpan timeLeft)
    {
        // Adding one second rounds the display up, e.g. 4 min 59.3 s left shows 05:00 rather than
        // 04:59.
        timeLeft = timeLeft.Add(new TimeSpan(0, 0, 1));
        string result;

        // The hours field is shown only when it is at least one, and days are not included, so 25
        // hours shows as 01:00:00.
        if (timeLeft.Hours > 0)
        {
            result = timeLeft.Hours.ToString("D2") + ":" + timeLeft.Minutes.ToString("D2") + ":" + timeLeft.Seconds.ToString("D2");
        }
        else
        {
            result = timeLeft.Minutes.ToString("D2") + ":" + timeLeft.Seconds.ToString("D2");
        }

        return result;
    }

    private void Update()
    {
        DisplayTimeToGift();
    }

    private void DisplayTimeToGift()
    {
        if (isGiftIn)
        {
            stripText.text = "FREE GIFT IN " + TimeToGiftUpdate(m_giftManager.TimeLeftToGift());

            // When the gift is ready, the strip replaces itself with the gift-ready preset at the
            // same Y; DisableStrip clears isActive so ActivateStripNew is not ignored, and it
            // leaves anchoredPosition untouched, so the old Y is still read.
            if (m_giftManager.IsGiftReady())
            {
                DisableStrip();
                StripManager.StripPreset freeGiftReady = StripManager.Instance.stripPresetsList.Find(x => x.stripType== StripManager.StripType.PURPLE_GiftReady);
                ActivateStripNew(freeGiftReady, stripRect.anchoredPosition.y);
            }
        }
    }

    /// <summary>
    /// Runs the base handling first, then the action for the four types that have one; any other
    /// type does nothing more here.
    /// </summary>
    protected override void ButtonClickAction()
    {
        base.ButtonClickAction();
        switch(currStripPreset.stripType)
        {
            case StripManager.StripType.RED_EarnCoins:
                EarnCoinsAction();
                break;
            case StripManager.StripType.PURPLE_NewRecord:
                NewRecordAction();
                break;

            case StripManager.StripType.ORANGE_RateGame:
                RateGameAction();
                break;

            case StripManager.StripType.BLUE_CharIAP:
                DoCharIAP();
                break;


        }
    }


}
