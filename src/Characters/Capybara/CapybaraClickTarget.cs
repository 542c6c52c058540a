/*
 * Makes the capybara clickable and shows the pet pointer over it.
 */
using Flutter.Enums;

namespace Flutter.Characters.Capybara
{
  public class CapybaraClickTarget : AnimalClickTarget<CapybaraController>
  {
    public override UIPointerType PointerType
    {
      get
      {
        return Enums.UIPointerType.Pet;
      }
    }
  }
}
