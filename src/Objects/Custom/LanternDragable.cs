/*
 * Draggable holder for a Lantern, which is found on the same object or in a child named Lantern.
 * Picking it up puts the lantern out and blocks toggling. Dropping it on a drop target freezes it
 * as attached, relights it and allows toggling again. Dropping it anywhere else leaves it loose,
 * unlit and under physics. Collisions with an object named Hanger are ignored.
 */
using Flutter.Extensions;
using Flutter.Interaction;
using UnityEngine;

namespace Flutter.Objects.Custom
{
    public class LanternDragable : DragableObject
    {
        private Lantern _lantern;
        private Collider _collider;

        public Lantern Lantern { get { return _lantern; } }

        protected override void Start()
        {
            base.Start();

            _lantern = GetComponent<Lantern>();

            if (_lantern == null)
            {
                _lantern = transform.SearchForNamedChild<Lantern>("Lantern");
            }

            _collider = GetComponent<Collider>();
        }

        public override void OnTargetDragStart(Quaternion startOrientationInverse, Vector3 dragPoint)
        {
            base.OnTargetDragStart(startOrientationInverse, dragPoint);
            _lantern.EnableLight(false);
            _lantern.IsTargetable = false;
        }

        public override void OnTargetDragEnd(DropTarget dropTarget)
        {
            base.OnTargetDragEnd(dropTarget);

            if (dropTarget != null)
            {
                // When attached, the lantern is kinematic so it hangs still.
                _rigidBody.isKinematic = true;
                _lantern.IsTargetable = true;
                IsAttached = true;
                _lantern.EnableLight(true);
            }
            else
            {
                _rigidBody.isKinematic = false;
                _lantern.IsTargetable = false;
                IsAttached = false;
                _lantern.EnableLight(false);
            }
        }

        public void EnableLight(bool isEnabled)
        {
            _lantern.EnableLight(isEnabled);
        }

        private void OnCollisionEnter(Collision collision)
        {
            if (collision.gameObject.name == "Hanger")
            {
                Debug.LogFormat("Explicitly ignoring collistions with Hanger object");
                // IgnoreCollision persists for this collider pair, so later contacts with the same
                // hanger raise no collision events.
                Physics.IgnoreCollision(collision.collider, _collider);
            }
        }
    }
}
