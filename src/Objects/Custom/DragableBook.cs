/*
 * Draggable book that switches off gravity and halts its motion after every drop, so it stays
 * where it was released.
 */
using Flutter.Interaction;
using UnityEngine;

namespace Flutter.Objects.Custom
{
    public class DragableBook : DragableObject
    {
        protected override void Start()
        {
            base.Start();
        }

        public override void OnTargetDragEnd(DropTarget dropTarget)
        {
            base.OnTargetDragEnd(dropTarget);

            _rigidBody.useGravity = false;
            StopAllMotion();
        }
    }
}
