/*
 * Names the pointer cursor styles: icon, dot, colored dot or none.
 */
namespace Flutter.Enums
{
    public enum PointerCursorType
    {
        Icon,
        Dot,
        ColoredDot,
        None
    }
}
