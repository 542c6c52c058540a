/*
 * Accepts dragged objects whose names start with one of AcceptedObjectNames and pins them at a
 * pose set by AttachPointDelta and AttachRotationVector relative to this transform. While an
 * accepted object hovers, OnTargetDragOver pulls it toward that pose with the snap force.
 * OnTargetDrop places it exactly, logs the drop to analytics and, with AttachObjectOnDrop, parents
 * and attaches it. With AttachImmediate, a hovering object that has been pulled loose is dropped
 * and released at once.
 */
using Flutter.Managers;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

namespace Flutter.Interaction
{
    public class DropTarget : TargetableObjectBase
    {
        /// <summary>
        /// Name prefixes; for example, "Key" accepts "Key" and "Key (1)". An empty list accepts
        /// nothing.
        /// </summary>
        public List<string> AcceptedObjectNames = new List<string>();
        /// <summary>
        /// Local offset of the attach point, rotated by this object's rotation.
        /// </summary>
        public Vector3 AttachPointDelta;
        public Vector3 AttachRotationVector;
        [TooltipAttribute("If true, then a successfully dropped object will become attached to this object, and be locked in place")]
        public bool AttachObjectOnDrop;
        [TooltipAttribute("If we drag an object over this drop target, the immediately attach it. (doesn't require Drop)")]
        public bool AttachImmediate;
        
        protected Quaternion _attachRotation;
        protected AnalyticsManager _analyticsManager;
        protected GlobalSettings _settings;

        protected override void Start()
        {
            base.Start();

            // A zero vector is replaced by Vector3.up, which as Euler angles is a one-degree turn
            // about Y.
            if (AttachRotationVector == Vector3.zero)
            {
                Debug.LogFormat("Warning DropTarget({0}) doesn't have valid AttachRotationVector set", name);
                AttachRotationVector = Vector3.up;
            }

            _attachRotation = Quaternion.Euler(AttachRotationVector);
            PointerColor = new Color(1f, 69 / 255f, 0f);
        }

        private void UpdateAttachPoint()
        {
            
        }

        [Inject]
        public void Initialise(AnalyticsManager analyticsManager, GlobalSettings settings)
        {
            _analyticsManager = analyticsManager;
            _settings = settings;
        }

        /// <summary>
        /// Requests permission to drop an item on the item
        /// </summary>
        public bool IsValidObject(DragableObject dragObject)
        {
            // Prefix match against the dragged object's GameObject name.
            return AcceptedObjectNames.Any(i => dragObject.name.StartsWith(i));
        }

        /// <summary>
        /// Called when an acceptable item is dragged over this target
        /// </summary>
        public virtual bool OnTargetDragOver(DragableObject dragObject)
        {
            if (IsValidObject(dragObject))
            {
                Vector3 newPos = transform.position + transform.rotation * AttachPointDelta;
                // Non-elastic, so no previous velocity is carried over and heavy objects are not
                // slowed.
                dragObject.MoveToPosition(newPos, transform.rotation * _attachRotation, _settings.DragObjectSnapForce, false);

                if(AttachImmediate)
                {
                    // Only objects already pulled loose from an attachment are attached
                    // immediately; their drag then ends with this target and ForceDrop is set.
                    if(dragObject.IsCurrentlyDetached)
                    {
                        OnTargetDrop(Vector3.zero, dragObject);
                        dragObject.OnTargetDragEnd(this);
                        dragObject.ForceDrop = true;
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Called when an acceptable item leaves this target
        /// </summary>
        public virtual bool OnTargetDragExit(DragableObject dragObject)
        {
            // Only reports whether the object is accepted; nothing changes when it leaves.
            if (IsValidObject(dragObject))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Called when an acceptable object is dropped on this target
        /// </summary>
        public virtual bool OnTargetDrop(Vector3 targetPosition, DragableObject dragObject)
        {
            if (IsValidObject(dragObject))
            {
                Debug.LogFormat("Completed Target Drop {0} on {1}", dragObject.name, name);
                // Motion is stopped before the transform is set so leftover velocity doesn't carry
                // the object off the attach point.
                dragObject.StopAllMotion();

                Vector3 newPos = transform.position + transform.rotation * AttachPointDelta;

                dragObject.transform.position = newPos;
                dragObject.transform.rotation = transform.rotation * _attachRotation;

                _analyticsManager.LogItemDroppedOnTargetEvent(dragObject.name, name);

                if(AttachObjectOnDrop)
                {
                    dragObject.transform.SetParent(transform);
                    dragObject.IsAttached = true;
                    // Makes the object kinematic again, since IsAttached is now true, and clears
                    // its detached flag.
                    dragObject.OnObjectReturned();
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Hook that DragableObject calls when an object last dropped here is picked up; empty by
        /// default.
        /// </summary>
        public virtual void OnTargetRemove(DragableObject dragableObject)
        {

        }
    }
}
