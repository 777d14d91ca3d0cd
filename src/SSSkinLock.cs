using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// The lock drawn over one skin of the carousel (a direct child of the SSSkin).
/// </summary>
public class SSSkinLock : MonoBehaviour
{
    public Image SSSkinLock_Image;

    public virtual void SetSkinLock(bool set)
    {
        if (SSSkinLock_Image == null)
        {
            SSSkinLock_Image = GetComponent<Image>();
        }
        SSSkinLock_Image.enabled = set;
        SSSkinLock_Image.color = Color.white;
    }

    /// <summary>
    /// Shakes the lock to tell that the skin can't be unlocked yet.
    /// </summary>
    public virtual void AnimateSkinLock()
    {
        if (!DOTween.IsTweening(transform))
        {
            transform.DOShakePosition(0.5f, 10f, 20, 90f);
        }
    }
}
