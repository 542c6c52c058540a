// Stand-in for Google VR: the Daydream controller's buttons and touchpad. Written from what the game's scripts call;
// play/ sets the state (SetButtons, SetTouch) and ends each frame (EndFrame), which clears the one-frame edges.
using UnityEngine;

public static class GvrControllerInput
{
    private static Vector2 _touchPos = new Vector2(0.5f, 0.5f);

    public static bool ClickButton { get; private set; }
    public static bool ClickButtonDown { get; private set; }
    public static bool ClickButtonUp { get; private set; }
    public static bool AppButton { get; private set; }
    public static bool AppButtonDown { get; private set; }
    public static bool AppButtonUp { get; private set; }

    /// <summary>Touch position on the pad, 0..1 each way; the last one stays after the finger lifts.</summary>
    public static Vector2 TouchPos => _touchPos;
    public static bool IsTouching { get; private set; }
    public static bool TouchDown { get; private set; }
    public static bool TouchUp { get; private set; }

    /// <summary>play/: the buttons held from now on; a change makes this frame's Down/Up edge. A click presses the pad
    /// under the thumb: with no touch, at its centre.</summary>
    public static void SetButtons(bool click, bool app)
    {
        if (click && !IsTouching)
        {
            _touchPos = new Vector2(0.5f, 0.5f);
        }
        ClickButtonDown |= click && !ClickButton;
        ClickButtonUp |= !click && ClickButton;
        AppButtonDown |= app && !AppButton;
        AppButtonUp |= !app && AppButton;
        ClickButton = click;
        AppButton = app;
    }

    /// <summary>play/: the finger on the pad at pos (0..1), or lifted (null).</summary>
    public static void SetTouch(Vector2? pos)
    {
        bool touching = pos.HasValue;
        TouchDown |= touching && !IsTouching;
        TouchUp |= !touching && IsTouching;
        IsTouching = touching;
        if (touching)
            _touchPos = pos.Value;
    }

    // Engine.Reset: buttons up, finger off the pad, in the middle.
    internal static void Reset()
    {
        ClickButton = ClickButtonDown = ClickButtonUp = false;
        AppButton = AppButtonDown = AppButtonUp = false;
        IsTouching = TouchDown = TouchUp = false;
        _touchPos = new Vector2(0.5f, 0.5f);
    }

    /// <summary>play/: after each frame; the Down/Up edges last one frame.</summary>
    public static void EndFrame()
    {
        ClickButtonDown = ClickButtonUp = false;
        AppButtonDown = AppButtonUp = false;
        TouchDown = TouchUp = false;
    }
}
