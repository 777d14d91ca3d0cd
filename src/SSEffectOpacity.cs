/*
 * Fades a Text, SpriteRenderer or Image on the same object each frame, based on how near the
 * closest skin is to the slider's center. Alpha is 1 when a skin is centered and drops to 0 as the
 * slider holder's SSSlider_MinDistance grows to SS_SkinDistance divided by the region factor.
 * Awake picks the target component and the factor once, so changing SSEffect_Region afterwards has
 * no effect.
 */
using UnityEngine;
using UnityEngine.UI;
using QUADETRA.QUADETRAUtils;

public class SSEffectOpacity : MonoBehaviour
{
	private enum TargetObjectType
	{
		SSSpriteRenderer,
		SSText,
        SSImage
	}

	public enum SSEffectRegion
	{
		Full,
		Half,
        Quarter 
	}
    public SSEffectRegion SSEffect_Region;
    /// <summary>
    /// Set to 2, 4 or 8 for Full, Half or Quarter; a larger factor makes the fade finish closer to
    /// the center.
    /// </summary>
    private int SSEffect_RegionFactor;
	private TargetObjectType SSEffect_TargetType;
	private SpriteRenderer SSEffect_SpriteRenderer;
    private Text SSEffect_Text;
    private Image SSEffect_Image;

	#region METHODS
    private void Awake()
    {
        // When several of these components are present, the later checks overwrite the earlier
        // ones, so Image wins over SpriteRenderer, which wins over Text.
        if (GetComponent<Text>() != null)
        {
            SSEffect_Text = GetComponent<Text>();
            SSEffect_TargetType = TargetObjectType.SSText;
        }

        if (GetComponent<SpriteRenderer>() != null)
        {
            SSEffect_SpriteRenderer = GetComponent<SpriteRenderer>();
			SSEffect_TargetType = TargetObjectType.SSSpriteRenderer;
        }

		if (GetComponent<Image>() != null)
		{
			SSEffect_Image = GetComponent<Image>();
			SSEffect_TargetType = TargetObjectType.SSImage;
		}

        SetRegion();
    }

    private void SetRegion()
    {
        switch (SSEffect_Region)
        {
            case SSEffectRegion.Full:
                SSEffect_RegionFactor = 2;
                break;
            case SSEffectRegion.Half:
                SSEffect_RegionFactor = 4;
                break;
            case SSEffectRegion.Quarter:
                SSEffect_RegionFactor = 8;
                break;
        }

    }

    void Update()
    {
        ClampOpacity();
    }

    private void ClampOpacity()
    {
		// Example: with SS_SkinDistance 400 and Half (factor 4), the fade span is 100. A min
		// distance of 50 gives 0.5, so alpha is 0.5 after the inversion below. At 100 or more, the
		// value clamps to 1 and alpha becomes 0.
		float alpha = Mathf.Clamp(Mathf.Abs(SingletonGO<SSManager>.Instance.SS_SliderInfo.SS_SliderHolder.SSSlider_MinDistance) / (SingletonGO<SSManager>.Instance.SS_SkinDistance / SSEffect_RegionFactor), 0f, 1f);
        alpha = 1f - alpha;

        // Only the chosen component is changed; its RGB is kept and only alpha is replaced.
        if (SSEffect_TargetType == TargetObjectType.SSText)
        {
            SSEffect_Text.color = new Color(SSEffect_Text.color.r, SSEffect_Text.color.g, SSEffect_Text.color.b, alpha);
        }

        if (SSEffect_TargetType == TargetObjectType.SSSpriteRenderer)
        {
            SSEffect_SpriteRenderer.color = new Color(SSEffect_SpriteRenderer.color.r, SSEffect_SpriteRenderer.color.g, SSEffect_SpriteRenderer.color.b, alpha);
        }

		if (SSEffect_TargetType == TargetObjectType.SSImage)
		{
			SSEffect_Image.color = new Color(SSEffect_Image.color.r, SSEffect_Image.color.g, SSEffect_Image.color.b, alpha);
		}
    }
    #endregion
}
