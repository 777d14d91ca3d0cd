using DG.Tweening;
using QUADETRA.QUADETRAUtils;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A full-screen cover: FadeIn shows it opaque and fades it out, then a new run starts.
/// </summary>
public class Transition : MonoBehaviour
{
    public RawImage fadeImage;

    public void FadeIn(float duration)
    {
        ActivateTransition();
        fadeImage.color = new Color(fadeImage.color.r, fadeImage.color.g, fadeImage.color.b, 1f);
        fadeImage.DOFade(0f, duration).SetEase(Ease.OutSine).OnComplete(() => SingletonGO<GameManager>.Instance.ResetGame());
    }

    public void ActivateTransition()
    {
        gameObject.SetActive(true);
    }

    public void DisableTransition()
    {
        gameObject.SetActive(false);
    }
}
