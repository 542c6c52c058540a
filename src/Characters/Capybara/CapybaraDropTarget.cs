/*
 * Accepts dragged food on a capybara only while its AI reports hungry and not eating, and passes
 * accepted drops to the AI's FoodDrop.
 */
using UnityEngine;
using Flutter.Interaction;

namespace Flutter.Characters.Capybara
{
  public class CapybaraDropTarget : DropTarget
  {
    private CapybaraController _controller;

    void Awake()
    {
      _controller = GetComponent<CapybaraController>();
    }

    public override bool OnTargetDragOver(DragableObject dragObject)
    {
      if ( !_controller.AI.IsEating && _controller.AI.IsHungry )
      {
        return base.OnTargetDragOver(dragObject);
      }
      return false;
    }

    public override bool OnTargetDrop(Vector3 targetPosition, DragableObject dragObject)
    {
      // The base drop runs only after both checks pass, and FoodDrop runs only if the base drop
      // also succeeds.
      if ( !_controller.AI.IsEating && _controller.AI.IsHungry && base.OnTargetDrop(targetPosition, dragObject) )
      {
        _controller.AI.FoodDrop(dragObject);
        return true;
      }
      return false;
    }

  }
}
