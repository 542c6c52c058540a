/*
 * Names an item entry's one state, drawn in the book, value 0.
 */
namespace Flutter.Enums
{
    public enum ItemEntryState
    {
        DrawnInBook
    }
}
