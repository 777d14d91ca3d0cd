using UnityEngine;
using UnityEngine.UI;
using QUADETRA.QUADETRAUtils;

/// <summary>
/// The store's play/buy button. SSManager sets its type for the centred skin; the host wires the
/// Button's onClick to ActionButtonClicked.
/// </summary>
public class SSActionButton : MonoBehaviour
{
    public enum SSActionButtonType
    {
        Play,
        Buy,
        Disabled
    }

    public SSActionButtonType SSActionButton_Type;
    /// <summary>
    /// The button's image (found on this object when not set) and the sprites it shows.
    /// </summary>
    public Image SSActionButton_Image;
    public Sprite SSActionButton_PlaySprite;
    public Sprite SSActionButton_BuySprite;

    #region METHODS
    public void SetButtonType(SSActionButtonType type)
    {
        SSActionButton_Type = type;
        Button button = GetComponent<Button>();
        if (button != null)
        {
            button.interactable = type != SSActionButtonType.Disabled;
        }

        if (type == SSActionButtonType.Play)
        {
            SetPlayImage();
        }
        else if (type == SSActionButtonType.Buy)
        {
            SetBuyImage();
        }
    }

    public void ActionButtonClicked()
    {
        SSManager manager = SingletonGO<SSManager>.Instance;
        SSSkin skin = manager.skinsOrder[manager.SS_CurrentSkinIndex];

        if (SSActionButton_Type == SSActionButtonType.Play)
        {
            if (skin.skinInfo.skinType == SSSkin.SSSkinType.RandomGameItem)
            {
                PlayRandom();
            }
            else
            {
                Play();
            }
        }
        else if (SSActionButton_Type == SSActionButtonType.Buy)
        {
            switch (skin.skinInfo.skinType)
            {
                case SSSkin.SSSkinType.IAPItem:
                    PurchaseIAP();
                    break;
                case SSSkin.SSSkinType.GameItem:
                    int price;
                    if (int.TryParse(skin.priceString, out price) && manager.GetMyCurrency() >= price)
                    {
                        manager.UpdateMyCurrency(price);
                        Unlock();
                    }
                    else
                    {
                        CantUnlock();
                    }
                    break;
                case SSSkin.SSSkinType.AchievementItem:
                    if (CheckAchievementCondition())
                    {
                        Unlock();
                    }
                    else
                    {
                        CantUnlock();
                    }
                    break;
            }
        }
    }

    public virtual void SetBuyImage()
    {
        SetImage(SSActionButton_BuySprite);
    }

    public virtual void SetPlayImage()
    {
        SetImage(SSActionButton_PlaySprite);
    }

    private void SetImage(Sprite sprite)
    {
        if (SSActionButton_Image == null)
        {
            SSActionButton_Image = GetComponent<Image>();
        }
        if (SSActionButton_Image != null && sprite != null)
        {
            SSActionButton_Image.sprite = sprite;
        }
    }

    /// <summary>
    /// Makes the centred skin the active one.
    /// </summary>
    public virtual void Play()
    {
        SingletonGO<SSManager>.Instance.SetActiveSkinIndex();
    }

    /// <summary>
    /// Makes a random owned skin the active one.
    /// </summary>
    public virtual void PlayRandom()
    {
        SingletonGO<SSManager>.Instance.SetActiveSkinIndex(SingletonGO<SSManager>.Instance.PlayRandomSkin());
    }

    public virtual void CantUnlock()
    {
        SSManager manager = SingletonGO<SSManager>.Instance;
        SSSkin skin = manager.SS_SkinsIndex[manager.SS_CurrentSkinIndex].GetComponent<SSSkin>();
        if (skin.SSSkin_SkinLock != null)
        {
            skin.SSSkin_SkinLock.AnimateSkinLock();
        }
    }

    public virtual void Unlock()
    {
        SingletonGO<SSManager>.Instance.UnlockSkin();
    }

    /// <summary>
    /// An achievement skin is earned once the player holds the coins its priceString names (they are
    /// not spent).
    /// </summary>
    public virtual bool CheckAchievementCondition()
    {
        SSManager manager = SingletonGO<SSManager>.Instance;
        int goal;
        return int.TryParse(manager.skinsOrder[manager.SS_CurrentSkinIndex].priceString, out goal) && manager.GetMyCurrency() >= goal;
    }

    /// <summary>
    /// The store purchase itself is made by the subclass (SSCustomActionButton).
    /// </summary>
    public virtual void PurchaseIAP()
    {
        Debug.Log("Purchase requested: " + SingletonGO<SSManager>.Instance.GetCurrSkinName());
    }
    #endregion
}
