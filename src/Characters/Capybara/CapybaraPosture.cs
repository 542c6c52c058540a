/*
 * Names the postures a capybara can be in; Stand, value 0, is the default.
 */
namespace Flutter.Characters.Capybara
{
    public enum CapybaraPosture
    {
        Stand,
        Walk,
        Sit,
        Lie,
        Sleep,
        Hungry
    }
}
