/*
 * Names three pointer model choices; the first, value 0, is the default.
 */
namespace Flutter.Enums
{
    public enum PointerModelType
    {
        GoogleModel,
        DebugLine,
        None
    }
}
