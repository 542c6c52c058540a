/*
 * Names two deformation cores: Calculated, value 0 and the default, and Explicit.
 */
namespace Flutter.Enums
{
    public enum DeformationCore
    {
        Calculated,
        Explicit
    }
}
