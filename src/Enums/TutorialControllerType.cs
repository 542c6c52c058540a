/*
 * Names the tutorial controller kinds, from NoController, value 0, to ShakeIcon.
 */
namespace Flutter.Enums
{
    public enum TutorialControllerType
    {
        NoController,
        AppButton,
        HomeButton,
        Swipe,
        TouchPadButton,
        TouchSides,
        ShakeIcon
    }
}
