// Stand-in for Google VR: a tooltip beside a controller button. Written from what the game's scripts call.
using UnityEngine;
using UnityEngine.UI;

public class GvrTooltip : MonoBehaviour
{
    public enum Location
    {
        TouchPadOutside,
        TouchPadInside,
        AppButtonOutside,
        AppButtonInside
    }

    /// <summary>Which button the tooltip belongs to (inspector field).</summary>
    public Location location;

    private Text _text;

    /// <summary>The Text on the tooltip or below it.</summary>
    public Text TooltipText => _text != null ? _text : (_text = GetComponentInChildren<Text>(true));
}
