/*
 * Keeps a prize object hidden from Awake until it is unlocked, then plays a DOTween grow, shrink
 * and double spin before switching to an endless slow spin; disabling stops those tweens and hides
 * it again.
 */
using DG.Tweening;
using UnityEngine;

public class PrizeCharacter : MonoBehaviour {
    public bool themeOpener = false;
    public enum CharacterRarity {
        Common = 0,
        Rare = 1
    }
    public CharacterRarity rarity = CharacterRarity.Common;
    public GameManager.GameTheme theme;
    public IAPProductEnum identifier;
    public int storeIndex;
    private Vector3 originalScale;

    private void Awake() {
        // Captured before any tween runs, so each unlock scales relative to the authored size.
        originalScale = transform.localScale;
        gameObject.SetActive( false );
    }

    public void UnlockPrize() {
        gameObject.SetActive( true );
        UnlockAnimation();
    }

    public void DisablePrize() {
        if( DOTween.IsTweening( transform ) ) {
            // Stops the endless spin loop along with any unlock tweens still running.
            DOTween.Kill( transform );
        }
        gameObject.SetActive( false );
    }

    // logic - HELPERS //
    private void RotateLoopAnimation() {
        transform.DOLocalRotate( new Vector3( 0, -360, 0 ), 3, RotateMode.LocalAxisAdd )
            .SetEase( Ease.Linear )
            .SetLoops( -1, LoopType.Restart );
    }

    private void UnlockAnimation() {
        transform.DOScale( originalScale * 1.5f, 0.7f )
            .SetEase( Ease.OutQuad );

        // The 0.7 s delay starts the shrink as the growth ends, so scaling totals 1.2 s, matching
        // the rotation.
        transform.DOScale( originalScale, 0.5f )
            .SetEase( Ease.InQuad )
            .SetDelay( 0.7f );
        // Two full turns over 1.2 s, then hands off to the 3 s-per-turn loop.
        transform.DOLocalRotate( new Vector3( 0, -720, 0 ), 1.2f, RotateMode.LocalAxisAdd )
            .SetEase( Ease.OutQuad )
            .OnComplete( () => { RotateLoopAnimation(); } );
    }
}
