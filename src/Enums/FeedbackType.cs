/*
 * Names three kinds of feedback: journal entry, new species and friendship.
 */
namespace Flutter.Enums
{
    public enum FeedbackType
    {
        JournalEntry,
        NewSpecies,
        Friendship
    }
}
