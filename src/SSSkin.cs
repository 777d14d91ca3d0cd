using UnityEngine;
using DG.Tweening;
using QUADETRA.QUADETRAUtils;

/// <summary>
/// One skin of the store: its information (shown by SSManager when it is centred), its 3D model
/// (shown while unlocked, drawn with the unlocked shader once owned) and its optional lock.
/// </summary>
public class SSSkin : MonoBehaviour
{
    public enum SSSkinType
    {
        DefaultSkin,
        GameItem,
        IAPItem,
        AchievementItem,
        RandomGameItem,
        ComingSoon
    }

    [System.Serializable]
    public struct SSSkinLockInfo
    {
        public bool locked;
    }

    [System.Serializable]
    public struct SSSkinTextInfo
    {
        public bool isActive;
        public string text;
        public Color32 color;
        public int fontSize;
        public Vector3 position;
    }

    [System.Serializable]
    public struct SSSkinDescriptionInfo
    {
        public bool isActive;
        public string text;
        public Color32 color;
        public int fontSize;
        public Vector3 position;
        public Sprite descriptionImage;
    }

    [System.Serializable]
    public struct SSSkinCurrencyInfo
    {
        public bool isActive;
        public string text;
        public Color32 color;
        public int fontSize;
        public Vector3 position;
        public Sprite currencyImage;
    }

    [System.Serializable]
    public struct SSSkinInfo
    {
        public int skinIndex;
        public SSSkinType skinType;
        public SSSkinLockInfo skinLock;
        public SSSkinTextInfo title;
        public SSSkinDescriptionInfo description;
        public SSSkinCurrencyInfo currency;
    }

    public SSSkinInfo skinInfo;
    /// <summary>
    /// Coins for a GameItem (also the goal of an AchievementItem); for IAP items SSManager replaces it
    /// with the store's local price.
    /// </summary>
    public string priceString;
    /// <summary>
    /// The skin's model object, a child of the skin.
    /// </summary>
    public GameObject SSSkin_SubParent;
    /// <summary>
    /// The model's renderer; its material gets the unlocked shader once the skin is owned.
    /// </summary>
    public Renderer SSSkin_Renderer;
    /// <summary>
    /// Optional lock drawn over the skin (a direct child holding an SSSkinLock).
    /// </summary>
    public SSSkinLock SSSkin_SkinLock;

    private SSSkinScale SSSkin_Scale;
    private Vector3 SSSkin_OriginalScale;
    private bool SSSkin_Unlocked;

    #region METHODS
    public void InitSkin(SSManager.SSPivotType pivotType)
    {
        RectTransform rectTransform = GetComponent<RectTransform>();
        switch (pivotType)
        {
            case SSManager.SSPivotType.Center: rectTransform.pivot = new Vector2(0.5f, 0.5f); break;
            case SSManager.SSPivotType.Top: rectTransform.pivot = new Vector2(0.5f, 1f); break;
            case SSManager.SSPivotType.Bottom: rectTransform.pivot = new Vector2(0.5f, 0f); break;
            case SSManager.SSPivotType.Left: rectTransform.pivot = new Vector2(0f, 0.5f); break;
            case SSManager.SSPivotType.Right: rectTransform.pivot = new Vector2(1f, 0.5f); break;
        }

        SSSkin_OriginalScale = transform.localScale;
        SSSkin_Scale = GetComponent<SSSkinScale>();
        if (SSSkin_Scale != null)
        {
            SSManager.SSEnlargeSkin enlarge = SingletonGO<SSManager>.Instance.SS_EnlargeSkin;
            if (enlarge.SS_EnlargeSkinAtCenter && enlarge.SS_EnlargeMaximumSize != 0)
            {
                SSSkin_Scale.SSSkinScale_MaximumScale = enlarge.SS_EnlargeMaximumSize;
            }
            SSSkin_Scale.canScale = false;
        }

        // Locked until owned: SSManager unlocks the owned skins when the store opens.
        if (SSSkin_SkinLock != null)
        {
            SSSkin_SkinLock.SetSkinLock(true);
        }
    }

    public void SkinIsCentered()
    {
        if (SSSkin_Scale != null)
        {
            SSSkin_Scale.canScale = true;
        }
    }

    public void SkinIsNotCentered()
    {
        if (SSSkin_Scale != null)
        {
            SSSkin_Scale.canScale = false;
            transform.localScale = SSSkin_OriginalScale;
        }
    }

    /// <summary>
    /// Unlocks the skin and pops its model up from nothing.
    /// </summary>
    public void Unlock3DSkinAnimation(Shader unlockedShader)
    {
        bool animate = !SSSkin_Unlocked && SSSkin_SubParent != null;
        Unlock3DSkinWithoutAnimation(unlockedShader);
        if (animate)
        {
            Transform model = SSSkin_SubParent.transform;
            Vector3 scale = model.localScale;
            model.localScale = Vector3.zero;
            model.DOScale(scale, 0.5f);
        }
    }

    public void Unlock3DSkinWithoutAnimation(Shader unlockedShader)
    {
        SSSkin_Unlocked = true;
        // The model gets its own copy of the material, so that skins sharing one keep their look.
        if (SSSkin_Renderer != null && unlockedShader != null && (SSSkin_Renderer.material == null || SSSkin_Renderer.material.shader != unlockedShader))
        {
            Material material = SSSkin_Renderer.material != null ? new Material(SSSkin_Renderer.material) : new Material(unlockedShader);
            material.shader = unlockedShader;
            SSSkin_Renderer.material = material;
        }
        if (SSSkin_SkinLock != null)
        {
            SSSkin_SkinLock.SetSkinLock(false);
        }
        SetSubParentSkin(true);
    }

    public void SetSubParentSkin(bool set)
    {
        if (SSSkin_SubParent != null)
        {
            SSSkin_SubParent.SetActive(set);
        }
    }
    #endregion
}
