/*
 * Empty component with no fields or methods of its own.
 */
using UnityEngine;

namespace Flutter.Characters.Capybara
{
  public class CapybaraBabyRoot : MonoBehaviour
  {


  }

}
