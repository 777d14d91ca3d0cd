/*
 * Controls the game-over panel. Its four buttons wait 1500 units below, slide up to -1000 together
 * when the panel opens, and their Button components are enabled only once that slide finishes.
 * DisableGameover kills a running slide, moves the buttons back down and deactivates them. The
 * isActive flag makes a repeated disable do nothing and gates the Escape key, which resets the
 * game through GameManager. SetGameoverHolder toggles only the holder object and the flag, so
 * other screens can hide the panel and later show it unchanged.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using QUADETRA;
using QUADETRAUtils = QUADETRA.QUADETRAUtils;

public class Gameover : MonoBehaviour {

    public Button playButton;
    public Button leaderboardButton;
    public Button shareButton;
    public Button settingsButton;

    private Sequence gameoverSeq;
    private Sequence gameoverOutSeq;
    private bool isActive;

    void Awake() {
        // Buttons start off-screen, so the first ActivateGameover slides them in from the same
        // place as later ones.
        ResetPositions();
    }

    private void ResetPositions() {
        // Only the local y changes; x and z are copied from the current transform.
        playButton.transform.localPosition = new Vector3( playButton.transform.localPosition.x, -1500f, playButton.transform.localPosition.z );
        leaderboardButton.transform.localPosition = new Vector3( leaderboardButton.transform.localPosition.x, -1500f, leaderboardButton.transform.localPosition.z );
        shareButton.transform.localPosition = new Vector3( shareButton.transform.localPosition.x, -1500f, shareButton.transform.localPosition.z );
        settingsButton.transform.localPosition = new Vector3( settingsButton.transform.localPosition.x, -1500f, settingsButton.transform.localPosition.z );
    }

    public void ActivateGameover() {
        this.gameObject.SetActive( true );
        isActive = true;
        ActivateGameobjects();

        // The four tweens are joined and move together over 0.5 s. The buttons become clickable
        // only in OnComplete, because DisableGameobjects left their Button components disabled.
        gameoverSeq = DOTween.Sequence()
                            .Append( leaderboardButton.transform.DOLocalMoveY( -1000f, 0.5f ).SetEase( Ease.OutSine ) )
                            .Join( playButton.transform.DOLocalMoveY( -1000f, 0.5f ).SetEase( Ease.OutSine ) )
                            .Join( settingsButton.transform.DOLocalMoveY( -1000f, 0.5f ).SetEase( Ease.OutSine ) )
                            .Join( shareButton.transform.DOLocalMoveY( -1000f, 0.5f ).SetEase( Ease.OutSine ) )
                            .OnComplete( () => { playButton.enabled = true; leaderboardButton.enabled = true; shareButton.enabled = true; settingsButton.enabled = true; } );
    }

    public void DisableGameover() {
        // Returns early when the panel is already inactive, so a second call does not repeat the
        // reset.
        if( !isActive ) return;

        // A slide-in still running would move the buttons back on-screen and re-enable them.
        if( gameoverSeq != null ) gameoverSeq.Kill();
        ResetPositions();
        DisableGameobjects();
        isActive = false;
        this.gameObject.SetActive( false );
    }

    /// <summary>
    /// Buttons keep their positions and enabled states, so hiding and showing the holder returns
    /// the panel as it was.
    /// </summary>
    public void SetGameoverHolder( bool activate ) {
        if( activate ) {
            this.gameObject.SetActive( true );
            isActive = true;
        }else {
            this.gameObject.SetActive( false );
            isActive = false;
        }
    }

    void Update() {
        // Escape resets the game only while the flag is set, which includes a panel shown through
        // SetGameoverHolder(true).
        if( Input.GetKeyDown( KeyCode.Escape ) && isActive ) {
            QUADETRAUtils.SingletonGO<GameManager>.Instance.ResetGame();
        }
    }

    private void ActivateGameobjects() {
        playButton.gameObject.SetActive( true );
        leaderboardButton.gameObject.SetActive( true );
        shareButton.gameObject.SetActive( true );
        settingsButton.gameObject.SetActive( true );
    }

    private void DisableGameobjects() {
        // Button components are disabled before their objects are hidden, so after reactivation
        // they stay unclickable until the slide-in OnComplete enables them again.
        leaderboardButton.enabled = false;
        playButton.enabled = false;
        shareButton.enabled = false;
        settingsButton.enabled = false;

        playButton.gameObject.SetActive( false );
        leaderboardButton.gameObject.SetActive( false );
        shareButton.gameObject.SetActive( false );
        settingsButton.gameObject.SetActive( false );
    }
}
