/*
 * Names the book's states: cover closed, cover open and journal open.
 */
namespace Flutter.Enums
{
    public enum BookAnimationState
    {
        CoverClosed,
        CoverOpen,
        JournalOpen
    }
}
