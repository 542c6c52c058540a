/*
 * Bundles the content and styling of one text element, and only the font size has to be given.
 */
using UnityEngine;

namespace Flutter.Data {
public class CustomTextEntry
{
    public TextAnchor TextAlignment;
    public Color TextColor;
    public string TextString;
    public int FontSize;
    public bool BestFit;
    public float LineSpacing;
    public FontStyle FontStyle = FontStyle.Normal;
    public bool IsFirstText;
    
    public CustomTextEntry(int fontSize, float lineSpacing = 1.0f, TextAnchor textAlignment = TextAnchor.MiddleCenter, Color? color = null,
        string textString = null, FontStyle fontStyle = FontStyle.Normal, bool bestFit = false, bool firstText = false)
    {
        TextAlignment = textAlignment;
        // A Color can't be a default parameter value, so a null color stands in and becomes white
        // here.
        TextColor = color ?? Color.white;
        TextString = textString;
        FontSize = fontSize;
        LineSpacing = lineSpacing;
        FontStyle = fontStyle;
        BestFit = bestFit;
        IsFirstText = firstText;
    }
}
}
