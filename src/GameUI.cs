/*
 * Drives the in-game HUD: it shows the current score, the best score and the coin count, taking
 * values either passed in or read from GamePrefs, and uses DOTween for the coin pulse and the
 * game-over transition. DoGameover grows the strip and the score font, and half a second later
 * reveals the stored best score when GameManager has flagged a new best. Reset puts the strip
 * height and font size back to the values that DoGameover animates from.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using QUADETRA;
using QUADETRAUtils = QUADETRA.QUADETRAUtils;

public class GameUI : MonoBehaviour {

    public RectTransform strip;
    public Text bestScoreText;
    public Text currScoreText;
    public Text coinText;
    Sequence coinTextAnimation;


    public void DisableGameUI() {
        this.gameObject.SetActive( false );
    }

    public void ActivateGameUI() {
        this.gameObject.SetActive( true );
        this.coinText.text = GamePrefs.GetCoins().ToString();
    }

    public void Reset() {
        // These are the start values of the game-over tweens (strip height 200, font 150), so the
        // next DoGameover starts from the same state.
        this.strip.sizeDelta = new Vector2( 0f, 200f );
        this.currScoreText.fontSize = 150;
    }

    public void RefreshCoinsText() {
        this.coinText.text = GamePrefs.GetCoins().ToString();
    }

    public void UpdateCoinsText( int coins ) {
        this.coinText.text = coins.ToString();
        DoCoinTextAnimation();
    }

    private void DoCoinTextAnimation() {
        // Each call builds a new sequence that scales up to 1.3 over 0.18 s and then back to 1,
        // about 0.36 s in total.
        coinTextAnimation = DOTween.Sequence()
                                    .Append( coinText.transform.DOScale( 1.3f, 0.18f ).SetEase( Ease.InSine ) )
                                    .Append( coinText.transform.DOScale( 1f, 0.18f ).SetEase( Ease.OutSine ) );
    }

    public void UpdateScoreText( int score ) {
        this.currScoreText.text = score.ToString();
    }

    public void UpdateBestScoreText() {
        this.bestScoreText.text = GamePrefs.GetBest().ToString();
    }

    public void DoGameover() {
        strip.DOSizeDelta( new Vector2( 0f, 300f ), 0.37f ).SetEase( Ease.OutSine );
        // DOTween tweens a float from 150 to 200 and passes each value to
        // DoScoreFontSizeAnimation, which truncates it to an int font size.
        DOTween.To( DoScoreFontSizeAnimation, 150, 200, 0.37f ).SetEase( Ease.OutSine );
        // Invoke finds the method by its name string, so renaming DoBestScoreAnimation stops this
        // call. The 0.5 s delay starts after the 0.37 s tweens have finished.
        Invoke( "DoBestScoreAnimation", 0.5f );
    }
    private void DoScoreFontSizeAnimation( float fontSize ) {
        this.currScoreText.fontSize = (int)fontSize;
    }

    public void DoBestScoreAnimation() {
        if( QUADETRAUtils.SingletonGO<GameManager>.Instance.newBest ) {
            bestScoreText.DOText( GamePrefs.GetBest().ToString(), 0.37f ).SetEase( Ease.OutSine );
        }
    }

    public void FirstSessionBestScoreAnimation() {
        // Four-digit and longer bests get the smaller font: 1000 uses 70, while 999 uses 90.
        if( GamePrefs.GetBest() > 999 ) {
            bestScoreText.fontSize = 70;
        } else {
            bestScoreText.fontSize = 90;
        }

        bestScoreText.DOText( GamePrefs.GetBest().ToString(), 0.37f ).SetEase( Ease.OutSine );
    }
}
