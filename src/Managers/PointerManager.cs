/*
 * Turns the Daydream controller's pose, buttons and touchpad into pointing, clicking, dragging,
 * dropping, swiping and teleport aiming, once per frame through Tick while Enabled is set. Each
 * frame Tick first checks for a snap rotation, then handles the app button, touchpad clicks and
 * the current tool's transform, and, for tools that need a ray, runs CheckTargeting.
 * CheckTargeting raycasts along the controller, sorts the hits by distance and from them picks
 * drop targets, picks up draggables, clicks and long presses, and sets the hovered object. The
 * focused target, held drag object, pressed clickable and touch positions stay in fields between
 * frames, so events like enter/exit and press/release pair up across frames. ShowCorrectPointers
 * then chooses which of the cursor, laser line, teleport pointer and controller model are visible,
 * based on the tool.
 */
using Flutter.Characters.Butterfly;
using Flutter.Enums;
using Flutter.Interaction;
using Flutter.Objects;
using Flutter.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.XR;
using Zenject;

namespace Flutter.Managers
{
    public class PointerManager : ITickable
    {

        public delegate void OnAppClick();
        public event OnAppClick OnAppButtonClick;

        /// <summary>
        /// Only invoked on a touchpad click-down; if subscribed, its result replaces the tool
        /// manager's OnClick. With several subscribers, C# returns only the last subscriber's bool.
        /// </summary>
        public delegate bool OnTouchClick();
        public event OnTouchClick OnTouchpadClick;

        /// <summary>
        /// Raised when a drag starts; the pickup code in CheckTargeting always passes true for
        /// isDetached.
        /// </summary>
        public delegate void OnPickupObjectHandler(DragableObject dragObject, bool isDetached);
        public event OnPickupObjectHandler OnPickupObject;

        /// <summary>
        /// Raised when a drag ends normally; dropTarget is null unless the target's OnTargetDrop
        /// returned true.
        /// </summary>
        public delegate void OnDropObjectHandler(DragableObject dragObject, DropTarget dropTarget);
        public event OnDropObjectHandler OnDropObject;

        private GvrArmModel _armModel;
        private PlayerRoot _player;
        private PointerObject _pointer;
        private ToolManager _toolManager;
        private InspectStickManager _stickInspectManager;
        private AudioManager _audioManager;
        private AudioController _audioController;
        private GvrControllerVisual _controllerModel;
        private bool _isEnabled = false;
        private TeleportManager _teleportManager;

        /// <summary>
        /// Used only by the Camera case of ShowCorrectPointers to choose between full pointer
        /// visuals and none.
        /// </summary>
        public bool DisplayCameraPointer { get; set; }

        // raytracing variables
        private RaycastHit[] _rayHits = new RaycastHit[10];
        /// <summary>
        /// Reused every frame and rebuilt from _rayHits in ascending hit distance. _rayHits holds
        /// at most 10 hits, so any further hits along the ray are ignored.
        /// </summary>
        private LinkedList<RaycastHit> _rayHitsOrdered = new LinkedList<RaycastHit>();
        /// <summary>
        /// Distance of the cursor when nothing nearer is hit, and also the upper clamp and scale
        /// for the drag radius in CalculateCurrentRadius.
        /// </summary>
        public float MaxPointerDistance = 10.0f;

        // click variables
        private bool _isClickDown;

        // dragging variables
        private float _dragRadius;
        /// <summary>
        /// Rotation of the dragged object relative to the controller's world rotation at pickup,
        /// handed to the object so it can keep that offset while it follows the pointer.
        /// </summary>
        private Quaternion _dragStartOrientationInverse;
        private DragableObject _dragObject;
        /// <summary>
        /// The drop target whose OnTargetDragOver last accepted the dragged object; kept so
        /// OnTargetDragExit is called on it when the pointer moves off or another target accepts.
        /// </summary>
        private DropTarget _dropTarget;

        // clicking variables
        private ClickableObject _clickedObject;
        /// <summary>
        /// Start of the current press on _clickedObject; long press callbacks receive the time
        /// elapsed since then.
        /// </summary>
        private DateTime _clickedTimeStart;

        // touch variables
        public float SwipeLimit = 0.6f;
        private Vector2 _currentTouchPos = Vector2.zero;
        private Vector2 _startTouchPos = Vector2.zero;
        /// <summary>
        /// Offset from the touch start while the finger is down; CalculateCurrentRadius uses its y
        /// to push or pull a dragged object.
        /// </summary>
        private Vector2 _midTouchDelta = Vector2.zero;
        private Vector2 _deltaTouchChange = Vector2.zero;

        // pointing variables
        private TargetableObjectBase _currentTarget;
        private Vector3 _currentTargetPosition;
        /// <summary>
        /// Pointer type found when the current target was entered, reused on later frames while
        /// focus stays on the same target.
        /// </summary>
        private UIPointerType _currentTargetPointer;

        // ui variables
        private PointerUIController _pointerUIController;

        [Inject]
        public void Initialise(ToolManager toolManager, PointerObject pointer, PlayerRoot player,
            Flutter.Debugging.DebuggingRoot debug, GlobalSettings settings, PointerUIController pointerUIController,
            AudioManager audioManager, AudioController audioController, TeleportManager teleportManager,
            InspectStickManager stickInspectManager, GvrControllerVisual controllerModel, GvrArmModel armModel)
        {
            _toolManager = toolManager;
            _pointer = pointer;
            _pointerUIController = pointerUIController;
            // Sets the cursor's visibility to match _isEnabled, which is false until Enabled is
            // set.
            _pointerUIController.ShowPointer(_isEnabled);
            _player = player;
            _audioManager = audioManager;
            _audioController = audioController;
            _teleportManager = teleportManager;
            _stickInspectManager = stickInspectManager;
            _controllerModel = controllerModel;
            _armModel = armModel;

            // On any tool change the pointer visuals are reset for the new tool with no drag,
            // teleport target or hit.
            _toolManager.OnToolChanged += _toolManager_OnToolChanged;
        }

        public bool Enabled
        {
            get
            {
                return _isEnabled;
            }
            set
            {
                // Only pushes a change to the UI when the value actually changes, so setting it
                // each frame costs nothing.
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    _pointerUIController.ShowPointer(value);
                }
            }
        }

        private void _toolManager_OnToolChanged(UITool tool)
        {
            ShowCorrectPointers(false, false, false);
        }


        public void Tick()
        {
            if (_isEnabled)
            {
                // A snap rotation consumes the click, so the rest of the frame, including swipe
                // and press-up checks, is skipped.
                if (CheckForRotate())
                {
                    // Skip if we've requested a player rotate
                    return;
                }
                // World rotation of the controller: the player's rotation followed by the arm
                // model's controller rotation relative to the head.
                Quaternion fullAngle = _player.transform.rotation * _armModel.ControllerRotationFromHead;
                // The ray starts 0.2 units in front of the tool's rotation centre, along the
                // controller's forward direction.
                Vector3 rotationCentrePoint = _toolManager.GetRotationCentrePoint() + (fullAngle * Vector3.forward) * 0.2f;

                if (GvrControllerInput.AppButtonDown)
                {
                    if (OnAppButtonClick != null)
                    {
                        OnAppButtonClick();
                    }

                    // We cancel drags, as the current radius is kinda stuck with the pointer when we enter the tool selection thing
                    if (_dragObject != null)
                    {
                        // This path calls OnTargetDragEnd(null) but does not raise OnDropObject
                        // and leaves _dropTarget as it was.
                        _audioManager.PlayOneShot("event:/UI/Drop");
                        _dragObject.OnTargetDragEnd(null);
                        _dragObject = null;
                    }

                    _toolManager.OnAppButtonDown();
                    ShowCorrectPointers(false, false, false);
                }
                else if (!GvrControllerInput.AppButtonUp && GvrControllerInput.AppButton)
                {
                    ShowCorrectPointers(false, false, false);
                }

                if (!GvrControllerInput.AppButton)
                {
                    // only update if app button not currently held down
                    _toolManager.UpdatePositionAndRotation(_player.transform.position, rotationCentrePoint, _player.transform.rotation,
                        fullAngle, _armModel.ControllerRotationFromHead);
                    // handled can only become true on the frame the click goes down; when true,
                    // targeting is skipped for that frame.
                    bool handled = false;
                    if (GvrControllerInput.ClickButtonDown)
                    {
                        if (OnTouchpadClick != null)
                        {
                            handled = OnTouchpadClick();
                        }
                        else
                        {
                            handled = _toolManager.OnClick(_currentTarget, _currentTargetPosition);
                        }
                    }
                    if (!handled)
                    {
                        // ignore the other Tools, as they always use touch inputs for interaction, never physical ones
                        switch (_toolManager.CurrentTool)
                        {
                            case UITool.Interact:
                            case UITool.Book:
                            case UITool.Camera:
                            case UITool.InspectStick:
                            case UITool.ToolSelection:
                                CheckTargeting(fullAngle, rotationCentrePoint);
                                break;
                        }
                    }
                }
                CheckForSwipe();
                // Passing false ends a pressed clickable's long press only on the frame the click
                // button is released.
                CheckForTargetPressUp(false);
            }
            else
            {
                // Repeated every frame while disabled, so the visuals stay hidden even when other
                // code shows them.
                _pointerUIController.ShowPointer(false);
                _pointerUIController.ShowLaserLine(false);
                _teleportManager.ShowPointer(false);
            }
        }

        private void CheckTargeting(Quaternion fullAngle, Vector3 rotationCentrePoint)
        {
            Vector3 pointDirection = fullAngle * Vector3.forward;

            // Check for anything in the game we can interact with by firing a 3D ray!
            int rayHitCount = Physics.RaycastNonAlloc(rotationCentrePoint, pointDirection, _rayHits, _toolManager.GetRaycastDistance(), _toolManager.GetRaycastMask());

            // We need to process in order of distance as the terminating distances may be different per object, therefore we can't assume they're ordered properly
            _rayHitsOrdered.Clear();

            // Insertion sort into the linked list, because RaycastNonAlloc gives no order.
            // Example: for hits at 5, 2 and 3, the list goes [5], then [2,5] (inserted before the
            // head), then [2,3,5] (walk stops at 2 because its next, 5, is not less than 3).
            for (int i = 0; i < rayHitCount; ++i)
            {
                RaycastHit hit = _rayHits[i];

                if (i == 0)
                {
                    _rayHitsOrdered.AddFirst(hit);
                    continue;
                }

                var curr = _rayHitsOrdered.First;

                while (curr.Next != null && curr.Next.Value.distance < hit.distance)
                {
                    curr = curr.Next;
                }

                // The walk stops at the head only when nothing after it is nearer, so inserting
                // before can only happen at the front; every other case goes after curr.
                if (curr.Value.distance > hit.distance)
                {
                    _rayHitsOrdered.AddBefore(curr, hit);
                }
                else
                {
                    _rayHitsOrdered.AddAfter(curr, hit);
                }
            }

            bool targetsPointer = false;
            UIPointerType desiredPointer = UIPointerType.NoTool;
            bool isMidClick = GvrControllerInput.ClickButtonDown;
            bool isMidRelease = GvrControllerInput.ClickButtonUp;
            bool isMidHold = GvrControllerInput.ClickButton;

            // Check for pointer being clicked down (callbacks)
            if (isMidClick)
            {
                _isClickDown = true; // ensures OnTargetClick-based methods go off if pointer down when 'look at' cursor appears
            }

            if (isMidRelease)
            {
                _isClickDown = false; // resets that state on release
            }

            bool isDragging = false;

            // A drag ends on the frame the click button is released.
            bool endDrag = isMidRelease;

            // Check for dragging behaviour
            if (_dragObject != null)
            {
                // The release frame still counts as dragging, so the drop logic below runs once
                // with the final position.
                if (isMidHold || isMidRelease)
                {
                    isDragging = true;
                }
                // The object can ask to be dropped. The drag is then cleared here without
                // OnTargetDragEnd or OnDropObject, and with _isClickDown reset nothing is picked
                // up again this frame.
                if (_dragObject.ForceDrop)
                {
                    _dragObject.ForceDrop = false;
                    _dragObject = null;
                    isDragging = false;
                    _isClickDown = false;
                    isMidRelease = true;
                    endDrag = true;
                }
            }

            DropTarget dropTarget = null;

            if (isDragging)
            {
                desiredPointer = UIPointerType.Hidden;
                // The pointer point uses the radius adjusted by the current vertical touch offset,
                // not the stored base radius.
                var radius = CalculateCurrentRadius();
                Vector3 pointPosition = rotationCentrePoint + (fullAngle * Vector3.forward) * radius;

                // Drop targets here
                foreach (var m in _rayHitsOrdered)
                {
                    if (m.collider.gameObject != _dragObject.gameObject)
                    {
                        dropTarget = m.collider.gameObject.GetComponent<DropTarget>();

                        // if it is a drop target, we need to call the over function and visualise the drop target
                        if (dropTarget != null && dropTarget.transform.parent != _dragObject.transform)
                        {
                            // A target that refuses is dropped from consideration, and the search
                            // goes on to farther hits.
                            if (dropTarget.OnTargetDragOver(_dragObject))
                            {
                                if (_dropTarget != null && _dropTarget != dropTarget)
                                {
                                    _dropTarget.OnTargetDragExit(_dragObject);
                                }
                                _dropTarget = dropTarget;
                                break;
                            }
                            dropTarget = null;
                        }
                    }
                }

                // The object only follows the pointer when no target accepts it; while over an
                // accepting target it stays where it last was.
                if (dropTarget == null)
                {
                    // drag the dragging object around
                    _dragObject.OnTargetDrag(pointPosition, rotationCentrePoint, fullAngle);
                    if (_dropTarget != null)
                    {
                        _dropTarget.OnTargetDragExit(_dragObject);
                        _dropTarget = null;
                    }
                }

                if (endDrag)
                {
                    _audioManager.PlayOneShot("event:/UI/Drop");
                    _dragObject.OnTargetDragEnd(dropTarget);
                    bool wasHandled = false;
                    if (dropTarget != null)
                    {
                        // The pointer position is passed so the target can place the object where
                        // it was dropped.
                        wasHandled = dropTarget.OnTargetDrop(pointPosition, _dragObject);
                    }

                    if (OnDropObject != null)
                    {
                        OnDropObject(_dragObject, wasHandled ? dropTarget : null);
                    }

                    _dropTarget = null;
                    _dragObject = null;
                    // Returning here skips the cursor and visibility updates for the drop frame,
                    // so the pointer keeps last frame's state for one frame.
                    return;
                }
            }
            else
            {
                // _isClickDown stays true for as long as the click is held, so this runs on every
                // held frame while no drag is active, not only on the click-down frame.
                if (_dragObject == null && _isClickDown)
                {
                    bool targetted = false;

                    foreach (var m in _rayHitsOrdered)
                    {
                        var objects = m.collider.gameObject.GetComponents<TargetableObjectBase>();

                        foreach (var o in objects)
                        {
                            // Always use the parent object when child hit
                            TargetableObjectBase trueTarget = o;
                            // Follows TargetableChildObject links up until a non-child object is
                            // reached, so interaction always uses the owning object.
                            while (trueTarget is TargetableChildObject)
                            {
                                trueTarget = (trueTarget as TargetableChildObject).GetParent();
                            }

                            if (_toolManager.CurrentToolCanInteract(trueTarget))
                            {
                                // The type tests run in this order, so the first type a target
                                // matches decides how it is handled.
                                if (trueTarget is ButterflyClickTarget)
                                {
                                    (trueTarget as ButterflyClickTarget).Inspect();
                                    // Inspecting does not set targetted, so the search goes on to
                                    // farther hits in the same frame.
                                    continue;
                                }
                                else if (trueTarget is ClickableObject)
                                {
                                    targetted = true;
                                    targetsPointer = true;
                                    ClickableObject clickableObject = trueTarget as ClickableObject;
                                    // On the down frame a new press starts; on later held frames
                                    // the same object only gets long press updates with the
                                    // elapsed time.
                                    if (GvrControllerInput.ClickButtonDown)
                                    {
                                        _clickedObject = clickableObject;
                                        _clickedObject.OnTargetClick();
                                        _clickedTimeStart = DateTime.Now;
                                    }
                                    else if (_clickedObject == clickableObject)
                                    {
                                        _clickedObject.OnTargetLongPress(DateTime.Now - _clickedTimeStart);
                                    }
                                }
                                else if (isMidClick && (trueTarget is DragableObject))
                                {
                                    targetted = true;
                                    _dragObject = trueTarget as DragableObject;
                                    // Deformable objects keep the distance to the exact hit point;
                                    // other objects keep the distance to their pivot, and only
                                    // they play the pickup sound.
                                    if (trueTarget is DeformableObject)
                                    {
                                        _dragRadius = (rotationCentrePoint - m.point).magnitude;
                                    }
                                    else
                                    {
                                        _dragRadius = (rotationCentrePoint - trueTarget.transform.position).magnitude;
                                        _audioManager.PlayOneShot("event:/UI/Pickup");
                                    }
                                    // Removing the player and arm rotations from the object's
                                    // world rotation expresses it in controller space. Example: if
                                    // the controller and the object both face the same way, the
                                    // offset is identity.
                                    _dragStartOrientationInverse = Quaternion.Inverse(_armModel.ControllerRotationFromHead) * Quaternion.Inverse(_player.transform.rotation) * trueTarget.transform.rotation;
                                    _dragObject.OnTargetDragStart(_dragStartOrientationInverse, m.point);
                                    if (OnPickupObject != null)
                                    {
                                        OnPickupObject(_dragObject, true);
                                    }
                                    // Only one object can be picked up, so the search stops at the
                                    // first draggable.
                                    break;
                                }
                            }
                        }
                        if (targetted)
                        {
                            break;
                        }
                    }
                }
            }

            // For every case NOT inside a drag, find the cursor position
            float hitDistance = MaxPointerDistance;
            bool canInteract = false;
            bool foundTeleportTarget = false;

            if (_dragObject != null)
            {
                // While a drag is held, the cursor sits at the stored base drag radius.
                hitDistance = _dragRadius;
            }
            else
            {
                GameObject colObj = null;
                IEnumerable<TargetableObjectBase> colObjComponents = null;
                RaycastHit colObjHit = new RaycastHit();

                // Picks the focus from the nearest hits. A hit with no usable targetable
                // components stops the search; a PathingQuad is kept but the search goes on in
                // case a non-teleport target lies behind it. Example: a floor quad at 3 and a
                // button at 5 give the button; a floor quad and then a plain wall give the floor.
                foreach (var m in _rayHitsOrdered)
                {
                    GameObject go = m.collider.gameObject;
                    var targetChildObj = go.GetComponent<TargetableChildObject>();
                    if (targetChildObj != null) {
                        // A child collider is treated as its transform parent, whose components
                        // are then checked instead.
                        go = targetChildObj.gameObject.transform.parent.gameObject;
                    }
                    // DropTargets and components that report themselves not targetable are left
                    // out, so they never take focus or block the ray.
                    IEnumerable<TargetableObjectBase> components = go.GetComponents<TargetableObjectBase>().Where(i => i.IsTargetable && !(i is DropTarget));
                    if (components.Any())
                    {
                        bool teleportHit = components.Any(i => i is PathingQuad);
                        if (colObj == null)
                        {
                            colObjHit = m;
                            colObj = go;
                            colObjComponents = components;
                            _currentTargetPosition = m.point;
                            if (teleportHit)
                            {
                                continue;
                            }
                            break;
                        }
                        else if (!teleportHit)
                        {
                            colObjHit = m;
                            colObj = go;
                            colObjComponents = components;
                            _currentTargetPosition = m.point;
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }

                if (colObj != null)
                {
                    var components = colObjComponents;
                    if (components.Any())
                    {
                        // Only the first component decides whether the tool can interact and is
                        // stored as _currentTarget, but all the object's components get
                        // OnTargetEnter.
                        var component = components.First();

                        canInteract = _toolManager.CurrentToolCanInteract(component);

                        if (canInteract && (_currentTarget != component))
                        {
                            // The cursor sound plays only when focus comes from nothing or the
                            // pointer type changes, not when moving between similar targets.
                            if ((_currentTarget == null) || (_currentTarget.PointerType != component.PointerType))
                            {
                                _audioController.PlayCursorSound();
                            }
                            TriggerOnTargetExit();
                            _currentTarget = component;
                            _currentTargetPointer = UIPointerType.NoTool;
                            _pointerUIController.SetPointerObjectHighlightColor(Color.white);

                            foreach (var comp in components)
                            {
                                comp.OnTargetEnter();
                                // The first component with a pointer type other than NoTool sets
                                // the cursor type, and it is cached for later frames on this
                                // target.
                                if (desiredPointer == UIPointerType.NoTool && comp.PointerType != UIPointerType.NoTool)
                                {
                                    desiredPointer = comp.PointerType;
                                    _currentTargetPointer = desiredPointer;
                                }
                            }
                        }
                        else if (desiredPointer == UIPointerType.NoTool)
                        {
                            desiredPointer = _currentTargetPointer;
                        }

                        if (_currentTarget != null && _currentTarget != null && _currentTarget is PathingQuad)
                        {
                            // Aiming at a walkable quad updates the teleport destination each
                            // frame and draws the line to the exact hit point.
                            _teleportManager.SetDestination(_currentTarget as PathingQuad, _currentTargetPosition);
                            _pointerUIController.SetPointerLine(rotationCentrePoint, fullAngle, hitDistance, _currentTargetPosition);
                            foundTeleportTarget = true;
                        }

                        // We cache this distance because the click target might be further away than the pointer target
                        var cacheDistance = colObjHit.distance;
                        // The cursor is pulled in to the focused hit, but never pushed past
                        // MaxPointerDistance.
                        if (cacheDistance < hitDistance)
                        {
                            hitDistance = colObjHit.distance;
                        }
                    }
                }

                // With nothing interactable, focus is released and the highlight cleared; the
                // cursor rests on the nearest hit that is not a trigger SphereCollider, or at
                // MaxPointerDistance if there is none.
                if (!canInteract)
                {
                    TriggerOnTargetExit();
                    _currentTargetPointer = UIPointerType.NoTool;
                    _pointerUIController.SetPointerObjectHighlightColor(Color.clear);
                    foreach (var hit in _rayHitsOrdered)
                    {
                        if (hit.collider is SphereCollider && hit.collider.isTrigger) continue;

                        hitDistance = hit.distance;
                        break;
                    }
                }
            }

            // Call OnClickRelease on objects if we haven't hit them or have focus elsewhere
            if (targetsPointer == false)
            {
                // Forcing the check ends the press at once for objects with
                // CancelPressOnLostFocus; others keep getting long press updates below while the
                // button is held.
                CheckForTargetPressUp(true);
                if (isMidHold && _clickedObject != null)
                {
                    _clickedObject.OnTargetLongPress(DateTime.Now - _clickedTimeStart);

                    // Special case for teleport, as it goes active when we start our long press
                    desiredPointer = UIPointerType.Hidden;
                }
            }

            if (foundTeleportTarget)
            {
                _pointerUIController.SetPointerLine(rotationCentrePoint, fullAngle, hitDistance);
            }
            else
            {
                // During a drag the line bends to the object's own drag position rather than the
                // bare pointer point.
                _pointerUIController.SetPointerLine(rotationCentrePoint, fullAngle, hitDistance, _dragObject == null ? null : (Vector3?)_dragObject.DragPosition);
            }

            _pointer.SetPointer(_player.transform.position, rotationCentrePoint, fullAngle, hitDistance, desiredPointer);
            // foundTarget is true for any ray hit, even one that is not interactable.
            ShowCorrectPointers(isDragging, foundTeleportTarget, !(rayHitCount == 0));
        }

        private void ShowCorrectPointers(bool isDragging, bool isTeleportTarget, bool foundTarget)
        {
            // A teleport target found while another tool is active still shows the teleport
            // visuals for that frame.
            UITool toolForCheck = isTeleportTarget ? UITool.Teleport : _toolManager.CurrentTool;

            switch (toolForCheck)
            {
                case UITool.Teleport:
                    {
                        _teleportManager.ShowPointer(true);
                        _pointerUIController.ShowPointer(false);
                        _pointerUIController.ShowLaserLine(true);
                        ShowControllerModel(true);
                    }
                    break;

                case UITool.NoTool:
                case UITool.Torch:
                    {
                        _teleportManager.ShowPointer(false);
                        _pointerUIController.ShowPointer(false);
                        _pointerUIController.ShowLaserLine(false);
                        ShowControllerModel(false);
                    }
                    break;
                case UITool.Interact:
                    {
                        _teleportManager.ShowPointer(false);
                        // While dragging the cursor is swapped for the laser line.
                        _pointerUIController.ShowPointer(!isDragging);
                        _pointerUIController.ShowLaserLine(isDragging);
                        ShowControllerModel(true);
                    }
                    break;
                case UITool.Book:
                    {
                        _pointerUIController.ShowLaserLine(true);
                        _teleportManager.ShowPointer(false);
                        // Book and ToolSelection show the cursor only while the ray hits
                        // something.
                        _pointerUIController.ShowPointer(foundTarget);
                        ShowControllerModel(true);
                    }
                    break;
                case UITool.InspectStick:
                    {
                        _teleportManager.ShowPointer(false);
                        // The cursor is hidden while a butterfly is being inspected.
                        _pointerUIController.ShowPointer(!_stickInspectManager.IsInspectingButterfly);
                        _pointerUIController.ShowLaserLine(false);
                        ShowControllerModel(false);
                    }
                    break;
                case UITool.ToolSelection:
                    {
                        _teleportManager.ShowPointer(false);
                        _pointerUIController.ShowPointer(foundTarget);
                        _pointerUIController.ShowLaserLine(true);
                        ShowControllerModel(true);
                    }
                    break;
                case UITool.Camera:
                    {
                        // The camera tool shows either all pointer visuals or none, chosen by
                        // DisplayCameraPointer.
                        if (DisplayCameraPointer)
                        {
                            _teleportManager.ShowPointer(false);
                            _pointerUIController.ShowPointer(true);
                            _pointerUIController.ShowLaserLine(true);
                            ShowControllerModel(true);
                        }
                        else
                        {
                            _teleportManager.ShowPointer(false);
                            _pointerUIController.ShowPointer(false);
                            _pointerUIController.ShowLaserLine(false);
                            ShowControllerModel(false);
                        }
                    }
                    break;
            }
        }

        private void ShowControllerModel(bool enabled)
        {
            // Only calls SetActive when the state differs, so calling this every frame does not
            // toggle the object.
            if (_controllerModel.gameObject.activeSelf != enabled)
            {
                _controllerModel.gameObject.SetActive(enabled);
            }
        }

        private void TriggerOnTargetExit()
        {
            if (_currentTarget != null)
            {
                // Exits every targetable component on the target's GameObject, matching the
                // OnTargetEnter calls made to all components on focus.
                foreach (TargetableObjectBase component in _currentTarget.GetComponents<TargetableObjectBase>())
                {
                    component.OnTargetExit();
                    if (component is PathingQuad)
                    {
                        // Leaving a walkable quad clears the teleport destination so the teleport
                        // pointer no longer points at it.
                        _teleportManager.SetDestination(null, Vector3.zero);
                    }
                }
                _currentTarget = null;
            }
        }

        private void CheckForTargetPressUp(bool force)
        {
            // Raycast hit doesn't matter here, we do it on all options
            if (GvrControllerInput.ClickButtonUp || force)
            {
                // With force, a press still ends only if the button was released or the object
                // asks to be cancelled when focus is lost; otherwise the press keeps going.
                if (_clickedObject != null && (GvrControllerInput.ClickButtonUp || _clickedObject.CancelPressOnLostFocus))
                {
                    _clickedObject.OnTargetLongPressEnd(DateTime.Now - _clickedTimeStart);
                    _clickedObject = null;
                }
            }
        }

        private bool CheckForRotate()
        {
            if (_toolManager.CanTeleport && GvrControllerInput.ClickButtonDown)
            {
                // Clicks on the left fifth or right fifth of the touchpad rotate the player;
                // clicks in the middle fall through to normal handling.
                if (GvrControllerInput.TouchPos.x <= 0.2f)
                {
                    _teleportManager.RotatePlayer(isLeft: true);
                    return true;
                }
                else if (GvrControllerInput.TouchPos.x >= 0.8f)
                {
                    _teleportManager.RotatePlayer(isLeft: false);
                    return true;
                }
            }
            return false;
        }

        private void CheckForSwipe()
        {
            // Also reset on non-swipe clicks
            if (GvrControllerInput.ClickButtonDown)
            {
                _startTouchPos = GvrControllerInput.TouchPos;
                _deltaTouchChange = Vector2.zero;
            }

            if (GvrControllerInput.TouchDown)
            {
                _startTouchPos = GvrControllerInput.TouchPos;
                _currentTouchPos = _startTouchPos;
                _deltaTouchChange = Vector2.zero;
                _midTouchDelta = Vector2.zero;
                _toolManager.OnTouch(true, _startTouchPos);
            }
            else if (GvrControllerInput.TouchUp)
            {
                _currentTouchPos = GvrControllerInput.TouchPos;
                _deltaTouchChange = _currentTouchPos - _startTouchPos;

                // Each axis is tested on its own, so a diagonal swipe can fire both a horizontal
                // and a vertical swipe. Example: from (0.1, 0.5) to (0.8, 0.5) the x change is
                // 0.7, over 0.6, so OnHorizontalSwipe(false) fires.
                if (_deltaTouchChange.x > SwipeLimit)
                {
                    _toolManager.OnHorizontalSwipe(false); // swipe right
                }
                else if (_deltaTouchChange.x < -SwipeLimit)
                {
                    _toolManager.OnHorizontalSwipe(true); // swipe left
                }
                if (_deltaTouchChange.y > SwipeLimit)
                {
                    _toolManager.OnVerticalSwipe(false); // swipe up
                }
                else if (_deltaTouchChange.y < -SwipeLimit)
                {
                    _toolManager.OnVerticalSwipe(true); // swipe down
                }

                // The touch-adjusted radius must be stored before _midTouchDelta is cleared;
                // otherwise the push or pull from this touch would be lost when the finger lifts.
                UpdateBaseRadius();
                _toolManager.OnTouch(false, _currentTouchPos);

                _midTouchDelta = Vector3.zero;
                _currentTouchPos = Vector2.zero;
                _startTouchPos = Vector2.zero;
            }

            if (GvrControllerInput.IsTouching)
            {
                // Measured from the start point, so a dragged object's distance follows the
                // finger's total vertical travel during this touch.
                _midTouchDelta = GvrControllerInput.TouchPos - _startTouchPos;
                _toolManager.OnTouchPosition(GvrControllerInput.TouchPos);
            }
        }

        private float CalculateCurrentRadius()
        {
            float radius = _dragRadius;
            // Scales the radius down so the touch offset can be applied in the same units.
            // Example: base radius 4 and MaxPointerDistance 10 give 0.4; a y offset of 0.5 gives
            // 0.1, and the result is (0.4 − 0.1) × 10 = 3.
            float lerpValue = (radius / MaxPointerDistance);

            // valid values are -0.5 to 0.5
            float lerpSwipeValue = _midTouchDelta.y / 5.0f;
            radius = ((lerpValue - lerpSwipeValue) * MaxPointerDistance);
            // Keeps the object at least 0.25 units from the ray origin and no farther than
            // MaxPointerDistance, however far the finger moves.
            radius = Mathf.Clamp(radius, 0.25f, MaxPointerDistance);

            return radius;
        }

        private void UpdateBaseRadius()
        {
            // store the current radius!
            _dragRadius = CalculateCurrentRadius();
        }

    }
}
