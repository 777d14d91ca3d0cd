using UnityEngine;
using UnityEngine.UI;
using QUADETRA.QUADETRAUtils;

/// <summary>
/// The store's price text for the centred skin; its image (e.g. a coin) is set by
/// SSManager.CheckCurrencyImage.
/// </summary>
public class SSCurrency : MonoBehaviour
{
    [HideInInspector]
    public Text SSCurrency_Text;
    [HideInInspector]
    public bool SSCurrency_DynamicColor;

    private int SSCurrency_OriginalFontSize;
    private Vector3 SSCurrency_OriginalPosition;

    #region METHODS
    public void InitSSCurrency(bool dynamicColor = false)
    {
        SSCurrency_Text = GetComponent<Text>();
        SSCurrency_DynamicColor = dynamicColor;
        SSCurrency_OriginalFontSize = SSCurrency_Text.fontSize;
        SSCurrency_OriginalPosition = GetComponent<RectTransform>().localPosition;
    }

    public void SetCurrencyValue(bool enabled, string text, Color32 textColor, int fontSize, Vector3 position)
    {
        SSCurrency_Text.enabled = enabled;
        SSCurrency_Text.text = text;

        if (SSCurrency_DynamicColor)
        {
            Color color = textColor;
            SSCurrency_Text.color = new Color(color.r, color.g, color.b, SSCurrency_Text.color.a);
        }

        // As in SSTitle, 0 and a zero vector mean "use the original"; x is never changed.
        SSCurrency_Text.fontSize = fontSize != 0 ? fontSize : SSCurrency_OriginalFontSize;
        Vector3 target = position != Vector3.zero ? position : SSCurrency_OriginalPosition;
        RectTransform rectTransform = GetComponent<RectTransform>();
        rectTransform.localPosition = new Vector3(rectTransform.localPosition.x, target.y, target.z);

        SingletonGO<SSManager>.Instance.CheckCurrencyImage(enabled);
    }
    #endregion
}
