/*
 * Holds the store's description Text and applies each skin's description settings to it.
 * InitSSDescription must run first: it fetches the Text and records the font size and local
 * position that later calls fall back to. SetDescriptionText then shows or hides the text,
 * recolours it only when dynamic colour is on, and asks SSManager to match the description image
 * to the same enabled flag.
 */
using UnityEngine;
using UnityEngine.UI;
using QUADETRA.QUADETRAUtils;

/// <summary>
/// The store's description text for the centred skin; its image is set by
/// SSManager.CheckDescriptionImage.
/// </summary>
public class SSDescription : MonoBehaviour
{
    [HideInInspector]
    public Text SSDescription_Text;
    [HideInInspector]
    public bool SSDescription_DynamicColor;

    private int SSDescription_OriginalFontSize;
    private Vector3 SSDescription_OriginalPosition;

    #region METHODS
    public void InitSSDescription(bool dynamicColor = false)
    {
        SSDescription_Text = GetComponent<Text>();
        SSDescription_DynamicColor = dynamicColor;
        SSDescription_OriginalFontSize = SSDescription_Text.fontSize;
        SSDescription_OriginalPosition = GetComponent<RectTransform>().localPosition;
    }

    public void SetDescriptionText(bool enabled, string text, Color32 textColor, int fontSize, Vector3 position)
    {
        SSDescription_Text.enabled = enabled;
        SSDescription_Text.text = text;

        if (SSDescription_DynamicColor)
        {
            Color color = textColor;
            // Only red, green and blue come from the skin and the Text keeps its current alpha, so
            // a skin colour of (255,0,0,0) on an opaque text gives opaque red.
            SSDescription_Text.color = new Color(color.r, color.g, color.b, SSDescription_Text.color.a);
        }

        // As in SSTitle, 0 and a zero vector mean "use the original"; x is never changed.
        SSDescription_Text.fontSize = fontSize != 0 ? fontSize : SSDescription_OriginalFontSize;
        Vector3 target = position != Vector3.zero ? position : SSDescription_OriginalPosition;
        RectTransform rectTransform = GetComponent<RectTransform>();
        rectTransform.localPosition = new Vector3(rectTransform.localPosition.x, target.y, target.z);

        SingletonGO<SSManager>.Instance.CheckDescriptionImage(enabled);
    }
    #endregion
}
