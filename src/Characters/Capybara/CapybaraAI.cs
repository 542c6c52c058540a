/*
 * Runs a capybara's behaviour as a state machine of actions whose coroutines all run on the
 * controller. The owner calls Tick each frame. Tick only makes a choice when the action is Unsure:
 * it takes a queued action if there is one, otherwise it makes a weighted random pick from a table
 * built for the current friendship level. SetCurrentAction stops every coroutine and starts the
 * one for the new action. Most of those coroutines end by setting Unsure, which hands control back
 * to Tick. The shared Interrupt flag is set by RegisterInterrupt and by food dragging, and the
 * loops poll it to end early. Feeding runs in this order: Hungry subscribes to pointer events,
 * FoodDrop supplies the food, then the eating sequence runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FMOD.Studio;
using Flutter.AI;
using Flutter.Enums;
using Flutter.Interaction;
using Flutter.Managers;
using Flutter.Objects;
using Flutter.UI;
using static Flutter.UI.FeedbackEffect;
using Runaway;
using UnityEngine;

namespace Flutter.Characters.Capybara {
  public class CapybaraAI : IAnimalAI {
    /// <summary>
    /// SetCurrentAction has no coroutine for WalkToFireplace, ObserveFireplace, ObserveFood,
    /// EatFood, WalkToSleepLocation, Stroking or WalkToMother. Setting one of these stops the
    /// current coroutine and starts nothing. Because Tick only chooses again when the action is
    /// Unsure, the capybara stays in that action until a public setter changes it.
    /// </summary>
    protected enum CapybaraActions {
      WalkToFireplace,
      ObserveFireplace,
      WalkToPlayerLocation,

      WalkToFoodLocation,
      ObserveFood,
      EatFood,

      WalkToSleepLocation,

      WalkToRandomBigTreeLocation,
      RunToRandomHomeLocation,
      WalkToRandomHomeLocation,
      WalkToRandomLocation,

      WalkToVector,
      RunToVector,
      FollowTransform,

      RunFromPlayerLocation,
      Standing,
      StandingIndefinite,
      Sitting,

      SittingAlert,

      LyingDown,
      Sleeping,
      SleepingIndefinite,
      Stroking,
      Unsure,
      WalkToBabies,
      Hungry,
      Grazing,
      WalkToMother,
    }

    /// <summary>
    /// Starts as Unsure so that the first Tick picks an action.
    /// </summary>
    protected CapybaraActions CurrentAction = CapybaraActions.Unsure;
    /// <summary>
    /// Holds the previous action other than Unsure. The level 2 and level 3–5 weight functions read
    /// it to avoid repeating an idle.
    /// </summary>
    protected CapybaraActions LastAction = CapybaraActions.Unsure;

    /// <summary>
    /// Host MonoBehaviour for every coroutine here, so its StopAllCoroutines in SetCurrentAction
    /// cancels whatever behaviour is running.
    /// </summary>
    protected CapybaraController _controller;
    private CharacterManager _characterManager;
    private CapybaraRoot _capybaraRoot;
    private PlayerRoot _playerRoot;
    private Data.WorldData _worldData;
    protected AudioManager _audioManager;
    protected AudioController _audioController;
    private Factory _feedbackEffectFactory;
    private PointerManager _pointerManager;
    protected CapybaraPostureHandler _postureHandler;
    /// <summary>
    /// Map area the capybara is in. It is refreshed on arrival after every walk and set to null by
    /// WarpToPosition.
    /// </summary>
    protected MapLocations? _currentLocation = MapLocations.BigTree;
    /// <summary>
    /// Set only when the capybara ends a walk less than 1 unit from the nearest point; otherwise
    /// null.
    /// </summary>
    protected PointsOfInterest? _currentPointOfInterest;
    /// <summary>
    /// Poll and step period used by every loop and move call.
    /// </summary>
    protected const float UpdateFrequencySeconds = 0.1f;
    private Vector3 _walkToVector = Vector3.zero;
    public delegate void OnPetToSleepHandler();
    /// <summary>
    /// Raised from RunSittingAlert when petting ends in the Sleep posture.
    /// </summary>
    public event OnPetToSleepHandler OnPetToSleep;

    /// <summary>
    /// Adult running maximum. Babies run at 0.75 of it (2.25), and walking uses 1.
    /// </summary>
    private const float RunSpeed = 3f;
    private int _lastFriendshipLevel;
    private int _currentCapybaraFriendshipLevel = -1;
    /// <summary>
    /// Keeps the sitting loops going past their timers. The loops clear it when they exit, and
    /// DetermineNextAction clears it before each chosen action.
    /// </summary>
    private bool _sittingIndefinite = false;

    public bool IsBaby = false;
    /// <summary>
    /// Set only through AllowInterrupts. It blocks writes to Interrupt and makes RegisterInterrupt
    /// refuse.
    /// </summary>
    private bool _disableInterrupts = false;
    private bool _interrupt = false;
    private bool _debugAI = false;

    /// <summary>
    /// Adults warp to BigTreeOverlook before the posture handler exists. This works because
    /// WarpToPointOfInterest does not touch the handler, whereas WarpToPosition would.
    /// </summary>
    public CapybaraAI(CapybaraController controller, CharacterManager characterManager, CapybaraRoot capybaraRoot, PlayerRoot playerRoot,
      Data.WorldData worldData, AudioManager audioManager, AudioController audioController, Factory feedbackEffectFactory, PointerManager pointerManager, bool isBaby = false)
    {
      _controller = controller;
      _characterManager = characterManager;
      _capybaraRoot = capybaraRoot;
      _playerRoot = playerRoot;
      _worldData = worldData;
      _audioManager = audioManager;
      _audioController = audioController;
      _feedbackEffectFactory = feedbackEffectFactory;
      _pointerManager = pointerManager;

      IsBaby = isBaby;
      if (!IsBaby) {
        WarpToPointOfInterest(PointsOfInterest.BigTreeOverlook);
      }
      // Takes the current debug flag, which is false at construction unless a subclass overrides
      // nothing else.
      _postureHandler = new CapybaraPostureHandler(controller) {
        DebugAnimationTriggers = DebugCapybaraAI
      };
    }

    /// <summary>
    /// Writes are dropped, including clearing to false, while the action is WalkToBabies or
    /// SleepingIndefinite or while interrupts are disabled. In those states the loops cannot be
    /// ended through Interrupt and normally run until SetCurrentAction replaces them.
    /// </summary>
    public bool Interrupt { 
      get { return _interrupt; } 
      set
      {
        switch (CurrentAction) {
          case CapybaraActions.WalkToBabies:
          case CapybaraActions.SleepingIndefinite:
            break;
          default:
            if (!_disableInterrupts) {
              _interrupt = value;
            }
            break;
        }
      }
    }

    /// <summary>
    /// Forwards the flag to the posture handler when it exists, so animation trigger logging
    /// follows AI logging.
    /// </summary>
    public bool DebugCapybaraAI {
      get { return _debugAI; }
      set { 
        _debugAI = value;
        if (_postureHandler != null) {
          _postureHandler.DebugAnimationTriggers = _debugAI; 
        }
      }
    }

    /// <summary>
    /// Does little work itself. The running coroutine drives behaviour, and this only accumulates
    /// stroking time, forwards interrupts and picks a new action once the current one has set
    /// Unsure.
    /// </summary>
    public void Tick(float deltaTime) {
      if (_lastFriendshipLevel != FriendshipLevel) {
        _lastFriendshipLevel = FriendshipLevel;
      }

      if (_isStroking) {
        _strokingTimer += Time.deltaTime;
      }

      // Pushes the interrupt to the posture handler so a playing animation can be cut short. The
      // handler flag is not reset here.
      if (!_disableInterrupts && Interrupt) {
        _postureHandler.Interrupt = true;
      }

      if (CurrentAction == CapybaraActions.Unsure) {
        DetermineNextAction();
      }
    }

    /// <summary>
    /// One-shot queued action that DetermineNextAction takes before any random pick.
    /// RegisterInterrupt sets it to SittingAlert.
    /// </summary>
    protected CapybaraActions? _nextDesiredAction;
    /// <summary>
    /// Requesting the action that is already current does nothing, except for WalkToVector and
    /// WalkToRandomLocation, which restart so that a new target takes effect. Otherwise it stops
    /// every coroutine on the controller, including a calling coroutine once that coroutine next
    /// yields. This is why coroutines call it as their last step.
    /// </summary>
    private void SetCurrentAction(CapybaraActions action) {
      DebugLog("<Color=olive>Capybara SetCurrentAction {0} => {1}</color>", CurrentAction, action);
      Interrupt = false;
      if (action != CurrentAction ||
          action == CapybaraActions.WalkToVector ||
          action == CapybaraActions.WalkToRandomLocation) {
        // Unsure is never recorded as LastAction. For example, Sitting ends, the action becomes
        // Unsure and Tick picks again: LastAction is still Sitting, so the level 2 Sitting weight
        // is 0.
        if (CurrentAction != CapybaraActions.Unsure) {
          LastAction = CurrentAction;
        }
        DebugLog("Boom - Capybara StopAllCoroutines while setting current action = {0}", action);
        // RunHungry subscribes these handlers. Removing them here stops a Hungry coroutine that is
        // cut short from leaving them attached.
        _pointerManager.OnPickupObject -= HandleOnPickupObject;
        _pointerManager.OnDropObject -= HandleOnDropObject;
        _controller.StopAllCoroutines();
        // The walking coroutines raise the speed for running, so every new action starts back at
        // walking speed.
        _controller.SetMaxRunSpeed(1f);
        DebugLog("Setting Action={0} (was {1})", action.ToString(), LastAction);
        CurrentAction = action;
        switch (CurrentAction) {
          case CapybaraActions.Standing:
          case CapybaraActions.StandingIndefinite:
            _controller.StartCoroutine(RunStanding());
            break;
          case CapybaraActions.Sitting:
            _controller.StartCoroutine(RunSitting());
            break;
          case CapybaraActions.SittingAlert:
            _controller.StartCoroutine(RunSittingAlert());
            break;
          case CapybaraActions.RunToRandomHomeLocation:
            // Walks that use a named area end with Unsure, which lets Tick choose again on
            // arrival.
            _controller.StartCoroutine(RunWalkToPointOfInterest(_capybaraRoot.GetPointOfInterestLocation(MapLocations.CapybaraHome), true, CapybaraActions.Unsure));
            break;
          case CapybaraActions.WalkToRandomHomeLocation:
            _controller.StartCoroutine(RunWalkToPointOfInterest(_capybaraRoot.GetPointOfInterestLocation(MapLocations.CapybaraHome), false, CapybaraActions.Unsure));
            break;
          case CapybaraActions.WalkToPlayerLocation:
            _controller.StartCoroutine(RunWalkToPointOfInterest(_capybaraRoot.GetPointOfInterestLocation(_playerRoot.CurrentMapLocation), false, CapybaraActions.Unsure));
            break;
          case CapybaraActions.WalkToFoodLocation:
            // Always goes to CampsiteCavePath, the point that IsAtFoodLocation checks.
            _controller.StartCoroutine(RunWalkToPointOfInterest(PointsOfInterest.CampsiteCavePath, false, CapybaraActions.Unsure));
            break;
          case CapybaraActions.WalkToRandomBigTreeLocation:
            _controller.StartCoroutine(RunWalkToPointOfInterest(_capybaraRoot.GetPointOfInterestLocation(MapLocations.BigTree, MapLocations.BigTreePath), false, CapybaraActions.Unsure));
            break;
          case CapybaraActions.WalkToRandomLocation:
            _controller.StartCoroutine(RunWalkToPointOfInterest(_capybaraRoot.GetRandomPointOfInterestLocation(), false, CapybaraActions.Unsure));
            break;
          case CapybaraActions.WalkToVector:
            // Vector walks pass no completion action. RunWalkToPosition handles their follow-up
            // itself.
            _controller.StartCoroutine(RunWalkToPosition(_walkToVector, false));
            break;
          case CapybaraActions.RunToVector:
            _controller.StartCoroutine(RunWalkToPosition(_walkToVector, true));
            break;
          case CapybaraActions.FollowTransform:
            // Reads the target stored by SetFollowTransform just before this call.
            _controller.StartCoroutine(RunFollowTransform(_followTransform));
            break;
          case CapybaraActions.WalkToBabies:
            _controller.StartCoroutine(RunWalkToBabies());
            break;
          case CapybaraActions.LyingDown:
            _controller.StartCoroutine(RunLayDown());
            break;
          case CapybaraActions.Sleeping:
          case CapybaraActions.SleepingIndefinite:
            _controller.StartCoroutine(RunSleep());
            break;
          case CapybaraActions.RunFromPlayerLocation:
            _controller.StartCoroutine(RunAwayFromPlayer());
            break;
          case CapybaraActions.Hungry:
            _controller.StartCoroutine(RunHungry());
            break;
          case CapybaraActions.Grazing:
            _controller.StartCoroutine(RunGrazing());
            break;
        }
      }
    }

    /// <summary>
    /// Resets the posture handler first, then stops all coroutines by setting Unsure so that Tick
    /// chooses afresh.
    /// </summary>
    public void Reboot() {
      _postureHandler.Reboot();
      SetCurrentAction(CapybaraActions.Unsure);
    }
    public void EnableInteraction(bool isEnabled) {
      _controller.EnableInteraction(isEnabled);
    }

    public void SetUnsure() {
      SetCurrentAction(CapybaraActions.Unsure);
    }

    private Action _onWalkToVectorAction;
    /// <summary>
    /// The destination and callback go into fields before SetCurrentAction because the coroutine
    /// reads them when it starts. On arrival the callback runs unless an interrupt turns the walk
    /// into SittingAlert. No Unsure is set, so the action remains WalkToVector until the callback
    /// or another setter changes it.
    /// </summary>
    public void SetWalkToVector(Vector3 destination, bool run, Action completeAction = null) {
      Interrupt = false;
      _walkToVector = destination;
      _onWalkToVectorAction = completeAction;
      if (run) {
        SetCurrentAction(CapybaraActions.RunToVector);
      } else {
        SetCurrentAction(CapybaraActions.WalkToVector);
      }
    }

    private Transform _followTransform;
    /// <summary>
    /// The follow loop stops only when Interrupt becomes true after a full move step.
    /// </summary>
    public void SetFollowTransform(Transform destination) {
      Interrupt = false;
      _followTransform = destination;
      SetCurrentAction(CapybaraActions.FollowTransform);
    }

    /// <summary>
    /// Resolves the point to a position only. The stored area and point are updated when the walk
    /// arrives.
    /// </summary>
    public void SetWalkToPointOfInterest(PointsOfInterest interest, bool run, Action completeAction = null) {
      var location = _capybaraRoot.GetPointOfInterestLocation(interest);
      SetWalkToVector(location.transform.position, run, completeAction);
    }

    /// <summary>
    /// Sets the area and the point directly, with no distance check, so a walk to this same point
    /// will be skipped afterwards.
    /// </summary>
    public void WarpToPointOfInterest(PointsOfInterest interest) {
      var location = _capybaraRoot.GetPointOfInterestLocation(interest);
      _controller.WarpToPointOfInterest(interest);
      _currentLocation = location.MapLocation;
      _currentPointOfInterest = location.InterestDetail;
    }

    /// <summary>
    /// Clears the stored area and point, so the location checks treat the capybara as being at no
    /// known place until its next walk ends.
    /// </summary>
    public void WarpToPosition(Transform position) {
      _controller.WarpToPosition(position);
      _postureHandler.ClearAnimationTriggers();
      _currentLocation = null;
      _currentPointOfInterest = null;
    }

    /// <summary>
    /// Resolves the enum to its location and defers to the overload that takes a location.
    /// </summary>
    private IEnumerator RunWalkToPointOfInterest(PointsOfInterest interest, bool run, CapybaraActions? actionOnCompletion = null) {
      var location = _capybaraRoot.GetPointOfInterestLocation(interest);
      yield return _controller.StartCoroutine(RunWalkToPointOfInterest(location, run, actionOnCompletion));
    }

    /// <summary>
    /// When already in the requested area it goes straight to the completion action without moving.
    /// </summary>
    private IEnumerator RunWalkToMapLocation(MapLocations mapLocation, bool run, CapybaraActions actionOnCompletion) {
      if (_currentLocation.HasValue && _currentLocation == mapLocation) {
        DebugLog("Not walking to MapLocation {0} - Already there", mapLocation);
        SetCurrentAction(actionOnCompletion);
      } else {
        var location = _capybaraRoot.GetPointOfInterestLocation(mapLocation);
        yield return _controller.StartCoroutine(RunWalkToPointOfInterest(location, run, actionOnCompletion));
      }
    }

    /// <summary>
    /// A null location skips walking but still applies the completion action. A null completion
    /// leaves the current action as it is.
    /// </summary>
    private IEnumerator RunWalkToPointOfInterest(PointOfInterestLocation location, bool run, CapybaraActions? actionOnCompletion = null) {
      if (location != null) {
        if (_currentPointOfInterest.HasValue && _currentPointOfInterest == location.InterestDetail) {
          DebugLog("Not walking to PointOfInterest {0} - Already there", location.InterestDetail);
        } else {
          DebugLog("Walking to {0}", location.InterestDetail);
          yield return _controller.StartCoroutine(RunWalkToPosition(location.transform.position, run));
        }
      }

      if (actionOnCompletion.HasValue) {
        SetCurrentAction(actionOnCompletion.Value);
      }
    }

    /// <summary>
    /// Speed example: when running, an adult gets 3 and a baby gets 2.25; when walking, either gets
    /// 1. The posture goes Walk, then the move, then Stand.
    /// </summary>
    private IEnumerator RunWalkToPosition(Vector3 destination, bool run) {
      _controller.SetMaxRunSpeed(run ? (IsBaby ? RunSpeed * 0.75f : RunSpeed) : 1f);
      yield return _controller.StartCoroutine(_postureHandler.ChangePosture(CapybaraPosture.Walk));
      yield return _controller.StartCoroutine(_controller.MoveToPoint(destination, UpdateFrequencySeconds));
      yield return _controller.StartCoroutine(_postureHandler.ChangePosture(CapybaraPosture.Stand));
      // Nearest possible map location, regardless of distance
      var location = _capybaraRoot.GetNearestPointOfInterest(_controller.transform.position);
      _currentLocation = location.MapLocation;
      // The area is always taken from the nearest point. The point itself is kept only within 1
      // unit: 0.8 away gives a square of 0.64 and is kept, while 1.5 away gives 2.25 and becomes
      // null.
      var locationDistSqr = (location.transform.position - _controller.transform.position).sqrMagnitude;
      _currentPointOfInterest = locationDistSqr < 1f ? location.InterestDetail : (PointsOfInterest?)null;
      DebugLog("Arrived at {0} - CurrentAction={1}", _currentPointOfInterest, CurrentAction);
      // An interrupt during a vector walk switches straight to a timed SittingAlert, not an
      // indefinite one, instead of running the callback.
      if (CurrentAction == CapybaraActions.WalkToVector || CurrentAction == CapybaraActions.RunToVector) {
        _walkToVector = Vector3.zero;
        if (Interrupt) {
          _sittingIndefinite = false;
          SetCurrentAction(CapybaraActions.SittingAlert);
        } else if (_onWalkToVectorAction != null) {
          _onWalkToVectorAction();
        }
      }
    }

    /// <summary>
    /// Re-reads the target at each pass. It runs when the target is more than about 2.24 units away
    /// (square above 5) and walks otherwise. It ends without a completion action, so the action
    /// stays FollowTransform.
    /// </summary>
    private IEnumerator RunFollowTransform(Transform destination) {
      Vector3 nextPosition = Vector3.zero;
      do {
        nextPosition = destination.position;
        var distSqr = (_controller.transform.position - nextPosition).sqrMagnitude;
        bool isFar = distSqr > 5f;
        _controller.SetMaxRunSpeed(isFar ? (IsBaby ? RunSpeed * 0.75f : RunSpeed) : 1f);
        yield return _controller.StartCoroutine(_postureHandler.ChangePosture(CapybaraPosture.Walk));
        yield return _controller.StartCoroutine(_controller.MoveToPoint(destination.position, UpdateFrequencySeconds));
        yield return _controller.StartCoroutine(_postureHandler.ChangePosture(CapybaraPosture.Stand));
      } while (!Interrupt);

      // Nearest possible map location, regardless of distance
      var location = _capybaraRoot.GetNearestPointOfInterest(_controller.transform.position);
      _currentLocation = location.MapLocation;
      var locationDistSqr = (location.transform.position - _controller.transform.position).sqrMagnitude;
      _currentPointOfInterest = locationDistSqr < 1f ? location.InterestDetail : (PointsOfInterest?)null;
      DebugLog("Arrived at {0} - CurrentAction={1}", _currentPointOfInterest, CurrentAction);
    }

    /// <summary>
    /// Turns in steps of about 10 degrees, one per poll period. For example, 45 degrees gives 5
    /// steps of 0.2, so t goes 0, 0.2, 0.4, 0.6, 0.8. Under 10 degrees the rotation snaps straight
    /// to the target.
    /// </summary>
    private IEnumerator RunRotateToAngle(Quaternion desiredRotation)
    {
      var startRotation = _controller.transform.rotation;
      var angle = Quaternion.Angle(startRotation, desiredRotation);
      if (angle < 10f) {
        // No need to rotate, too close
        _controller.transform.rotation = desiredRotation;
      } else {
        var numSteps = ((int)(angle / 10f)) + 1;
        var percentPerStep = 1f / numSteps;
        for (var i = 0; i < numSteps; ++i) {
          _controller.transform.rotation = Quaternion.Lerp(startRotation, desiredRotation, percentPerStep * i);
          yield return new WaitForSeconds(UpdateFrequencySeconds);
        }
      }
    }

    /// <summary>
    /// Either warps to the nest or walks there and turns to face the nest's orientation, then
    /// sleeps. The loop only waits for the player, and writes to Interrupt are dropped while this
    /// action is current.
    /// </summary>
    private IEnumerator RunWalkToBabies()
    {
      var location = _capybaraRoot.GetPointOfInterestLocation(PointsOfInterest.CapybaraNest);
      if (_walkToBabiesImmediate) {
        WarpToPointOfInterest(PointsOfInterest.CapybaraNest);
      } else {
        if (_currentPointOfInterest != location.InterestDetail) {
          yield return _controller.StartCoroutine(
            RunWalkToPointOfInterest(
              location, false
            ));
        }
        yield return _controller.StartCoroutine(RunRotateToAngle(
          location.transform.rotation
        ));
      }
      yield return _controller.StartCoroutine(_postureHandler.ChangePosture(CapybaraPosture.Sleep));

      bool _playerClose = false;
      while (true) {
        if (Interrupt) {
          Interrupt = false;
          break;
        }
        // Edge-triggered on the player coming within about 3.87 units (square under 15) while the
        // controller is focused. Babies are unlocked at most once per approach, and leaving the
        // range re-arms the check.
        if (!_playerClose && IsPlayerClose && _controller.IsFocused) {
          var needsUnlock = !_characterManager.AreCapybaraBabiesUnlocked;
          if (needsUnlock) {
            UnlockBabies(true);
          }
          _playerClose = true;
        } else if (_playerClose && !IsPlayerClose) {
          _playerClose = false;
        }
        yield return new WaitForSeconds(UpdateFrequencySeconds);
      }
    }

    public void UnlockBabies(bool isUnlocked) {
      _characterManager.UnlockCapybaraBabies(isUnlocked);
    }

    /// <summary>
    /// When the capybara shares the player's area it barks, then keeps drawing random points until
    /// one lies outside that area and runs there. Finishing that run sets Unsure, which ends this
    /// coroutine. When they are in different areas it goes straight back to Unsure.
    /// </summary>
    private IEnumerator RunAwayFromPlayer() {
      if (_currentLocation.HasValue && _currentLocation == _playerRoot.CurrentMapLocation) {
        _audioManager.PlayOneShot("event:/SFX/World Sounds/CapyBark1Placeholder", _controller.transform.position);
        while (true) {
          var location = _capybaraRoot.GetRandomPointOfInterestLocation();
          if (location.MapLocation != _playerRoot.CurrentMapLocation) {
            yield return RunWalkToPointOfInterest(location, true, CapybaraActions.Unsure);
          }
        }
      } else {
        SetCurrentAction(CapybaraActions.Unsure);
      }
    }

    private RandomExtensions.WeightedCoroutine[] _randomLaydownCoroutines;
    private void BuildRandomLaydownCoroutines() {
      if (_randomLaydownCoroutines == null) {
        // Relative entries 200, 5 and 20: resting quietly dominates, with occasional twitches and
        // rare play.
        _randomLaydownCoroutines = new RandomExtensions.WeightedCoroutine[] {
          new RandomExtensions.WeightedCoroutine(200, SleepRandomTime), 
          new RandomExtensions.WeightedCoroutine(5, LaydownPlay),
          new RandomExtensions.WeightedCoroutine(20, TwitchIdle)
        };
      }
    }

    /// <summary>
    /// Lies for 10–120 seconds while playing weighted idles. The end time is checked only between
    /// idles, so a 5-second rest can run past it. Interrupt ends the loop early, and Unsure follows
    /// either way.
    /// </summary>
    private IEnumerator RunLayDown() {
      BuildRandomLaydownCoroutines();
      yield return _controller.StartCoroutine(_postureHandler.ChangePosture(CapybaraPosture.Lie));
      var randomRestTime = UnityEngine.Random.Range(10f, 120f);
      var timeNow = Time.time;
      var endRestTime = randomRestTime + timeNow;
      while (Time.time < endRestTime) {
        if (Interrupt) {
          Interrupt = false;
          break;
        }
        DebugLog("Laydown time remaining = {0} sec", (endRestTime - Time.time));
        var restCoroutine = _randomLaydownCoroutines.RandomWeightedCoroutine();
        yield return _controller.StartCoroutine(restCoroutine(_controller));
      }
      SetCurrentAction(CapybaraActions.Unsure);
    }
    /// <summary>
    /// Virtual idle entry that subclasses can replace.
    /// </summary>
    protected virtual IEnumerator LaydownPlay(MonoBehaviour coroutineObject) {
      yield return coroutineObject.StartCoroutine(_postureHandler.Play());
    }

    /// <summary>
    /// The indefinite variant keeps standing until another setter replaces it.
    /// </summary>
    public void SetStanding(bool isIndefinite) {
      Interrupt = false;
      if (isIndefinite) {
        SetCurrentAction(CapybaraActions.StandingIndefinite);
      } else {
        SetCurrentAction(CapybaraActions.Standing);
      }
    }

    protected virtual IEnumerator StandShake(MonoBehaviour coroutineObject) {
      yield return coroutineObject.StartCoroutine(_postureHandler.Shake());
    }

    protected RandomExtensions.WeightedCoroutine[] _randomStandCoroutines;
    /// <summary>
    /// The shake entry's weight function returns 100 at friendship level 3 and 5 at any other
    /// level.
    /// </summary>
    protected virtual void BuildRandomStandCoroutines() {
      if (_randomStandCoroutines == null) {
        _randomStandCoroutines = new RandomExtensions.WeightedCoroutine[] {
          new RandomExtensions.WeightedCoroutine(100, SleepRandomTime),
          new RandomExtensions.WeightedCoroutine(50, SitLook),
          new RandomExtensions.WeightedCoroutine(0, StandShake, () => { return FriendshipLevel == 3 ? 100 : 5; }),
          new RandomExtensions.WeightedCoroutine(50, TwitchIdle),
        };
      }
    }

    /// <summary>
    /// StandingIndefinite keeps the loop alive and ignores Interrupt, so only SetCurrentAction ends
    /// it. Timed standing lasts 10–60 seconds.
    /// </summary>
    private IEnumerator RunStanding() {
      BuildRandomStandCoroutines();
      yield return _controller.StartCoroutine(_postureHandler.ChangePosture(CapybaraPosture.Stand));
      var randomRestTime = UnityEngine.Random.Range(10f, 60f);
      var timeNow = Time.time;
      var endRestTime = randomRestTime + timeNow;
      while (CurrentAction == CapybaraActions.StandingIndefinite || Time.time < endRestTime) {
        if (CurrentAction != CapybaraActions.StandingIndefinite && Interrupt) {
          Interrupt = false;
          break;
        }
        var restCoroutine = _randomStandCoroutines.RandomWeightedCoroutine();
        yield return _controller.StartCoroutine(restCoroutine(_controller));
      }
      SetCurrentAction(CapybaraActions.Unsure);
    }

    /// <summary>
    /// The indefinite flag is stored before SetCurrentAction because the sitting coroutines read
    /// it. This path bypasses DetermineNextAction, which would clear it.
    /// </summary>
    public void SetSitting(bool isAlert, bool isIndefinite) {
      _sittingIndefinite = isIndefinite;
      Interrupt = false;
      if (isAlert) {
        SetCurrentAction(CapybaraActions.SittingAlert);
      } else {
        SetCurrentAction(CapybaraActions.Sitting);
      }
    }

    protected virtual IEnumerator SitGroom(MonoBehaviour coroutineObject) {
      yield return coroutineObject.StartCoroutine(_postureHandler.RestGroom(RandomExtensions.FlipCoin()));
    }

    protected virtual IEnumerator SitLook(MonoBehaviour coroutineObject) {
      yield return coroutineObject.StartCoroutine(_postureHandler.RestLook(RandomExtensions.FlipCoin()));
    }

    protected virtual IEnumerator SitEyeContact(MonoBehaviour coroutineObject) {
      yield return coroutineObject.StartCoroutine(_postureHandler.EyeContact());
    }

    protected RandomExtensions.WeightedCoroutine[] _randomSitCoroutines;
    /// <summary>
    /// The shake function returns 200 only at level 3, and eye contact returns 250 only at level 5.
    /// At other levels both return 0.
    /// </summary>
    protected virtual void BuildRandomSitCoroutines() {
      if (_randomSitCoroutines == null) {
        _randomSitCoroutines = new RandomExtensions.WeightedCoroutine[] {
          new RandomExtensions.WeightedCoroutine(200, SleepRandomTime),
          new RandomExtensions.WeightedCoroutine(50, SitGroom),
          new RandomExtensions.WeightedCoroutine(50, SitLook),
          new RandomExtensions.WeightedCoroutine(0, StandShake, () => { return FriendshipLevel == 3 ? 200 : 0; }),
          new RandomExtensions.WeightedCoroutine(0, SitEyeContact, () => { return FriendshipLevel == 5 ? 250 : 0; }),
          new RandomExtensions.WeightedCoroutine(20, TwitchIdle),
        };
      }
    }

    /// <summary>
    /// Unlike indefinite standing, indefinite sitting still ends on Interrupt.
    /// </summary>
    private IEnumerator RunSitting() {
      BuildRandomSitCoroutines();
      yield return _controller.StartCoroutine(_postureHandler.ChangePosture(CapybaraPosture.Sit));
      var randomRestTime = UnityEngine.Random.Range(10f, 120f);
      var timeNow = Time.time;
      var endRestTime = randomRestTime + timeNow;
      while (_sittingIndefinite || Time.time < endRestTime) {
        if (Interrupt) {
          Interrupt = false;
          break;
        }
        if (!_sittingIndefinite) {
          DebugLog("Sit time remaining = {0} sec", (endRestTime - Time.time));
        }
        var restCoroutine = _randomSitCoroutines.RandomWeightedCoroutine();
        yield return _controller.StartCoroutine(restCoroutine(_controller));
      }
      _sittingIndefinite = false;
      SetCurrentAction(CapybaraActions.Unsure);
    }

    /// <summary>
    /// Deadline for SittingAlert. It is pushed 5 seconds past now by stroking, by food, by entering
    /// alert and by RegisterInterrupt.
    /// </summary>
    private float _endAlertTime;
    private const float AlertTime = 5f; // Sec
    private void ResetAlertTimer() {
      _endAlertTime = AlertTime + Time.time;
    }

    /// <summary>
    /// Sits, makes eye contact, then polls until the alert deadline. A petting session decides the
    /// next action: Lie queues LyingDown for when the timer ends, Sleep raises OnPetToSleep and
    /// leaves at once, and Sit keeps looping. With no petting result the capybara returns to
    /// Unsure.
    /// </summary>
    private IEnumerator RunSittingAlert()
    {
      BuildRandomSitCoroutines();
      yield return _controller.StartCoroutine(_postureHandler.ChangePosture(CapybaraPosture.Sit));
      ResetAlertTimer();
      yield return _controller.StartCoroutine(_postureHandler.EyeContact());
      var timeNow = Time.time;
      var nextAction = CapybaraActions.Unsure;
      var updateWaiter = new WaitForSeconds(UpdateFrequencySeconds);
      while (_sittingIndefinite || Time.time < _endAlertTime) {
        if (_isStroking) {
          DebugLog("Capybara is stroking.  Waiting for Petting animation to finish");
          yield return _postureHandler.WaitForPettingAnimationsFinished();
          DebugLog("Capybara is finished stroking.");
          var finalPosture = _postureHandler.GetFinalPettingAnimationState();
          DebugLog("Capybara final posture is {0}.", finalPosture);
          switch (finalPosture) {
            case CapybaraPosture.Lie:
              nextAction = CapybaraActions.LyingDown;
              break;
            case CapybaraPosture.Sleep:
              nextAction = CapybaraActions.Sleeping;
              if (OnPetToSleep != null) {
                OnPetToSleep();
              }
              break;
            case CapybaraPosture.Sit:
              DebugLog("Still sitting - continuing loop");
              // Skips the poll wait, since waiting for the petting animations has already yielded.
              continue;
          }
          if (nextAction == CapybaraActions.Sleeping) {
            break;
          }
        }
        if (!_sittingIndefinite) {
          DebugLog("Sit Alert time remaining = {0} sec", (_endAlertTime - Time.time));
        }
        yield return updateWaiter;
      }
      _sittingIndefinite = false;
      SetCurrentAction(nextAction);
    }

    /// <summary>
    /// Read once when RunWalkToBabies starts and set by SetWalkToBabies.
    /// </summary>
    private bool _walkToBabiesImmediate = false;

    /// <summary>
    /// Counts down in 0.1-second steps rather than measuring elapsed time. For example, 3 seconds
    /// gives about 30 waits, each at least 0.1 seconds long. An Interrupt ends it at the next step.
    /// </summary>
    protected virtual IEnumerator SleepRandomTime(MonoBehaviour coroutineObject) {
      var sleepTime = UnityEngine.Random.Range(2f, 5f);
      DebugLog("Doing nothing for {0} secs {1}", sleepTime, Interrupt ? "(INTERRUPT)" : string.Empty);
      while (!Interrupt && sleepTime > 0f) {
        sleepTime -= UpdateFrequencySeconds;
        yield return new WaitForSeconds(UpdateFrequencySeconds);
      }
      DebugLog("Finished Doing nothing for {0} secs", sleepTime);
    }

    protected virtual IEnumerator TwitchIdle(MonoBehaviour coroutineObject)
    {
      DebugLog("Started Twitch animation");
      yield return coroutineObject.StartCoroutine(_postureHandler.Twitch());
      DebugLog("Finished Twitch animation");
    }

    public void SetSleeping(bool indefinite) {
      Interrupt = false;
      SetCurrentAction(indefinite ? CapybaraActions.SleepingIndefinite : CapybaraActions.Sleeping);
    }

    /// <summary>
    /// The action's interrupt lock means this cannot be broken by Interrupt, only replaced by
    /// another setter.
    /// </summary>
    public void SetWalkToBabies(bool immediate) {
      _walkToBabiesImmediate = immediate;
      SetCurrentAction(CapybaraActions.WalkToBabies);
    }

    private RandomExtensions.WeightedCoroutine[] _randomSleepCoroutines;
    /// <summary>
    /// Relative entries 100 and 20: mostly still, sometimes twitching.
    /// </summary>
    private void BuildRandomSleepCoroutines() {
      if (_randomSleepCoroutines == null) {
        _randomSleepCoroutines = new RandomExtensions.WeightedCoroutine[] {
          new RandomExtensions.WeightedCoroutine(100, SleepRandomTime),
          new RandomExtensions.WeightedCoroutine(20, TwitchIdle),
        };
      }
    }

    /// <summary>
    /// Same pattern as standing. SleepingIndefinite ignores Interrupt, and timed sleep lasts 10–120
    /// seconds.
    /// </summary>
    private IEnumerator RunSleep() {
      BuildRandomSleepCoroutines();
      DebugLog("RunSleep");
      yield return _controller.StartCoroutine(_postureHandler.ChangePosture(CapybaraPosture.Sleep));
      var randomSleepTime = UnityEngine.Random.Range(10f, 120f);
      var timeNow = Time.time;
      var endSleepTime = randomSleepTime + timeNow;
      while (CurrentAction == CapybaraActions.SleepingIndefinite || Time.time < endSleepTime) {
        if (CurrentAction != CapybaraActions.SleepingIndefinite && Interrupt) {
          Interrupt = false;
          break;
        }
        DebugLog("Sleep time remaining = {0} sec", (endSleepTime - Time.time));
        var sleepCoroutine = _randomSleepCoroutines.RandomWeightedCoroutine();
        yield return _controller.StartCoroutine(sleepCoroutine(_controller));
      }
      SetCurrentAction(CapybaraActions.Unsure);
    }

    private RandomExtensions.WeightedCoroutine[] _randomHungryCoroutines;
    private void BuildRandomHungryCoroutines() {
      if (_randomHungryCoroutines == null) {
        _randomHungryCoroutines = new RandomExtensions.WeightedCoroutine[] {
          new RandomExtensions.WeightedCoroutine(100, SleepRandomTime),
          new RandomExtensions.WeightedCoroutine(100, HungryStretch, () => {
            // Each evaluation reads and clears the stretch flag. Right after a stretch the entry
            // weighs 0, and on the next evaluation it weighs 500 again, so stretches do not follow
            // one another directly.
            var f = _didStretch ? 0 : 500;
            _didStretch = false;
            return f;
          }),
          new RandomExtensions.WeightedCoroutine(20, TwitchIdle),
        };
      }
    }

    /// <summary>
    /// While true, StartStroking refuses petting.
    /// </summary>
    public bool IsEating { get; private set; }
    public bool IsHungry { get; private set; }
    private bool _didStretch;

    public void SetHungry() {
      SetCurrentAction(CapybaraActions.Hungry);
    }

    /// <summary>
    /// Food delivered by FoodDrop and consumed by EatFoodSequence.
    /// </summary>
    DragableObject _foodObject;
    bool _hasFood;
    /// <summary>
    /// While food is held over the capybara, the hungry loop pauses its idles.
    /// </summary>
    bool _isFoodDragOver;
    /// <summary>
    /// Resets the feeding state, then subscribes to pointer events before posing. The loop checks
    /// for food only between idles, so a drop can wait for up to one idle (up to 5 seconds) before
    /// eating starts.
    /// </summary>
    private IEnumerator RunHungry() {

      IsEating = false;
      IsHungry = true;
      _hasFood = false;
      _foodObject = null;
      BuildRandomHungryCoroutines();
      var waitForSeconds = new WaitForSeconds(UpdateFrequencySeconds);

      _pointerManager.OnPickupObject += HandleOnPickupObject;
      _pointerManager.OnDropObject += HandleOnDropObject;

      yield return _controller.StartCoroutine(_postureHandler.ChangePosture(CapybaraPosture.Stand));
      yield return _controller.StartCoroutine(_postureHandler.ChangePosture(CapybaraPosture.Hungry));
      DebugLog("Running Random hungry");
      while (!_hasFood) {
        DebugLog("Food is null");
        if (_isFoodDragOver) {
          DebugLog("Waiting while food is offered");
          yield return waitForSeconds;
        } else {
          DebugLog("Running random hungry coroutine");
          var hungryCoroutine = _randomHungryCoroutines.RandomWeightedCoroutine();
          yield return _controller.StartCoroutine(hungryCoroutine(_controller));
          DebugLog("Running random hungry coroutine completed");
        }
        DebugLog("Food loop end");
      }
      // Unsubscribes here on the normal path. SetCurrentAction covers the path where this
      // coroutine is cut short.
      _pointerManager.OnPickupObject -= HandleOnPickupObject;
      _pointerManager.OnDropObject -= HandleOnDropObject;

      IsHungry = false;

      Interrupt = false;
      DebugLog("Food is no longer null");
      yield return _controller.StartCoroutine(EatFoodSequence(_foodObject));  
    }

    /// <summary>
    /// Picking up any draggable object counts as offering food.
    /// </summary>
    protected virtual void HandleOnPickupObject(DragableObject dragObject, bool isDetached) {
      FoodDragOver(dragObject);
    }

    /// <summary>
    /// Dropping any draggable object counts as withdrawing the offer. Only FoodDrop actually
    /// delivers food.
    /// </summary>
    protected virtual void HandleOnDropObject(DragableObject dragObject, DropTarget dropTarget) {
      FoodDragAway(dragObject);
    }

    /// <summary>
    /// Requires a non-null food object. The food is returned or destroyed after 0.8 seconds while
    /// the eat animation plays. The sequence then plays a sound, waits 7 seconds, plays a second
    /// sound, clears the feeding state and ends in Unsure.
    /// </summary>
    private IEnumerator EatFoodSequence(DragableObject foodObject) {
      DebugLog("EatFoodSequence");
      IsEating = true;
      ResetAlertTimer();
      var returnableFood = foodObject.GetComponent<ReturnableObject>();
      if (returnableFood != null) {
        returnableFood.TriggerReturnCoroutine(0.8f);
      } else {
        // safety
        UnityEngine.Object.Destroy(foodObject.gameObject, 0.8f);
      }
      yield return _controller.StartCoroutine(_postureHandler.EatFood());
      Interrupt = false;

      _audioManager.PlayOneShot("event:/SFX/World Sounds/CapyHappy3Placeholder", _controller.transform.position);

      yield return new WaitForSeconds(7f);

      // HappySFX
      _audioManager.PlayOneShot("event:/SFX/World Sounds/CapyHappy2Placeholder", _controller.transform.position);

      IsEating = false;
      _hasFood = false;
      _foodObject = null;

      DebugLog("Eating food finished - Switching to Unsure (from feeding)");
      SetCurrentAction(CapybaraActions.Unsure);
      DebugLog("Switch to Unsure finished");
    }

    /// <summary>
    /// Only raises the stored level or keeps it, unless force is set. For example, with a stored 2,
    /// level 3 applies, level 1 is ignored and level 2 is rewritten. Feedback plays only when the
    /// level is applied.
    /// </summary>
    public void SetFriendshipLevel(int level, bool showFeedback = false, bool force = false) {
      if (_worldData.CapybaraStats.FriendshipLevel <= level || force) {
        if (showFeedback) {
          _audioController.PlayFriendshipLevelUpStinger();
          _feedbackEffectFactory.Create(_controller.FeedbackPosition, .5f, FeedbackType.Friendship);
        }
        _worldData.CapybaraStats.FriendshipLevel = level;
      }
    }

    private IEnumerator HungryStretch(MonoBehaviour coroutineObject) {
      _didStretch = true;
      DebugLog("Started Hungry stretch animation");
      yield return coroutineObject.StartCoroutine(_postureHandler.HungryStretch());
      DebugLog("Finished Hungry stretch animation");
    }

    /// <summary>
    /// Repeated calls do nothing until FoodDragAway or FoodDrop clears the flag. Hungry shows the
    /// offer pose, SittingAlert extends the deadline, and any other action gets Interrupt, subject
    /// to the setter's rules.
    /// </summary>
    public bool FoodDragOver(DragableObject dragObject) {
      if (!_isFoodDragOver) {
        _isFoodDragOver = true;
        DebugLog("Offering Food Started");
        switch (CurrentAction) {
          case CapybaraActions.Hungry:
            _postureHandler.OfferFood();
            return true;
          case CapybaraActions.SittingAlert:
            ResetAlertTimer();
            if (_postureHandler.CurrentPosture == CapybaraPosture.Sit) {
              return true;
            }
            break;
          default:
            Interrupt = true;
            break;
        }
      }
      return true;
    }

    /// <summary>
    /// Always clears the offer flag. Only Hungry has a pose to undo.
    /// </summary>
    public bool FoodDragAway(DragableObject dragObject) {
      _isFoodDragOver = false;
      DebugLog("Offering Food cancelled");
      switch (CurrentAction) {
        case CapybaraActions.Hungry:
          _postureHandler.StopOfferFood();
          return true;
      }
      return true;
    }

    /// <summary>
    /// Marks food as delivered whatever the action is. RunHungry clears the flag when it starts, so
    /// a drop outside Hungry has no later effect.
    /// </summary>
    public bool FoodDrop(DragableObject foodObject) {
      DebugLog("Food Drop");
      _isFoodDragOver = false;
      _foodObject = foodObject;
      _hasFood = true;
      return true;
    }

    /// <summary>
    /// Formats and logs only while AI debugging is on, so the message arguments are built even when
    /// nothing is logged.
    /// </summary>
    protected void DebugLog(string message, params object[] args) {
      if (DebugCapybaraAI) {
        UnityEngine.Debug.LogFormat(message, args);
      }
    }

    /// <summary>
    /// Grazes for 1–5 seconds, polling every 0.1 seconds. StopGrazing runs even after an interrupt,
    /// before Unsure.
    /// </summary>
    private IEnumerator RunGrazing() {
      yield return _controller.StartCoroutine(_postureHandler.ChangePosture(CapybaraPosture.Stand));
      yield return _controller.StartCoroutine(_postureHandler.StartGrazing());
      var randomRestTime = UnityEngine.Random.Range(1f, 5f);
      var timeNow = Time.time;
      var endRestTime = randomRestTime + timeNow;
      var waiter = new WaitForSeconds(UpdateFrequencySeconds);
      while (Time.time < endRestTime) {
        if (Interrupt) {
          Interrupt = false;
          break;
        }
        DebugLog("Grazing time remaining = {0} sec", (endRestTime - Time.time));
        yield return waiter;
      }
      yield return _controller.StartCoroutine(_postureHandler.StopGrazing());
      SetCurrentAction(CapybaraActions.Unsure);
    }

    protected RandomExtensions.WeightedAction<CapybaraActions>[] _nextActionDetermination;
    /// <summary>
    /// Builds the table when it is null or when the level differs from the stored level. At level 0
    /// while the capybara shares the player's area, fleeing weighs 5000 and everything else 0;
    /// elsewhere fleeing weighs 0 and three idles weigh 50 each. Level 1 always sleeps. A level
    /// outside 0–5 keeps the previous table, or null if none was built.
    /// </summary>
    protected virtual void BuildRandomNextActionCoroutines() {
      if (_nextActionDetermination == null || _currentCapybaraFriendshipLevel != FriendshipLevel) {
        switch (FriendshipLevel) {
          case 0:
            _nextActionDetermination = new RandomExtensions.WeightedAction<CapybaraActions>[] {
              new RandomExtensions.WeightedAction<CapybaraActions>(0, () => CapybaraActions.RunFromPlayerLocation,
                () => IsAtPlayerLocation ? 5000 : 0),
              new RandomExtensions.WeightedAction<CapybaraActions>(0, () => CapybaraActions.WalkToRandomBigTreeLocation,
                () => !IsAtPlayerLocation ? 50 : 0),
              new RandomExtensions.WeightedAction<CapybaraActions>(0, () => CapybaraActions.Sleeping,
                () => !IsAtPlayerLocation ? 50 : 0),
              new RandomExtensions.WeightedAction<CapybaraActions>(0, () => CapybaraActions.Sitting,
                () => !IsAtPlayerLocation ? 50 : 0),
            };
            break;
          case 1:
            _nextActionDetermination = new RandomExtensions.WeightedAction<CapybaraActions>[] {
              new RandomExtensions.WeightedAction<CapybaraActions>(1, () => CapybaraActions.Sleeping,
                null),
            };
            break;
          case 2:
            // Away from home, running home weighs 1000 and every other entry 0. At home the
            // weights are grazing 250 (10 right after grazing), running 5, walking 100, and
            // sleeping, sitting and standing 50 each unless that was the last action.
            _nextActionDetermination = new RandomExtensions.WeightedAction<CapybaraActions>[] {
              new RandomExtensions.WeightedAction<CapybaraActions>(0, () => CapybaraActions.Grazing,
                () => IsAtHomeLocation ? LastAction == CapybaraActions.Grazing ? 10 : 250 : 0),
              new RandomExtensions.WeightedAction<CapybaraActions>(0, () => CapybaraActions.RunToRandomHomeLocation,
                () => IsAtHomeLocation ? 5 : 1000),
              new RandomExtensions.WeightedAction<CapybaraActions>(0, () => CapybaraActions.WalkToRandomHomeLocation,
                () => IsAtHomeLocation ? 100 : 0),
              new RandomExtensions.WeightedAction<CapybaraActions>(0, () => CapybaraActions.Sleeping,
                () => IsAtHomeLocation && LastAction != CapybaraActions.Sleeping ? 50 : 0),
              new RandomExtensions.WeightedAction<CapybaraActions>(0, () => CapybaraActions.Sitting,
                () => IsAtHomeLocation && LastAction != CapybaraActions.Sitting ? 50 : 0),
              new RandomExtensions.WeightedAction<CapybaraActions>(0, () => CapybaraActions.Standing,
                () => IsAtHomeLocation && LastAction != CapybaraActions.Standing ? 50 : 0),
            };
            break;
          case 3:
          case 4:
          case 5:
            // Away from the player's area, walking there weighs 5000. Walking to food weighs 50
            // unless the capybara is at the food point. The three idles need the player's area.
            _nextActionDetermination = new RandomExtensions.WeightedAction<CapybaraActions>[] {
              new RandomExtensions.WeightedAction<CapybaraActions>(0, () => CapybaraActions.WalkToPlayerLocation,
                () => !IsAtPlayerLocation ? 5000 : 0),
              new RandomExtensions.WeightedAction<CapybaraActions>(0, () => CapybaraActions.WalkToFoodLocation,
                () => !IsAtFoodLocation ? 50 : 0),

              new RandomExtensions.WeightedAction<CapybaraActions>(0, () => CapybaraActions.Sleeping,
                () => IsAtPlayerLocation && LastAction != CapybaraActions.Sleeping ? 50 : 0),
              new RandomExtensions.WeightedAction<CapybaraActions>(0, () => CapybaraActions.Sitting,
                () => IsAtPlayerLocation && LastAction != CapybaraActions.Sitting ? 50 : 0),
              new RandomExtensions.WeightedAction<CapybaraActions>(0, () => CapybaraActions.Standing,
                () => IsAtPlayerLocation && LastAction != CapybaraActions.Standing ? 50 : 0),
            };
            break;
        }
      }
    }

    /// <summary>
    /// A queued action wins over the random table and clears Interrupt. The indefinite-sitting flag
    /// is cleared before every chosen action.
    /// </summary>
    private void DetermineNextAction() {
      BuildRandomNextActionCoroutines();
      DebugLog("Determining next Capybara action");
      CapybaraActions action;
      if (_nextDesiredAction.HasValue) {
        Interrupt = false;
        action = _nextDesiredAction.Value;
        _nextDesiredAction = null;
      } else {
        action = RandomExtensions.RandomWeightedAction(_nextActionDetermination)();
      }
      _sittingIndefinite = false;
      SetCurrentAction(action);
    }

    private bool IsAtHomeLocation {
      get { return _currentLocation.HasValue && _currentLocation.Value == MapLocations.CapybaraHome; }
    }

    /// <summary>
    /// A null area never equals the player's area, so after WarpToPosition this is false.
    /// </summary>
    private bool IsAtPlayerLocation {
      get { return _playerRoot.CurrentMapLocation == _currentLocation; }
    }

    private bool IsAtNestLocation {
      get { return _currentPointOfInterest.HasValue && _currentPointOfInterest == PointsOfInterest.CapybaraNest; }
    }

    private bool IsAtFoodLocation {
      get { return _currentPointOfInterest.HasValue && _currentPointOfInterest == PointsOfInterest.CampsiteCavePath; }
    }

    private int FriendshipLevel {
      get { return _worldData.CapybaraStats.FriendshipLevel; }
    }

    /// <summary>
    /// Compares squared distance, so the capybara counts as close within about 3.87 units.
    /// </summary>
    private bool IsPlayerClose {
      get { return (_controller.transform.position - _playerRoot.transform.position).sqrMagnitude < 15; }
    }

    /// <summary>
    /// Only these five walk actions count. Running, vector, follow and home walks all return false.
    /// </summary>
    private bool LastActionWasWalk {
      get {
        switch (LastAction) {
          case CapybaraActions.WalkToSleepLocation:
          case CapybaraActions.WalkToRandomBigTreeLocation:
          case CapybaraActions.WalkToRandomLocation:
          case CapybaraActions.WalkToFireplace:
          case CapybaraActions.WalkToFoodLocation:
            return true;
          default:
            return false;
        }
      }
    }

    /// <summary>
    /// Needs interrupts enabled and friendship level 4 or higher. When accepted it always extends
    /// the alert deadline. Unless the capybara is already alert or hungry, it also interrupts the
    /// current loop and queues SittingAlert, which Tick then picks once the loop has set Unsure. A
    /// walk is also stopped through InterruptMove. It returns true whenever it is accepted.
    /// </summary>
    public bool RegisterInterrupt() {
      if (!_disableInterrupts && FriendshipLevel >= 4) {
        _endAlertTime = AlertTime + Time.time;
        if (CurrentAction != CapybaraActions.SittingAlert && CurrentAction != CapybaraActions.Hungry) {
          DebugLog("Registering Capybara interrupt");
          Interrupt = true;
          _nextDesiredAction = CapybaraActions.SittingAlert;
          if (_postureHandler.CurrentPosture == CapybaraPosture.Walk) {
            _controller.InterruptMove = true;
          }
        }
        return true;
      }
      return false;
    }

    private bool _isStroking = false;
    private float _strokingTimer = 0;
    /// <summary>
    /// Holds the sound instance so that one happy sound plays per stroke and StopStroking can stop
    /// it.
    /// </summary>
    private Nullable<EventInstance> _happyAudio;
    /// <summary>
    /// Starts petting only when the capybara is not eating, the level is at least 1, it is sitting,
    /// and it is not waiting for a final petting animation. Otherwise it returns false. The integer
    /// range 1 to 4 excludes 4, so one of the three sounds is picked.
    /// </summary>
    public bool StartStroking() {
      if (!IsEating) {
        DebugLog("Starting stroking capybara");
        if (FriendshipLevel >= 1) {
          Interrupt = false;
          ResetAlertTimer();
          if (_postureHandler.CurrentPosture == CapybaraPosture.Sit &&
              !_postureHandler.IsWaitingForFinalPettingAnimation()) {
            _strokingTimer = 0;
            _isStroking = true;
            // Play happy noise
            if (!_happyAudio.HasValue) {
              var happySounds = UnityEngine.Random.Range(1, 4);
              switch (happySounds) {
                case 1:
                  _happyAudio = _audioManager.PlayEvent("event:/SFX/World Sounds/CapyHappy1Placeholder", _controller.transform.position);
                  break;
                case 2:
                  _happyAudio = _audioManager.PlayEvent("event:/SFX/World Sounds/CapyHappy2Placeholder", _controller.transform.position);
                  break;
                case 3:
                  _happyAudio = _audioManager.PlayEvent("event:/SFX/World Sounds/CapyHappy3Placeholder", _controller.transform.position);
                  break;
              }
            }
            _postureHandler.StartStroking();
            return true;
          } else {
            DebugLog("Petting but not sitting");
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Stops unconditionally, even when StartStroking refused, and clears the sound so the next
    /// stroke can start a new one.
    /// </summary>
    public bool StopStroking() {
      _isStroking = false;
      DebugLog("Stopped stroking capybara");
      _postureHandler.StopStroking();
      _audioManager.StopIfPlaying(_happyAudio);
      _happyAudio = null;
      return true;
    }

    /// <summary>
    /// Also turns controller interaction on or off, in step with interrupts.
    /// </summary>
    public void AllowInterrupts(bool enabled) {
      _disableInterrupts = !enabled;
      EnableInteraction(enabled);
    }

    /// <summary>
    /// Changes the posture and plays a bark only. The current action and its coroutine keep
    /// running.
    /// </summary>
    public void SetAfraid(int level) {
      DebugLog("SetAfraid({0})", level);
      _audioManager.PlayOneShot("event:/SFX/World Sounds/CapyBark1Placeholder", _controller.transform.position);
      _postureHandler.SetAfraid(level);
    }
  }
}
