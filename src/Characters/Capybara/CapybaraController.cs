/*
 * Drives a capybara's movement and presentation on a navmesh. Injection wires in the scene
 * services and attaches the NavMeshAgent, then uses IsBaby to pick the AI, the animator child and
 * the character type. MoveToPoint snaps the target onto the navmesh and follows the agent's path.
 * While it moves, it feeds speed to the animator and tilts the animation child toward the ground,
 * and it stops early when InterruptMove is raised. The warp methods teleport through the agent and
 * clear that tilt.
 */
using System.Collections;
using Flutter.AI;
using Flutter.Data;
using Flutter.Enums;
using Flutter.Extensions;
using Flutter.Interaction;
using Flutter.Managers;
using Flutter.Objects;
using Flutter.UI;
using UnityEngine;
using UnityEngine.AI;
using Zenject;


namespace Flutter.Characters.Capybara
{
  [RequireComponent(typeof(CapybaraClickTarget))]
  public class CapybaraController : AnimalController
  {
    // Animation stuff
    protected Animator _animator;
    private Transform _animationObject; // The child transform that actually has the animation on it;
    private int HashVelocity = Animator.StringToHash("Velocity");

    // Public
    public Animator Animator => _animator;
    public new CapybaraAI AI { get { return (CapybaraAI)base.AI; } private set { base.AI = value; } }
    public bool Interrupt { get; set; }
    public bool InterruptMove { get; set; }
    public Vector3 FeedbackPosition => transform.position + Vector3.up;
    public override AnimalTypes CharacterType => IsBaby ? AnimalTypes.CapybaraBaby : AnimalTypes.Capybara;

    // Private
    protected bool DebugCapybaraAI = false;
    /// <summary>
    /// Must be set before injection runs, because Initialise, CacheAnimator and CharacterType all
    /// branch on it.
    /// </summary>
    public bool IsBaby = false;
    private CapybaraRoot _capybaraRoot;
    private PlayerRoot _playerRoot;
    private WorldData _worldData;
    private NavMeshAgent _navMeshAgent;
    private CapybaraClickTarget _clickTarget;

    [Inject]
    protected virtual void Initialise
    (
      CapybaraRoot capybaraRoot,
      CharacterManager characterManager,
      PlayerRoot playerRoot,
      WorldData worldData,
      AudioManager audioManager,
      AudioController audioController,
      FeedbackEffect.Factory feedbackEffectFactory,
      PointerManager pointerManager
    )
    {
      _capybaraRoot = capybaraRoot;
      _playerRoot = playerRoot;
      _worldData = worldData;      

      // Runs before the AI is created, so the agent is already present with a run speed of 1.
      AttachNavMeshAgent();

      if ( IsBaby )
      {
        // Both branches pass the same services; only the AI type differs, and the debug flag is
        // copied in through the initializer.
        AI = new CapybaraBabyAI(this, characterManager, _capybaraRoot, _playerRoot, _worldData, audioManager, audioController, feedbackEffectFactory, pointerManager) { DebugCapybaraAI = DebugCapybaraAI };
      }
      else
      {
        AI = new CapybaraAI(this, characterManager, _capybaraRoot, _playerRoot, _worldData, audioManager, audioController, feedbackEffectFactory, pointerManager) { DebugCapybaraAI = DebugCapybaraAI };
      }


      CacheAnimator();

      _clickTarget = transform.GetComponent<CapybaraClickTarget>();
    }

    private void CacheAnimator()
    {
      // Searches only once, so the repeated calls from WarpToPosition do no extra lookup.
      if ( _animator == null )
      {
        _animator = IsBaby ? transform.SearchForNamedChild<Animator>("CapybaraBaby Animation", false) : transform.SearchForNamedChild<Animator>("CapybaraAnimation", false);
        _animationObject = _animator.transform;
      }
    }

    public void EnableInteraction( bool isEnabled )
    {
      _clickTarget.IsTargetable = isEnabled;
    }

    private void AttachNavMeshAgent()
    {
      _navMeshAgent = GetComponent<NavMeshAgent>();
      _navMeshAgent.updateUpAxis = true; // By default the navmesh thinks we are in the X/Z plane, so we need to enable this.
      SetMaxRunSpeed(1.0f);
    }

    public void SetMaxRunSpeed(float maxSpeed)
    {
      _navMeshAgent.speed = maxSpeed;
    }

    private Vector3 GetClosestNavmeshPoint(Vector3 desiredPosition)
    {
      NavMeshHit hit;
      // Looks within 0.5 units of the requested point using area mask 1. On failure the point is
      // logged and returned unchanged, so callers always get a position back.
      if ( NavMesh.SamplePosition(desiredPosition, out hit, 0.5f, 1) )
      {
        return hit.position;
      }
      else
      {
        Debug.LogFormat("GetClosestNavmeshPoint Failed for {0}", desiredPosition);
      }

      return desiredPosition;
    }

    private Vector3 GetClosestNavmeshPoint(PointOfInterestLocation location)
    {
      return GetClosestNavmeshPoint(location.transform.position);
    }    

    public IEnumerator MoveToPoint(Vector3 destination, float updateFrequency)
    {
      Vector3 closestDest = GetClosestNavmeshPoint(destination);

      NavMeshPath path = new NavMeshPath();
      // The path is computed at once and assigned directly. The agent is then released, since an
      // earlier interrupt may have left it stopped.
      _navMeshAgent.CalculatePath(closestDest, path);
      _navMeshAgent.path = path;
      _navMeshAgent.isStopped = false;
      // Waits one frame per pass until any pending calculation finishes, so that hasPath is
      // meaningful below.
      while ( _navMeshAgent.pathPending )
      {
        yield return new WaitForSeconds(0.0f);
      }
      WaitForSeconds waiter = new WaitForSeconds(updateFrequency);

      while ( _navMeshAgent.hasPath )
      {
        // Set before the interrupt check, so the animator keeps the last sampled speed after a
        // stop.
        Animator.SetFloat(HashVelocity, _navMeshAgent.velocity.magnitude);

        if ( InterruptMove )
        {
          // The flag is consumed here, so one request stops exactly one move.
          InterruptMove = false;
          _navMeshAgent.isStopped = true;
          break;
        }

        // Rotate transform to match the normal of the surface we are walking on.
        RaycastHit hit;
        // Each tick moves the model 10% of the way toward the ground tilt, so a slope is reached
        // gradually rather than snapped to. With no ground hit within 0.5 units, the tilt is left
        // as it is.
        if ( Physics.Raycast(transform.transform.position, Vector3.down, out hit, 0.5f) )
        {
          // Take current rotation of the animaion object
          Quaternion fromQ1 = _animationObject.rotation;
          // Calculate the rotation to match the normal and apply any rotation we already had (otherwise we will reset our movement rotation to 0 each frame)
          Quaternion toQ1 = Quaternion.FromToRotation(Vector3.up, hit.normal) * transform.rotation;
          // Set the rotation a litte bit towards that of the ground normal
          _animationObject.rotation = Quaternion.Lerp(fromQ1, toQ1, 0.100f);
        }

        yield return waiter;
      }
    }

    public void WarpToPointOfInterest(PointsOfInterest mapLocation)
    {
      // Looks the location up on the root, then warps to both its position and its rotation.
      WarpToPosition(_capybaraRoot.GetPointOfInterestLocation(mapLocation).transform);
    }

    public void WarpToPosition(Vector3 destination)
    {
      _navMeshAgent.Warp(GetClosestNavmeshPoint(destination));
      CacheAnimator();
      // Clears the surface tilt that MoveToPoint applied, so the model starts upright at the new
      // spot.
      _animationObject.localRotation = Quaternion.identity;      
    }

    public void WarpToPosition(Transform destination)
    {
      WarpToPosition(destination.position);
      transform.rotation = destination.rotation;
    }
  }
}
