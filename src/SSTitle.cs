/*
 * Shows a skin title in a UI Text, with per-call overrides for color, font size and position that
 * fall back to values captured at init. InitSSText must run before SetTitleText, because it
 * fetches the Text and records the original font size and local position.
 */
using UnityEngine;
using UnityEngine.UI;

public class SSTitle : MonoBehaviour
{
    [HideInInspector]
    public Text SSTitle_Text;
    [HideInInspector]
    public bool SSTitle_DynamicColor;

    private int SSTitle_OriginalFontSize;
    private Vector3 SSTitle_OriginalTitlePosition;

    #region METHODS
    #region INIT TITLE
    /// <summary>
    /// With dynamicColor false, the Text keeps its own color and SetTitleText ignores textColor.
    /// </summary>
    public void InitSSText(bool dynamicColor = false)
    {
        SSTitle_Text = GetComponent<Text>();
        SSTitle_DynamicColor = dynamicColor;
        SSTitle_OriginalFontSize = SSTitle_Text.fontSize;
        SSTitle_OriginalTitlePosition = GetComponent<RectTransform>().localPosition;
    }

    public void SetTitleText(bool enabled, string text, Color32 textColor, int fontSize, Vector3 titlePosition)
    {
        SSTitle_Text.enabled = enabled;
        SSTitle_Text.text = text;

        if (SSTitle_DynamicColor)
        {
            // Color32 converts to a 0 to 1 Color; only its RGB is used, and the Text's current
            // alpha is kept.
            Color color = textColor;
            SSTitle_Text.color = new Color(color.r, color.g, color.b, SSTitle_Text.color.a);
        }

        // A font size of 0 means no override, and the size recorded in InitSSText is restored.
        if (fontSize != 0)
        {
            SSTitle_Text.fontSize = fontSize;
        }
        else
        {
            SSTitle_Text.fontSize = SSTitle_OriginalFontSize;
        }

        // Vector3.zero means use the original position. x is never changed here, only y and z; for
        // example, (5, 120, 0) moves the title to y 120 and keeps its current x.
        if (titlePosition != Vector3.zero)
        {
            SSTitle_Text.GetComponent<RectTransform>().localPosition = new Vector3(SSTitle_Text.GetComponent<RectTransform>().localPosition.x, titlePosition.y, titlePosition.z);
        }
        else
        {
            SSTitle_Text.GetComponent<RectTransform>().localPosition = new Vector3(SSTitle_Text.GetComponent<RectTransform>().localPosition.x, SSTitle_OriginalTitlePosition.y, SSTitle_OriginalTitlePosition.z);
        }
    }
    #endregion
    #endregion
}
