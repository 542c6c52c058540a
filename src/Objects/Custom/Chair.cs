/*
 * Camping chair that must be opened before it can be used; it can then be flipped into a free
 * physics state and returned to a locked pose. Locked, the chair is a kinematic move target;
 * unlocked, it is a draggable rigidbody under gravity. The first click on the chair after it has
 * opened shows a toolbelt hint. The hint fades on the next app button click reported by the
 * pointer manager.
 */
using Flutter.Interaction;
using Flutter.Managers;
using Flutter.UI;
using UnityEngine;
using Zenject;

namespace Flutter.Objects.Custom
{
    public class Chair : CampingGear
    {
        private MoveTarget _moveTarget;
        private DragableObject _dragable;
        private Rigidbody _rigidbody;
        private HintUI _hintUI;
        private PointerManager _pointerManager;
        private bool _firstClick;

        private void Awake()
        {
            _moveTarget = GetComponent<MoveTarget>();
            _dragable = GetComponent<DragableObject>();
            _rigidbody = GetComponent<Rigidbody>();

            // The chair starts locked, so gravity is off and it can't be dragged until FlipChair
            // unlocks it.
            LockChair(true);
        }

        [Inject]
        public void Initialise(HintUI hintUI, PointerManager pointerManager)
        {
            _hintUI = hintUI;
            _pointerManager = pointerManager;
        }

        public override void OpenGear(bool isOpen, bool immediate)
        {
            // Only an open chair is a move target. This runs before the base call, so it applies
            // even when the base ignores an unchanged state.
            _moveTarget.IsTargetable = isOpen;
            base.OpenGear(isOpen, immediate);
        }

        public override void OnTargetClick()
        {
            // When closed, the click opens the chair through the base class and arms the one-time
            // hint. When open, the hint appears only on the first click after that.
            if (!IsOpen)
            {
                _firstClick = true;
                base.OnTargetClick();
            }
            else
            {
                if (_firstClick)
                {
                    _firstClick = false;
                    _hintUI.DisplayHint("HINT_TOOLBELT");
                    _pointerManager.OnAppButtonClick += HandleAppButtonClick;
                }
            }
        }

        private void HandleAppButtonClick()
        {
            _hintUI.FadeOut();
            // The handler unsubscribes itself, so each hint shown is faded once.
            _pointerManager.OnAppButtonClick -= HandleAppButtonClick;
        }

        public void LockChair(bool isLocked)
        {
            // Dragging and moving are exclusive: exactly one of the two targets is enabled at a
            // time.
            _dragable.IsTargetable = !isLocked;
            _moveTarget.IsTargetable = isLocked;
            _rigidbody.useGravity = !isLocked;
            _rigidbody.isKinematic = isLocked;
        }

        public void ReturnChair(Transform normalPosition)
        {
            transform.SetPositionAndRotation(normalPosition.position, normalPosition.rotation);
            LockChair(true);
        }

        public void FlipChair(Transform flippedPosition)
        {
            transform.SetPositionAndRotation(flippedPosition.position, flippedPosition.rotation);
            LockChair(false);
        }
    }
}
