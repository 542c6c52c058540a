/*
 * Drives one butterfly's behaviour as a state machine over ButterflyActions, running each state as
 * a coroutine on the owning ButterflyController. The controller calls Tick every frame. Tick
 * handles collision flags through CheckInterrupts and, whenever the state is Unsure, picks the
 * next state by priority in DetermineNextAction. SetCurrentAction is the single switch point: it
 * stops every coroutine on the controller, cleans up after the old state, then starts the new
 * state's coroutine, which usually ends by calling SetCurrentAction again. Postures go through a
 * ButterflyPostureHandler, and stick and attraction registrations are taken on entry and released
 * on exit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Flutter.Managers;
using Flutter.Enums;
using Runaway;

namespace Flutter.Characters.Butterfly
{
    public class ButterflyAI
    {
        protected ButterflyController _controller;
        private ButterflyPostureHandler _postureHandler;
        private Flutter.Objects.AttractionObjectsRoot _attractionRoot;
        private Flutter.Objects.AttractionObject _desiredAttractionObject;
        private Flutter.Objects.AttractionObject _lastAttractionObject;
        /// <summary>
        /// Landing target set by SetAttractionLandingTransform or SetAttractionLandingPosition. The
        /// position is a snapshot taken at call time, and the transform is only used to supply the
        /// rotation on landing.
        /// </summary>
        private Transform _attractionLandingTransform;
        private Vector3 _attractionLandingPosition;
        /// <summary>
        /// Copied from the chosen AttractionObject in FindValidAttraction; a value of zero or less
        /// turns off hovering or giving up in RunFlyToAttractionAction.
        /// </summary>
        private float _attractionHoverTime;
        private float _attractionGiveUpTime;
        private Flutter.Managers.InspectStickManager _stickInspectManager;
        private Flutter.Managers.WeatherManager _weatherManager;
        private Transform _stickInspectPoint;
        private bool _isActive;
        /// <summary>
        /// Set by CheckAttractionLanding when a collision happens away from any AttractionObject;
        /// RunFlyToAttractionAction polls it and PerformTakeoffManeuver clears it.
        /// </summary>
        private bool _invalidLanding = false;
        /// <summary>
        /// Flap animation speed, computed once by SetFlightAnimation and then reused.
        /// </summary>
        private float _flapAnimationSpeed;
        /// <summary>
        /// True only for a flight that starts right after leaving RestingInspection; StartFlight
        /// passes it to DetachFromParent.
        /// </summary>
        private bool _isInspectionTakeoff;
        private string _customActionName;
        private bool _customAllowInterrupts;
        /// <summary>
        /// Single custom-action slot filled by AddCustomAction: the trigger is polled in
        /// DetermineNextAction, the coroutine runs as the Custom state, and the exit callback runs
        /// when that state is left.
        /// </summary>
        private Func<ButterflyController, bool> _customTriggerFunction;
        private Func<ButterflyController, IEnumerator> _customCoroutineFunction;
        private Action<ButterflyController> _customOnExitFunction;


        private const float TakeOffTime = 1f;
        /// <summary>
        /// Polling interval for flight loops; each pass waits this long, and the hover and give-up
        /// countdowns subtract it once per pass. Rest durations also use it as a 0.25 fraction of
        /// MaxRestTime.
        /// </summary>
        private const float UpdateFrequencySeconds = 0.25f;
       
        private ButterflyActions _currentAction = ButterflyActions.Unsure;
        /// <summary>
        /// Read by DetermineNextAction to choose between CheckRandomResting and FlyingRandom;
        /// SetCurrentAction writes it only when it already holds something other than Unsure.
        /// </summary>
        private ButterflyActions LastAction = ButterflyActions.Unsure;
        
        /// <summary>
        /// True while StartFlight runs; CheckInterrupts ignores collisions until the flight
        /// animation has finished.
        /// </summary>
        private bool _isTransitioning = false;
        /// <summary>
        /// Weighted idle-animation table, cached by BuildRandomNextIdleAction together with the
        /// time of day it was built for.
        /// </summary>
        private RandomExtensions.PercentWeightedAction<ButterflyIdleAnimation>[] _idleActionDetermination;
        private TimeOfDay _currentTimeOfDay;

        /// <summary>
        /// The inspection point is read from stickInspectManager once, here, so that argument is
        /// dereferenced straight away; butterflyRoot is not kept.
        /// </summary>
        public ButterflyAI(ButterflyController controller, ButterfliesRoot butterflyRoot,
            InspectStickManager stickInspectManager, Flutter.Objects.AttractionObjectsRoot attractionRoot,
            WeatherManager weatherManager)
        {
            this._controller = controller;
            this._attractionRoot = attractionRoot;
            this._stickInspectManager = stickInspectManager;
            this._stickInspectPoint = stickInspectManager.InspectionTransform;
            this._weatherManager = weatherManager;
            this._postureHandler = new ButterflyPostureHandler(controller);
        }

        /// <summary>
        /// When set, DetermineNextAction prefers flying here over attractions and random flight;
        /// setting it to null mid-flight makes the flight coroutine fall back to Unsure.
        /// </summary>
        public Transform FavouriteLandingSpot { get; set; } = null;

        /// <summary>
        /// Every write is mirrored to the controller so that its own CurrentAction stays in step.
        /// </summary>
        public ButterflyActions CurrentAction
        {
            get { return _currentAction; }
            private set
            {
                _currentAction = value;
                _controller.CurrentAction = value;
            }
        }

        /// <summary>
        /// Order matters: collisions are handled first, so a landing that switches to Unsure is
        /// followed by a fresh decision in the same frame.
        /// </summary>
        public void Tick(float deltaTime)
        {
            CheckInterrupts();

            if (_isActive != _controller.IsActive)
            {
                _isActive = _controller.IsActive;
            }

            // In case we get here when the current action is back to Unsure, such as when the butterfly takes off 
            if (CurrentAction == ButterflyActions.Unsure)
            {
                // Unsure starts no coroutine in SetCurrentAction, so this call is the only thing
                // that moves the butterfly out of it.
                DetermineNextAction();
            }

            if (_exitIdle)
            {
                // Counts down a timed idle started by RunSharedIdleAction, using frame time rather
                // than the coroutine's own waits.
                _exitIdleTimer -= deltaTime;
            }
        }

        private void CheckInterrupts()
        {
            // Prevent interruption while transitioning to a new Animation/Behaviour/Flight
            if (_isTransitioning)
            {
                return;
            }

            // Don't allow certain actions to be interrupted, such as a flight path being taken
            if (_customAllowInterrupts == false && CurrentAction == ButterflyActions.Custom)
            {
                return;
            }

            // HasNewCollisions is cleared after handling in every state, including states with no
            // case here, so each collision is acted on only once.
            if (_controller.HasNewCollisions == true)
            {
                switch (CurrentAction)
                {
                    case ButterflyActions.FlyToFavouriteSpot:
                        CheckFavouriteSpot();
                        break;
                    case ButterflyActions.FlyToInspection:
                        CheckInspectionLanding();
                        break;
                    case ButterflyActions.FlyingAttraction:
                        CheckAttractionLanding();
                        break;
                    case ButterflyActions.FlyingRandom:
                        CheckRandomResting();
                        break;
                }

                _controller.HasNewCollisions = false;
            }
        }

        private void CheckFavouriteSpot()
        {
            if (FavouriteLandingSpot == null)
            {
                SetCurrentAction(ButterflyActions.Unsure);
                return;
            }

            // A sqrMagnitude of 0.2 is a distance of about 0.45 units. A collision farther away
            // than that restarts the approach, which works because SetCurrentAction reruns
            // FlyToFavouriteSpot even when it is unchanged.
            if ((FavouriteLandingSpot.position - _controller.transform.position).sqrMagnitude < 0.2f)
            {
                // Landed
            }
            else
            {
                // Going somewhere else
                SetCurrentAction(ButterflyActions.FlyToFavouriteSpot);
            }
        }

        private void CheckInspectionLanding()
        {
            // FlyToInspection is repeatable in SetCurrentAction, so a stray landing restarts the
            // whole approach, takeoff included.
            if (_controller.CurrentLandedInspectionObject == null)
            {
                // Landed some where else, despite having been allowed to touch InspectionStick
                SetCurrentAction(ButterflyActions.FlyToInspection);
            }
            else
            {
                // Landed on InspectionStick
            }
        }

        private void CheckAttractionLanding()
        {
            if (_controller.CurrentLandedAttractionObject != null)
            {
                // Landed on some AttractionObject
                if (_attractionLandingTransform != null)
                {
                    // Snaps to the stored landing position with the transform's rotation; when
                    // only a position was set through SetAttractionLandingPosition, the butterfly
                    // stays where it collided.
                    _controller.transform.SetPositionAndRotation(_attractionLandingPosition, _attractionLandingTransform.rotation);
                }

                SetCurrentAction(ButterflyActions.RestingAttraction);
            }
            else
            {
                // Hit something we didn't mean to, perform the takeoff maneuver temporarily, which
                // will end and just pick a new adn valid location to land on.
                _invalidLanding = true;
            }
        }

        private void CheckRandomResting()
        {
                // Random.Range with floats includes both ends. A RestChance of 0.3 rests on about
                // 30% of calls, and 1 or more always rests; Unsure hands the choice back to
                // DetermineNextAction.
                if (UnityEngine.Random.Range(0f, 1f) <= _controller.ButterflyData.RestChance)
                {
                    SetCurrentAction(ButterflyActions.Resting);
                }
                else
                {
                    SetCurrentAction(ButterflyActions.Unsure);
                }
        }


        /// <summary>
        /// Repeating the current action is ignored, except for Custom, FlyToFavouriteSpot and
        /// FlyToInspection, which restart their coroutine. An accepted change stops every coroutine
        /// running on the controller, which ends the previous state's coroutine.
        /// </summary>
        public void SetCurrentAction(ButterflyActions action)
        {
            // Set actions that can repeat i.e. they have different coroutines that have to run each time the SetAction function is called
            if (action != CurrentAction || action == ButterflyActions.Custom ||
                (action == ButterflyActions.FlyToFavouriteSpot && CurrentAction == ButterflyActions.FlyToFavouriteSpot) ||
                (action == ButterflyActions.FlyToInspection && CurrentAction == ButterflyActions.FlyToInspection))
            {
                // Re-enabled on every change because the inspection approach, the takeoff maneuver
                // and FlyOnPath switch the collider off and may be stopped before they turn it
                // back on.
                _controller.EnableCollider(true);
                _controller.StopAllCoroutines();

                // Cleared on every change; only leaving RestingInspection sets it again below.
                _isInspectionTakeoff = false;

                // Set pre actions state
                switch (CurrentAction)
                {
                    case ButterflyActions.FlyToInspection:
                        // Leaving for any state other than settling on the stick releases the
                        // stick registration taken on the way in.
                        if (action != ButterflyActions.RestingInspection &&
                            action != ButterflyActions.FlyToInspection)
                        {
                            RemoveFromInspect();
                        }

                        break;

                    case ButterflyActions.RestingInspection:
                        RemoveFromInspect();
                        // The next StartFlight detaches from the stick with this flag set.
                        _isInspectionTakeoff = true;
                        break;

                    case ButterflyActions.FlyingAttraction:
                        // Landing on the target keeps it registered; it is released when
                        // RestingAttraction ends.
                        if (action != ButterflyActions.RestingAttraction)
                        {
                            if (_desiredAttractionObject != null)
                                _desiredAttractionObject.RemoveAttraction(_controller);
                        }
                        break;

                    case ButterflyActions.RestingAttraction:
                        if (_desiredAttractionObject != null) _desiredAttractionObject.RemoveAttraction(_controller);
                        break;

                    case ButterflyActions.RestingIndefinite:
                    case ButterflyActions.Resting:
                        break;

                    case ButterflyActions.FlyingRandom:
                        break;
                    case ButterflyActions.Custom:
                        // Runs the exit callback currently held, which AddCustomAction may already
                        // have replaced.
                        if (_customOnExitFunction != null) _customOnExitFunction(_controller);
                        break;
                }

                if (LastAction != ButterflyActions.Unsure)
                {
                    LastAction = CurrentAction;
                }

                // Assigning through the property also updates the controller.
                CurrentAction = action;

                // Set new actions state
                switch (CurrentAction)
                {
                    // Unsure is not listed, so switching to it starts nothing and Tick then calls
                    // DetermineNextAction.
                    case ButterflyActions.FlyToFavouriteSpot:
                        _controller.StartCoroutine(RunFlyToFavouriteSpotAction());
                        break;
                    case ButterflyActions.FlyToInspection:
                        // Marks the butterfly as observed as soon as the approach starts, before
                        // it arrives.
                        _controller.HasBeenObserved = true;
                        _controller.StartCoroutine(RunFlyToInspectionAction());
                        break;
                    case ButterflyActions.RestingInspection:
                        _controller.StartCoroutine(RunRestInspectionAction());
                        break;
                    case ButterflyActions.FlyingAttraction:
                        _controller.StartCoroutine(RunFlyToAttractionAction());
                        break;
                    case ButterflyActions.RestingAttraction:
                        _controller.StartCoroutine(RunRestAttractionAction());
                        break;
                    case ButterflyActions.RestingIndefinite:
                        _controller.StartCoroutine(RunRestIndefiniteAction());
                        break;
                    case ButterflyActions.Resting:
                        _controller.StartCoroutine(RunRestAction());
                        break;
                    case ButterflyActions.FlyingRandom:
                        _controller.StartCoroutine(RunFlyRandomAction());
                        break;
                    case ButterflyActions.Custom:
                        if (_customCoroutineFunction != null)
                        {
                            _controller.StartCoroutine(_customCoroutineFunction(_controller));
                        }
                        else
                        {
                            Debug.LogError("Attempt to run Custom butterfly action, with no action defined");
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Polls every 0.25 s and steers toward the spot until within about 0.32 units
        /// (sqrMagnitude 0.1), then parks there in RestingIndefinite. The spot's position is read
        /// on every pass, so a moving spot is followed.
        /// </summary>
        private IEnumerator RunFlyToFavouriteSpotAction()
        {
            yield return _controller.StartCoroutine(StartFlight());

            bool hasArrived = false;
            while (hasArrived == false)
            {
                if (FavouriteLandingSpot == null)
                {
                    SetCurrentAction(ButterflyActions.Unsure);
                    yield break;
                }

                _controller.SetRotationTowards(FavouriteLandingSpot.position);
                hasArrived = (_controller.transform.position - FavouriteLandingSpot.position).sqrMagnitude < 0.1f;
                yield return new WaitForSeconds(UpdateFrequencySeconds);
            }

            _controller.SetVelocity(0f);
            _controller.AttachToParent(FavouriteLandingSpot, true);
            SetCurrentAction(ButterflyActions.RestingIndefinite);
        }


        /// <summary>
        /// Releases the stick only if this butterfly is the one registered, so another butterfly's
        /// inspection is left alone.
        /// </summary>
        private void RemoveFromInspect()
        {
            if (_stickInspectManager.CurrentButterfly == _controller)
            {
                _controller.IsInspectFocused = false;

                _controller.DetachFromParent(true);
                _stickInspectManager.RegisterButterfly(null);
            }
        }

        /// <summary>
        /// Registers with the stick manager before the approach, and again with true on arrival.
        /// The target sits ColliderSize along the stick point's own up axis, so a ColliderSize of
        /// 0.2 puts it 0.2 units off the point in the stick's orientation. The collider is off for
        /// the approach and back on before attaching.
        /// </summary>
        private IEnumerator RunFlyToInspectionAction()
        {
            yield return _controller.StartCoroutine(StartFlight());
            _stickInspectManager.RegisterButterfly(_controller);

            bool hasArrived = false;
            _controller.EnableCollider(false);
            while (hasArrived == false)
            {
                Vector3 offsetPosition = _stickInspectPoint.position + (_stickInspectPoint.rotation * Vector3.up * _controller.ColliderSize);

                _controller.SetRotationTowards(offsetPosition);
                hasArrived = (_controller.transform.position - offsetPosition).sqrMagnitude < 0.1f;
                yield return new WaitForSeconds(UpdateFrequencySeconds);
            }

            _controller.EnableCollider(true);
            _controller.SetVelocity(0f);
            _controller.AttachToParent(_stickInspectPoint, true);

            _stickInspectManager.RegisterButterfly(_controller, true);

            SetCurrentAction(ButterflyActions.RestingInspection);
        }

        private IEnumerator RunRestInspectionAction()
        {
            yield return _controller.StartCoroutine(RunSharedIdleAction());
        }


        /// <summary>
        /// Asks the attraction root for the nearest object for this butterfly's data, passing the
        /// previous pick. On success the object is remembered, registered with this butterfly and
        /// its hover and give-up times are copied. On failure, or with no root, the previous pick
        /// is forgotten and false is returned.
        /// </summary>
        private bool FindValidAttraction()
        {
            if (_attractionRoot != null)
            {
                _desiredAttractionObject =
                    _attractionRoot.GetNearestAttractionObject(
                        _controller.ButterflyData,
                        _controller.transform.position,
                        _lastAttractionObject);

            
                if (_desiredAttractionObject != null)
                {
                    _lastAttractionObject = _desiredAttractionObject;

                    _desiredAttractionObject.RegisterAttraction(_controller);
                    _attractionHoverTime = _desiredAttractionObject.HoverTime;
                    _attractionGiveUpTime = _desiredAttractionObject.GiveUpTime;

                    return true;
                }
            }

            _lastAttractionObject = null;
            return false;
        }
        // Attraction object can only be changed up to, but not after the flight thus this following chain is necessary
        public void SetAttractionLandingTransform(Transform transform)
        {
            // Takes the position now, so later movement of the transform does not move the landing
            // point; only its rotation is read on landing.
            _attractionLandingTransform = transform;
            _attractionLandingPosition = transform.position;
        }

        public void SetAttractionLandingPosition(Vector3 position)
        {
            // With the transform cleared, CheckAttractionLanding will not snap position or
            // rotation.
            _attractionLandingTransform = null;
            _attractionLandingPosition = position;
        }

        /// <summary>
        /// The landing point is approached through a hover point 0.5 units above it, which counts
        /// as reached within 1 unit. If the object has a hover time, the butterfly keeps steering
        /// at the hover point for a random 80 to 120 percent of it, so a HoverTime of 5 gives 4 to
        /// 6 seconds. Landing is detected by CheckAttractionLanding, whose state switch ends this
        /// loop.
        /// </summary>
        private IEnumerator RunFlyToAttractionAction()
        {
            // Potential fix for animation issues 
            yield return new WaitForSeconds(0f);

            yield return _controller.StartCoroutine(StartFlight());

            Vector3 hoverPoint = _attractionLandingPosition + Vector3.up * 0.5f;
            float hoverDistanceSqr = 1f;

            bool shouldCircleHoverpoint = _attractionHoverTime > 0f;
            bool reachedHoverPoint = false;
            bool isHovering = false;
            float hoverCountdown = 0f;

            // A GiveUpTime of 0 or less never gives up. Otherwise the timer loses 0.25 per pass
            // and gives up once it drops below zero: a GiveUpTime of 3 reaches 0 after 12 passes
            // and gives up on the 13th.
            bool shouldGiveUp = _attractionGiveUpTime > 0f;
            float giveUpTimer = _attractionGiveUpTime;

            while (true)
            {
                // A stray collision is handled by a short takeoff instead of steering on this
                // pass, and the countdowns still lose only 0.25 for the whole pass, takeoff time
                // included.
                if (_invalidLanding == true)
                {
                    yield return _controller.StartCoroutine(PerformTakeoffManeuver());
                }
                else
                {
                    float distSqr = (_attractionLandingPosition - _controller.transform.position).sqrMagnitude;
                    if (reachedHoverPoint == false)
                    {
                        float hoverDist = (hoverPoint - _controller.transform.position).sqrMagnitude;
                        reachedHoverPoint = hoverDist < hoverDistanceSqr;
                        if (reachedHoverPoint && shouldCircleHoverpoint)
                        {
                            isHovering = true;
                            hoverCountdown = UnityEngine.Random.Range(_attractionHoverTime * 0.8f, _attractionHoverTime * 1.2f);
                        }
                    }

                    // Steer at the hover point until it is reached and while hovering; otherwise
                    // steer straight at the landing point.
                    _controller.SetRotationTowards(isHovering || reachedHoverPoint == false ? hoverPoint : _attractionLandingPosition);
                    _controller.SetVelocity(_controller.ButterflyData.FlightPathSpeed);
                }

                yield return new WaitForSeconds(UpdateFrequencySeconds);

                if (isHovering == true)
                {
                    hoverCountdown -= UpdateFrequencySeconds;
                    if (hoverCountdown <= 0)
                    {
                        shouldCircleHoverpoint = false;
                        isHovering = false;
                    }
                }


                if (shouldGiveUp == true)
                {
                    giveUpTimer -= UpdateFrequencySeconds;
                    if (giveUpTimer < 0f)
                    {
                        SetCurrentAction(ButterflyActions.Unsure);
                        break;
                    }
                }
            }
        }

        private IEnumerator RunRestAttractionAction()
        {
            // Determine how long to rest for
            float restTime = UnityEngine.Random.Range(_controller.ButterflyData.MaxRestTime * UpdateFrequencySeconds, _controller.ButterflyData.MaxRestTime) * 2f;

            // Rest for the determined time
            yield return _controller.StartCoroutine(RunSharedIdleAction(restTime));

            SetCurrentAction(ButterflyActions.Unsure);
        }

        /// <summary>
        /// No exit time is given, so this idles until another SetCurrentAction stops it.
        /// </summary>
        private IEnumerator RunRestIndefiniteAction()
        {
            yield return _controller.StartCoroutine(RunSharedIdleAction());
        }

        private IEnumerator RunRestAction()
        {
            // Potential fix for animation issues 
            yield return new WaitForSeconds(0f);

            // Determine how long to rest for
            float restTime = UnityEngine.Random.Range(_controller.ButterflyData.MaxRestTime * UpdateFrequencySeconds, _controller.ButterflyData.MaxRestTime);

            // Rest for the determined time
            yield return _controller.StartCoroutine(RunSharedIdleAction(restTime));

            SetCurrentAction(ButterflyActions.Unsure);
        }

        /// <summary>
        /// Rebuilds the table only on first use or when the weather manager's time of day differs
        /// from the cached one, so ButterflyData chances that change within the same time of day
        /// are not picked up.
        /// </summary>
        private void BuildRandomNextIdleAction()
        {
            // Only re-do action calculations when the timeOfDay has changed
            // This function can return the action that is being done after using the function.
            if (_idleActionDetermination == null || _currentTimeOfDay != _weatherManager.CurrentTimeOfDay)
            {
                _currentTimeOfDay = _weatherManager.CurrentTimeOfDay;
                _idleActionDetermination = new[]
                {
                    new RandomExtensions.PercentWeightedAction<ButterflyIdleAnimation>(
                        _controller.ButterflyData.IdleChanceRest, () => ButterflyIdleAnimation.None),
                    new RandomExtensions.PercentWeightedAction<ButterflyIdleAnimation>(
                        _controller.ButterflyData.IdleChanceFidget,
                        () => ButterflyIdleAnimation.Fidget),
                    new RandomExtensions.PercentWeightedAction<ButterflyIdleAnimation>(
                        _controller.ButterflyData.IdleChanceWink, () => ButterflyIdleAnimation.Wink),
                    new RandomExtensions.PercentWeightedAction<ButterflyIdleAnimation>(
                        _controller.ButterflyData.IdleChanceFanning, () => ButterflyIdleAnimation.Fanning),
                    new RandomExtensions.PercentWeightedAction<ButterflyIdleAnimation>(
                        _controller.ButterflyData.IdleChanceFanningGentle, () => ButterflyIdleAnimation.FanningGentle),
                };
            }
            
        }

        // This function can't be a state of action, it must be determined using Triggers and external functions
        public IEnumerator RunSharedIdleAction(float exitTime = 0f)
        {
            // Sets the posture speeds, picks open or closed wings with RestingOpenChance, runs the
            // Idle posture, then loops over weighted idle animations. With an exitTime of 0 the
            // loop never ends by itself. With a positive exitTime, Tick counts the shared timer
            // down each frame, and the loop stops at the first check after it runs out, so a 1 to
            // 5 second rest or an animation can overrun it.
            _postureHandler.SetIdleSpeed(_controller.ButterflyData.IdleSpeed);
            _postureHandler.SetIsMoth(_controller.ButterflyData.IsMoth);
            bool idleOpen = UnityEngine.Random.Range(0f, 1f) <= _controller.ButterflyData.RestingOpenChance;

            yield return _controller.StartCoroutine(_postureHandler.Idle(idleOpen));

            // These fields are shared with Tick, so a second call overwrites the timer of the
            // first.
            _exitIdle = exitTime > 0f;
            _exitIdleTimer = exitTime;
            while (_exitIdle == false || _exitIdleTimer > 0f)
            {
                // This function can't really be a state, because things are changing all the time.
                // I suppose it could entail a giant switch for every time of day and also the state of action(which is also a switch he he) to determine all chances
                // after that it could then just simple be a PHASE of action, but to complicated and not needed?
                BuildRandomNextIdleAction();
                // Picks one of the five weighted entries and invokes its delegate to get the
                // animation.
                var action = RandomExtensions.RandomPercentWeightedAction(ButterflyIdleAnimation.None, _idleActionDetermination);

                switch (action())
                {
                    case ButterflyIdleAnimation.None:
                        float restSubTime = UnityEngine.Random.Range(1f, 5f);

                        yield return new WaitForSeconds(restSubTime);
                        break;
                    case ButterflyIdleAnimation.Fidget:

                        yield return _controller.StartCoroutine(_postureHandler.IdleFidget());
                        break;
                    case ButterflyIdleAnimation.Wink:

                        yield return _controller.StartCoroutine(_postureHandler.IdleWink());
                        break;
                    case ButterflyIdleAnimation.Fanning:
                        yield return _controller.StartCoroutine(_postureHandler.IdleFan());
                        break;

                    case ButterflyIdleAnimation.FanningGentle:
                        yield return _controller.StartCoroutine(_postureHandler.IdleFanGentle());
                        break;
                }
            }
        }

        /// <summary>
        /// Shared between RunSharedIdleAction, which sets them, and Tick, which counts the timer
        /// down.
        /// </summary>
        private volatile bool _exitIdle;
        private volatile float _exitIdleTimer;

        private enum ButterflyIdleAnimation
        {
            None,
            Fidget,
            Wink,
            Fanning,
            FanningGentle
        }

        /// <summary>
        /// Flies until some other state change stops it. The first pass always flaps; later passes
        /// glide with FlightPathGlideChance, so 0.25 glides about one pass in four. A glide lasts 0
        /// to FlightPathGlideTime seconds before the flap animation returns, and a flap pass lasts
        /// 0 to FlightPathRecalculateTime seconds before a new heading.
        /// </summary>
        private IEnumerator RunFlyRandomAction()
        {
            // Potential fix for animation issues 
            yield return new WaitForSeconds(0f);

            yield return _controller.StartCoroutine(StartFlight());

            bool firstLoop = true;
            bool isGliding = false;

            while (true)
            {
                isGliding = firstLoop == false && UnityEngine.Random.Range(0f, 1f) < _controller.ButterflyData.FlightPathGlideChance;
                firstLoop = false;

                if (isGliding)
                {
                    _controller.ChooseRandomFlightAngle(true);

                    yield return _controller.StartCoroutine(_postureHandler.Glide());
                    yield return new WaitForSeconds(UnityEngine.Random.Range(0f, _controller.ButterflyData.FlightPathGlideTime));

                    yield return _controller.StartCoroutine(SetFlightAnimation());
                }
                else
                {
                    _controller.ChooseRandomFlightAngle(false);
                    yield return new WaitForSeconds(UnityEngine.Random.Range(0f, _controller.ButterflyData.FlightPathRecalculateTime));
                }
            }
        }

        private IEnumerator PerformTakeoffManeuver()
        {
            // Clears _invalidLanding first so the attraction loop runs this only once per stray
            // landing. The collider then stays off through StartFlight plus 0.5 s, so the
            // butterfly can move clear of what it hit.
            _invalidLanding = false;

            _controller.EnableCollider(false);

            yield return _controller.StartCoroutine(StartFlight());
            yield return new WaitForSeconds(0.5f);
            
            _controller.EnableCollider(true);
        }
        
        private IEnumerator StartFlight()
        {
            // _isTransitioning stays true from detaching until the flight animation finishes;
            // velocity is set before the animation, so movement starts at once.
            _isTransitioning = true;
            _controller.DetachFromParent(_isInspectionTakeoff);
            _controller.SetVelocity(_controller.ButterflyData.FlightPathSpeed);
            yield return _controller.StartCoroutine(SetFlightAnimation());
            _isTransitioning = false;
        }
        
        // This coroutine can be run without multiply instances running, provided it never starts
        // from anything other than ButterflyController.SetInspectionMode;
        public IEnumerator FlyOnPath(IList<Vector3> flightPath, bool requireTakeoff, bool ignoreCollisons)
        {
            // To make the number of lines shorter, we Turn collider off here
            if (ignoreCollisons)
            {
                _controller.EnableCollider(false);
            }
            
            if (requireTakeoff)
            {
                // This is a hack since we ignore the takeoff animation and its a little complicated to trigger it now
                yield return _controller.StartCoroutine(SetFlightAnimation());
                // PerformTakeoffManeuver ends by re-enabling the collider, so it is switched off
                // again when collisions are ignored.
                yield return _controller.StartCoroutine(PerformTakeoffManeuver());
                if (ignoreCollisons)
                {
                    _controller.EnableCollider(false);
                }
            }
            else
            {
                yield return _controller.StartCoroutine(StartFlight());
            }

            // Each waypoint is raised ColliderSize along world up and counts as reached within
            // about 0.32 units; an empty path goes straight to re-enabling the collider.
            foreach (var target in flightPath)
            {
                var offsetTarget = target + (Vector3.up * _controller.ColliderSize);
                bool hasArrived = false;
                while (hasArrived == false)
                {
                    _controller.SetRotationTowards(offsetTarget);
                    hasArrived = (_controller.transform.position - offsetTarget).sqrMagnitude < 0.1f;
                    yield return new WaitForSeconds(UpdateFrequencySeconds);
                }
            }

            // The collider is re-enabled whatever ignoreCollisons was. No next state is set here;
            // a custom coroutine that calls this decides what follows.
            _controller.EnableCollider(true);
        }

        public IEnumerator FlyToPoint(Vector3 point, bool requireTakeoff = true, bool ignoreCollisions = false)
        {
            // Returns the FlyOnPath enumerator without starting it; the caller must run it, for
            // example with StartCoroutine or yield return.
            return FlyOnPath(new List<Vector3> { point }, requireTakeoff, ignoreCollisions);
        }

        // This is function is called when the DeterminedAction is in unsure, OR when something had just
        private void DetermineNextAction()
        {
            // _isTransitioning stays true if a StartFlight coroutine was stopped before its last
            // line; clearing it here lets CheckInterrupts act again.
            _isTransitioning = false;

            // Priority: custom trigger, then favourite spot, then an attraction, then random
            // flight or a rest roll.
            if (_customTriggerFunction != null && _customTriggerFunction(_controller))
            {
                SetCurrentAction(ButterflyActions.Custom);
                return;
            }

            if (FavouriteLandingSpot != null)
            {
                SetCurrentAction(ButterflyActions.FlyToFavouriteSpot);
                return;
            }

            if (FindValidAttraction())
            {
                SetCurrentAction(ButterflyActions.FlyingAttraction);
                return;
            }

            // After random flight or a rest, roll to rest again; otherwise start flying randomly.
            if (LastAction == ButterflyActions.FlyingRandom || LastAction == ButterflyActions.Resting)
            {
                CheckRandomResting();
            }
            else
            {
                SetCurrentAction(ButterflyActions.FlyingRandom);
            }
        }

        public void SetInspectionMode(bool enabled)
        {
            // Enabling starts or restarts the approach to the stick, unless an uninterruptible
            // custom action is running. Disabling acts only in the two inspection states;
            // switching them to Unsure releases the stick through SetCurrentAction.
            if (enabled)
            {
                // Don't allow certain actions to be interrupted, such as a flight path being taken
                if (_customAllowInterrupts == false && CurrentAction == ButterflyActions.Custom)
                {
                    return;
                }

                SetCurrentAction(ButterflyActions.FlyToInspection);
                return;
            }

            switch (CurrentAction)
            {
                case ButterflyActions.RestingInspection:
                case ButterflyActions.FlyToInspection:
                    SetCurrentAction(ButterflyActions.Unsure);
                    break;
            }
        }

        public void ForceTakeoff()
        {
            // StopAllCoroutines halts everything first. If the action is already FlyingRandom,
            // SetCurrentAction ignores the unchanged action, so the random flight coroutine is
            // restarted here by hand; otherwise SetCurrentAction switches state and starts it.
            _controller.StopAllCoroutines();
            // Force takeoff, it will find a new landing spot after landing
            if (CurrentAction == ButterflyActions.FlyingRandom)
            {
                _controller.StartCoroutine(RunFlyRandomAction());
            }
            SetCurrentAction(ButterflyActions.FlyingRandom);
        }

        public void AddCustomAction(string actionName, bool allowInterrupts, bool startImmediately, Func<ButterflyController, bool> triggerFunction = null, Func<ButterflyController, IEnumerator> customAction = null, Action<ButterflyController> onExitFunction = null)
        {
            // Holds one custom action, and each call replaces every callback. The trigger is
            // polled whenever the state is Unsure. With startImmediately the Custom state starts
            // now; because Custom always restarts, a running custom coroutine is stopped and the
            // newly given exit callback is the one run for it. A null customAction logs an error
            // when the state starts.
            _customActionName = string.IsNullOrEmpty(actionName) ? "Unnamed" : actionName;
            
            _customAllowInterrupts = allowInterrupts;
            _customTriggerFunction = triggerFunction;
            _customCoroutineFunction = customAction;
            _customOnExitFunction = onExitFunction;
            
            if (startImmediately)
            {
                SetCurrentAction(ButterflyActions.Custom);
            }
        }

        private IEnumerator SetFlightAnimation()
        {
            // The flap speed is 1 / FlightPathFlapSpeed, so 4 gives 0.25; it is computed on the
            // first call with a positive value and cached after that, and stays 0 while that value
            // is 0 or less.
            if (_flapAnimationSpeed == 0f && _controller.ButterflyData.FlightPathFlapSpeed > 0f)
            {
                _flapAnimationSpeed = 1f / _controller.ButterflyData.FlightPathFlapSpeed;
            }

            _postureHandler.SetFlySpeed(_flapAnimationSpeed);
            yield return _controller.StartCoroutine(_postureHandler.Fly());
        }

        /// <summary>
        /// Unsure is the waiting state with no coroutine; Custom runs the coroutine given to
        /// AddCustomAction.
        /// </summary>
        public enum ButterflyActions
        {
            FlyToFavouriteSpot,
            FlyToInspection,
            RestingInspection,
            FlyingAttraction,
            RestingAttraction,
            RestingIndefinite,
            FlyingRandom,
            Resting,
            Unsure,
            Custom
        }
    }
}
