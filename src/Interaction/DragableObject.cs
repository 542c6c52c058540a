/*
 * Moves an object under the pointer by setting its Rigidbody velocity toward the drag position.
 * The three drag hooks raise OnObjectPickedUp, OnObjectMoved and OnObjectPlaced for listeners such
 * as ReturnableObject, and tell the last DropTarget when the object is lifted. MoveToPosition also
 * serves DropTarget for snapping. Attached objects stay kinematic until a drag pulls hard enough
 * to detach them, and OnObjectReturned restores that state.
 */
using Flutter.Enums;
using Flutter.Managers;
using UnityEngine;
using Zenject;

namespace Flutter.Interaction
{
    [RequireComponent(typeof(Rigidbody))]
    public class DragableObject : TargetableObjectBase
    {
        public delegate void ObjectMovedDelegate();
        public delegate void ObjectPickedUpDelegate();
        public delegate void ObjectPlacedDelegate(bool objectIsPlaced);
        public event ObjectPlacedDelegate OnObjectPlaced;
        public event ObjectMovedDelegate OnObjectMoved;
        public event ObjectPickedUpDelegate OnObjectPickedUp;

        /// <summary>
        /// Without it, the release speed is normalized to 1 in OnTargetDragEnd.
        /// </summary>
        public bool CanThrow;
        /// <summary>
        /// Heavy objects keep gravity while dragged, move at a tenth of the horizontal speed, can't
        /// be lifted, and are never rotated by MoveToPosition.
        /// </summary>
        public bool IsHeavy;
        /// <summary>
        /// Attached objects start kinematic and only move once pulled hard enough; DropTarget sets
        /// this when attaching on drop.
        /// </summary>
        public bool IsAttached;
        public bool IsCurrentlyDetached
        {
            get
            {
                // True from the moment MoveToPosition pulls an attached object loose until
                // OnObjectReturned.
                return _isDetached;
            }
        }
        public bool RotateOnPickup;
        public virtual bool IsDragging
        {
            get
            {
                return _isDragging;
            }
        }
        /// <summary>
        /// Euler angles of (-90, 0, 0), applied relative to the drag angle when RotateOnPickup is
        /// set.
        /// </summary>
        public Vector3 PickupRotation = Vector3.left * 90f;
        /// <summary>
        /// Zero or less disables the cap; otherwise MoveToPosition lowers any larger maxForce to
        /// this value.
        /// </summary>
        public float LimitMaxForce = 0f;
        /// <summary>
        /// Multiplies maxForce to give the squared pull an attached object needs before it
        /// detaches; see MoveToPosition.
        /// </summary>
        public float RequiredDetachForce = 100f;

        /// <summary>
        /// Set by DropTarget after an immediate attach.
        /// </summary>
        public bool ForceDrop { get; set; }

        public bool IsFalling
        {
            get
            {
                // Only true during the fall after release: the flag is set at drag end, cleared at
                // drag start, and gated on the rigidbody actually moving.
                return _isFalling && _isMoving;
            }
        }

        public override UIPointerType PointerType
        {
            get
            {
                return _isDetached || !IsAttached ? UIPointerType.Drag : UIPointerType.Drag;
            }
        }

        public virtual Vector3 DragPosition
        {
            get
            {
                return transform.position;
            }
        }

        protected Rigidbody _rigidBody;
        protected AudioManager _audioManager;

        private Quaternion _dragStartOrientationInverse;
        private GlobalSettings _settings;
        private bool _isFalling;
        private bool _isMoving;
        private DropTarget _dropTarget;
        private Quaternion _originalRotation;
        private bool _isDetached;
        private bool _isDragging;
        private float _lastButterflyCheck;

        /// <summary>
        /// Zenject supplies the settings that hold the drag and snap forces, and the audio manager
        /// that subclasses play sounds through.
        /// </summary>
        [Inject]
        public void Initialise(GlobalSettings settings, AudioManager audioManager)
        {
            _settings = settings;
            _audioManager = audioManager;
        }

        protected override void Start()
        {
            base.Start();
            
            PointerColor = Color.magenta;
            _rigidBody = GetComponent<Rigidbody>();
            _originalRotation = transform.rotation;

            if (IsAttached)
            {
                // Kinematic so physics leaves attached objects in place.
                _rigidBody.isKinematic = true;
            }
        }

        protected virtual void Update()
        {
            if (_isMoving)
            {
                // Exact comparison, so any nonzero velocity counts as moving; _isMoving feeds
                // IsFalling.
                if (_rigidBody.velocity.sqrMagnitude == 0)
                {
                    _isMoving = false;
                }
            }
            else
            {
                if (_rigidBody.velocity.sqrMagnitude > 0)
                {
                    _isMoving = true;
                }
            }
        }

        public virtual void OnTargetDragStart(Quaternion startOrientationInverse, Vector3 dragPoint)
        {
            // Gravity only applies to heavy objects
            _rigidBody.useGravity = IsHeavy;
            // Stored so OnTargetDrag can combine it with the drag angle and keep the object's
            // orientation relative to the pointer.
            _dragStartOrientationInverse = startOrientationInverse;
            _isDragging = true;

            if(_dropTarget != null)
            {
                // _dropTarget holds the most recent non-null target the object was dropped on.
                _dropTarget.OnTargetRemove(this);
            }

            if(OnObjectPickedUp != null)
            {
                OnObjectPickedUp();
            }

            EjectAllButterflies(true);
            _isFalling = false;
        }

        public virtual void OnTargetDragEnd(DropTarget dropTarget)
        {
            // Restore the actual gravity of the object
            _rigidBody.useGravity = true;

            // Normalizing keeps the direction but sets the speed to 1; for example, (3,4,0)
            // becomes (0.6,0.8,0).
            if (!CanThrow)
            {
                _rigidBody.velocity = _rigidBody.velocity.normalized;
            }

            if (dropTarget != null)
            {
                // Only a real target replaces the stored one, so dropping on empty space keeps the
                // previous target.
                _dropTarget = dropTarget;
            }

            if(OnObjectPlaced != null)
            {
                // False when dropped on nothing, which ReturnableObject uses to send the object
                // back.
                OnObjectPlaced(dropTarget != null);
            }
            
            _isDragging = false;
            EjectAllButterflies(true);

            // IsFalling reports this only while the rigidbody is moving.
            _isFalling = true;
        }

        public virtual void OnTargetDrag(Vector3 dragPosition, Vector3 dragCenter, Quaternion dragAngle)
        {
            // With RotateOnPickup, the object takes a fixed pose relative to the pointer;
            // otherwise it keeps the orientation it had relative to the pointer at drag start.
            if (RotateOnPickup)
            {
                MoveToPosition(dragPosition, dragAngle * Quaternion.Euler(PickupRotation), _settings.DragObjectMoveForce, true);
            }
            else
            {
                MoveToPosition(dragPosition, dragAngle * _dragStartOrientationInverse, _settings.DragObjectMoveForce, true);
            }

            if(OnObjectMoved != null)
            {
                OnObjectMoved();
            }

            EjectAllButterflies(false);
        }

        public void MoveToPosition(Vector3 desiredPosition, Quaternion rotation, float maxForce, bool elasticMove)
        {
            // If we wish the object to move elastically, subtract some of the previous velocity.
            Vector3 dampening = elasticMove ? _rigidBody.velocity * 0.8f : Vector3.zero;

            // A positive LimitMaxForce caps the force; for example, a limit of 5 turns a requested
            // 10 into 5.
            if (LimitMaxForce > 0f && maxForce > LimitMaxForce)
            {
                maxForce = LimitMaxForce;
            }
            // The offset is scaled by maxForce, then clamped to length maxForce. With maxForce 10,
            // an offset of 0.5 gives speed 5 and an offset of 2 gives 20, clamped to 10. An
            // elastic move adds 80% of the current velocity on top.
            var delta = (desiredPosition - transform.position) * maxForce;
            Vector3 moveVel = Vector3.ClampMagnitude(delta, maxForce);

            // Heavy objects dragged elastically move at 10% speed sideways and can't be lifted:
            // any upward component is dropped and downward speed is also cut to 10%.
            if (IsHeavy && elasticMove)
            {
                moveVel.x = moveVel.x * 0.1f;
                moveVel.z = moveVel.z * 0.1f;

                if (moveVel.y > 0)
                {
                    moveVel.y = 0f;
                }
                else
                {
                    moveVel.y = moveVel.y * 0.1f;
                }
            }

            if(IsAttached && _rigidBody.isKinematic)
            {
                // Uses the unclamped delta. With maxForce 10 and RequiredDetachForce 100, the
                // squared pull must reach 1000, an offset of about 3.16 units; below that the call
                // returns and the object stays put.
                if(delta.sqrMagnitude < (maxForce * RequiredDetachForce))
                {
                    return;
                }

                // Detaching hands the object to physics until OnObjectReturned restores it.
                _isDetached = true;
                _rigidBody.isKinematic = false;
            }

            // Velocity is set directly, not added as a force, so each call replaces the previous
            // motion.
            _rigidBody.velocity = dampening + moveVel;

            if (!IsHeavy)
            {
                // An identity rotation also has all-zero Euler angles, so it is skipped along with
                // the zero case.
                if (rotation.eulerAngles.sqrMagnitude == 0)
                {
                    Debug.LogFormat("Attempt to set zero rotation on {0} - possibly object is deleted?", name);
                }
                else
                {
                    _rigidBody.rotation = rotation;
                }
            }
        }

        public void OnObjectReturned()
        {
            // Kinematic again only if attached, and the detached flag clears so
            // IsCurrentlyDetached reads false.
            _rigidBody.isKinematic = IsAttached;
            _isDetached = false;
        }

        public void StopAllMotion()
        {
            _rigidBody.velocity = Vector3.zero;
        }

        protected void EjectAllButterflies(bool force)
        {
            // The timer adds deltaTime on each call, so unforced calls rescan only after more than
            // a second has accumulated; a forced call always scans and resets it.
            _lastButterflyCheck += Time.deltaTime;
            if (force || _lastButterflyCheck > 1f)
            {
                _lastButterflyCheck = 0f;
                // Includes inactive children; each one is reactivated and told to take off.
                var butterflies = GetComponentsInChildren<Characters.Butterfly.ButterflyController>(true);
                foreach (var butterfly in butterflies)
                {
                    butterfly.gameObject.SetActive(true);
                    butterfly.AI.ForceTakeoff();
                }
            }
        }
    }
}
