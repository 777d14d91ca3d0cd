/*
 * Runs the free-gift screen. Opening it hides the weather, the game-over holder and the HUD, and
 * restores this screen's colours, texts and positions. GetGift then plays a shake and a white
 * flash, awards a rounded random coin amount stored in GamePrefs, and animates a "+N" text. When
 * that text animation ends, FadeOut tells the gift manager the gift was collected, brings back the
 * weather, the game-over holder and the HUD, and fades the screen before deactivating it. While
 * enabled, the component forwards the notification extension's before-dialog event to the Cockpit.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using QUADETRA;
using QUADETRAUtils = QUADETRA.QUADETRAUtils;
using QUADETRA.QUADETRAGifts;
using QUADETRA.QUADETRACockpit;

public class GiftUI : MonoBehaviour {

    [HideInInspector] public static GiftUI Instance;
    public GameObject directionalLight;

    public GameObject gift;
    public Image freeGiftButtonImage;
    public Button freeGiftButton;
    public Text coinsText;
    public Text earnedCoinsText;
    public RawImage whiteBG;
    public RawImage blueBG;
    public Image coinImage;
    Sequence freeGiftSeq;
    Sequence earnCoinsSeq;
    Sequence fadeOutSeq;

    private GiftManager m_giftManager;

    void Awake() {
        // As with the prize machine, a duplicate destroys itself and leaves Instance as it is.
        if( Instance != null && Instance != this ) {
            Destroy( this.gameObject );
            return;
        }
        Instance = this;

        // The manager is fetched once here and used by FadeOut to record the collection.
        m_giftManager = GiftsFactory.GetGiftManager( GiftsIdentifiers.SillySlideGiftManager );
        // Awake ends by hiding the screen, so it appears only through ActivateFreeGiftScreen.
        DisableFreeGiftScreen();
    }

    void OnEnable() {
        // The handler is attached only between OnEnable and OnDisable, so it reacts only while
        // this object is active.
        GiftLocalNotificationExtension.OnBeforePresentingDialog += OnBeforeDialog;
    }

    void OnDisable() {
        GiftLocalNotificationExtension.OnBeforePresentingDialog -= OnBeforeDialog;
    }

    public void ActivateFreeGiftScreen() {
        this.gameObject.SetActive( true );
        this.directionalLight.SetActive( true );

        WeatherManager.Instance.DisableCurrWeather();

        QUADETRAUtils.SingletonGO<GameManager>.Instance.GameoverScript.SetGameoverHolder( false );
        QUADETRAUtils.SingletonGO<GameManager>.Instance.GameUIScript.DisableGameUI();

        gift.gameObject.SetActive( true );
        freeGiftButton.gameObject.SetActive( true );
        freeGiftButtonImage.gameObject.SetActive( true );
        earnedCoinsText.gameObject.SetActive( false );

        // Undoes what the previous run changed: the earned text was moved up and faded, and
        // FadeOut faded the blue background, the coin count and the coin image to zero alpha.
        earnedCoinsText.transform.localPosition = Vector3.zero;
        earnedCoinsText.color = new Color( 1f, 1f, 1f, 1f );
        coinImage.color = new Color( 1f, 1f, 1f, 1f );
        coinsText.color = new Color( 1f, 1f, 1f, 1f );
        blueBG.color = new Color( blueBG.color.r, blueBG.color.g, blueBG.color.b, 1f );
        coinsText.text = GamePrefs.GetCoins().ToString();
    }

    public void DisableFreeGiftScreen() {
        this.directionalLight.SetActive( false );
        this.gameObject.SetActive( false );
    }

    public void GetGift() {
        bool firstGifts = false;
        // Saved values up to 2 are incremented and mark this as a first gift, so counting from 0
        // there are three first gifts. Once the value reaches 3, it stays fixed and later gifts
        // use the smaller range.
        int giftSeqIndex = GamePrefs.GetCurrentGiftSeqIndex();
        if( giftSeqIndex <= 2 ) {
            giftSeqIndex++;
            GamePrefs.SetCurrentGiftSeqIndex( giftSeqIndex );
            firstGifts = true;
        }

        // The button is hidden at once, so the gift cannot be opened again while the sequence
        // runs.
        freeGiftButton.gameObject.SetActive( false );
        freeGiftButtonImage.gameObject.SetActive( false );

        QUADETRAUtils.SingletonGO<SoundManager>.Instance.PlaySound( QUADETRAUtils.SingletonGO<SoundManager>.Instance.Prize_MachineShake );

        // The sequence is a 1.5 s shake, then a 0.1 s fade to white, then a 0.1 s fade back, then
        // the coin award in OnComplete. The fade-in's own OnComplete plays the prize sound and
        // hides the gift while the screen is fully white.
        freeGiftSeq = DOTween.Sequence()
                            .Append( gift.transform.DOShakePosition( 1.5f, 75f, 70, 90f ) )
                            .Append( whiteBG.DOFade( 1f, 0.1f )
                                .OnComplete( () => { QUADETRAUtils.SingletonGO<SoundManager>.Instance.PlaySound( QUADETRAUtils.SingletonGO<SoundManager>.Instance.Prize_PrizeAppears ); gift.gameObject.SetActive( false ); } ) )
                            .Append( whiteBG.DOFade( 0f, 0.1f ) )
                            .OnComplete( () => {
                                int coinsNum = 0;
                                // Integer Random.Range excludes the upper bound, so first gifts
                                // draw 540–619 and later gifts 280–359 before rounding. For
                                // example, 617 becomes 620 and 284 becomes 280.
                                if( firstGifts ) {
                                    coinsNum = Random.Range( 540, 620 );
                                }else {
                                    coinsNum = Random.Range( 280, 360 );
                                }
                                coinsNum = RoundNum( coinsNum );
                                int currCoins = GamePrefs.GetCoins();
                                int newCoins = currCoins + coinsNum;
                                // The new total is saved to GamePrefs before the collectables view
                                // refreshes and the earn-coins animation starts.
                                GamePrefs.SetCoins( newCoins );
                                coinsText.text = newCoins.ToString();

                                CollectablesManager.Instance.RefreshCoins();
                                EarnCoinsAnimationManager.Instance.ActivateEarnCoinsAnimation();

                                earnedCoinsText.gameObject.SetActive( true );
                                earnedCoinsText.text = "+" + coinsNum.ToString();
                                // FadeOut runs when this 1.5 s rise and fade completes, so the
                                // whole gift takes about 3.2 s from the tap (1.5 + 0.1 + 0.1 +
                                // 1.5).
                                earnCoinsSeq = DOTween.Sequence()
                                    .Append( earnedCoinsText.transform.DOLocalMoveY( 750f, 1.5f ).SetEase( Ease.InQuad ) )
                                    .Join( earnedCoinsText.DOFade( 0f, 1.5f ).SetEase( Ease.InQuad ) )
                                    .OnComplete( () => FadeOut() );
                            } );
    }

    /// <summary>
    /// Rounds to the nearest multiple of 10, with a last digit of 5 going up: 285 becomes 290 and
    /// 284 becomes 280.
    /// </summary>
    private int RoundNum( int num ) {
        int remainder = num % 10;

        if( remainder >= 5 ) {
            return num - remainder + 10;
        }else {
            return num - remainder;
        }
    }

    private void FadeOut() {
        // The gift is marked as collected before the other screens are restored. The fade then
        // runs on this screen's own elements, which deactivate when it ends.
        m_giftManager.CollectGift();

        StripManager.Instance.ExitFromGift();
        WeatherManager.Instance.ActivateCurrWeather();
        QUADETRAUtils.SingletonGO<GameManager>.Instance.GameoverScript.SetGameoverHolder( true );
        QUADETRAUtils.SingletonGO<GameManager>.Instance.GameUIScript.ActivateGameUI();

        fadeOutSeq = DOTween.Sequence()
            .Append( blueBG.DOFade( 0f, 0.74f ).SetEase( Ease.OutSine ) )
            .Join( coinsText.DOFade( 0f, 0.74f ).SetEase( Ease.OutSine ) )
            .Join( coinImage.DOFade( 0f, 0.74f).SetEase( Ease.OutSine ) )
            .OnComplete( () => DisableFreeGiftScreen() );
    }

    private void OnBeforeDialog() {
        Cockpit.WillLeaveForActions();
    }
}
