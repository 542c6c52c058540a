/*
 * Names the diary's subsections: index, capybara and end of day.
 */
namespace Flutter.Enums
{
    public enum DiarySubsection
    {
        Index,
        Capybara,
        EndOfDay
    }
}
