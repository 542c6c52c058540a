/*
 * Blocks a set of map paths with a fallen tree until the player drags the trunk onto a target.
 * OnInit finds the trunk, prop, vines, dust and target transforms and freezes both bodies.
 * OnActive blocks the paths and starts the drop sequence on the player's coroutine host. The
 * sequence waits, can also wait until the trunk is on screen, plays the sound, dust and vine
 * motion, then releases physics and makes the trunk draggable. Completion, whether live or
 * restored from a save, freezes both bodies, turns off dragging and unblocks the paths.
 */
using Flutter.Core.Logger;
using Flutter.Enums;
using Flutter.Extensions;
using Flutter.Interaction;
using Flutter.Managers;
using Flutter.Objects;
using Flutter.UI;
using System.Collections;
using UnityEngine;

namespace Flutter.Quest
{
    public class QuestUnlockPath : QuestNode
    {
        private AudioManager _audioManager;

        private Transform _questRootNode;
        private PathingManager _pathing;
        private ViewportManager _viewportManager;

        private Rigidbody _treeTrunk;
        private DragableObject _treeTrunkDragable;
        private Rigidbody _treeTrunkProp;
        private PlayerRoot _player;
        private MapLocations[] _locations;
        private Transform _treeTrunkTargetPosition;
        private Transform _treeTrunkPropTargetPosition;

        private Transform _vineObject;
        /// <summary>
        /// When true the drop starts after the fixed delay, without waiting for the trunk to be on
        /// screen.
        /// </summary>
        private bool _triggerImmediate;

        private HintText _hintText;
        private HintText.Factory _hintFactory;
        private ParticleSystem _dustCloud;
        /// <summary>
        /// The drag hint appears only when this is true.
        /// </summary>
        private bool _firstLog;

        public QuestUnlockPath(string id, int day, bool triggerImmediate, AudioManager audioManager, PathingManager pathing, PlayerRoot player
                               , ViewportManager viewportManager
                               , Transform questRootNode, MapLocations[] locations, HintText.Factory hintFactory, bool firstLog)
            : base(id, day)
        {
            _triggerImmediate = triggerImmediate;

            _audioManager = audioManager;
            _pathing = pathing;
            _player = player;
            _viewportManager = viewportManager;

            _questRootNode = questRootNode;
            _locations = locations;
            _hintFactory = hintFactory;
            _firstLog = firstLog;
        }

        public override void OnInit()
        {
            _treeTrunk = _questRootNode.SearchForNamedChild<Rigidbody>("TreeTrunk");
            // Kinematic keeps the trunk in place until the sequence releases it.
            _treeTrunk.isKinematic = true;
            _treeTrunkDragable = _treeTrunk.GetComponent<DragableObject>();
            _treeTrunkDragable.IsTargetable = false;

            _treeTrunkProp = _questRootNode.SearchForNamedChild<Rigidbody>("TreeTrunkProp");
            _treeTrunkProp.isKinematic = true;

            _vineObject = _questRootNode.SearchForNamedChild("TrunkVines");

            _dustCloud = _questRootNode.SearchForNamedChild<ParticleSystem>("Dust_cloud");

            // Transform.Find searches direct children, or a slash-separated path, so these targets
            // must sit at that spot under the quest root.
            _treeTrunkTargetPosition = _questRootNode.Find("TreeTrunkTargetPosition");
            _treeTrunkPropTargetPosition = _questRootNode.Find("TreeTrunkPropTargetPosition");
        }

        public override void OnActive()
        {
            BlockPaths(true);

            Debug.LogFormat("QuestUnlockPath Active({0})", ID);

            // The coroutine runs on the player component.
            _player.StartCoroutine(WaitForTreeInView());

            base.OnActive();
        }

        private IEnumerator WaitForTreeInView()
        {
            Debug.LogFormat(_treeTrunk, "QuestUnlockPath - waiting 3 secs to drop tree");
            yield return new WaitForSeconds(3.0f);

            if (_triggerImmediate == false)
            {
                // Checked every frame until the viewport reports the trunk position as visible.
                yield return new WaitUntil(() => _viewportManager.IsVisible(_treeTrunk.transform.position));
            }

            _audioManager.PlayOneShot("event:/SFX/World Sounds/TreeFalling", _treeTrunk.transform.position);

            // Together with the next wait, dust and vines start 2.25 seconds after the falling
            // sound.
            yield return new WaitForSeconds(0.75f);

            yield return new WaitForSeconds(1.5f);

            _dustCloud.Play();
            // Moves the vines 2.5 units down in world space over 0.75 seconds.
            iTween.MoveBy(_vineObject.gameObject, iTween.Hash("amount", Vector3.down * 2.5f, "islocal", false, "time", 0.75f, "easetype", iTween.EaseType.easeInCirc));

            // Turning kinematic off lets physics drop the trunk and the prop, and the trunk
            // becomes draggable at the same moment.
            _treeTrunk.isKinematic = false;
            _treeTrunkProp.isKinematic = false;
            _treeTrunkDragable.IsTargetable = true;

            yield return new WaitForSeconds(10.0f);

            // Unity's equality treats a destroyed object as null, so this skips vines already
            // destroyed by OnCompleteDeserialise.
            if (_vineObject != null)
            {
                UnityEngine.Object.Destroy(_vineObject.gameObject);
            }

            // The hint appears only if the quest is still incomplete about ten seconds after the
            // release.
            if (IsComplete == false && _firstLog == true)
            {
                _hintText = _hintFactory.Create("Click, hold & drag log aside", false,
                                                 _treeTrunkDragable.transform, Vector3.up, new Vector3(3.0f, 4.1f, 3.0f));
            }
        }

        public override void OnComplete()
        {
            _audioManager.PlayOneShot("event:/Music/Stingers/PuzzleSolved", _treeTrunk.transform.position);

            // SetCompletedStatus, not this method, calls the base OnComplete.
            if (_hintText != null) _hintText.Destroy();
            SetCompletedStatus();
        }

        public override void OnCompleteDeserialise()
        {
            // On load the trunk and the prop are snapped to their targets instead of being
            // simulated.
            _treeTrunk.transform.SetPositionAndRotation(_treeTrunkTargetPosition.position,
                    _treeTrunkTargetPosition.rotation);
            _treeTrunkProp.transform.SetPositionAndRotation(_treeTrunkPropTargetPosition.position,
                    _treeTrunkPropTargetPosition.rotation);

            if (_vineObject != null)
            {
                UnityEngine.Object.Destroy(_vineObject.gameObject);
            }

            SetCompletedStatus();
        }

        private void SetCompletedStatus()
        {
            // Freezing the bodies keeps the trunk at the solved position, and dragging is turned
            // off so it cannot be moved again.
            _treeTrunk.isKinematic = true;
            _treeTrunkProp.isKinematic = true;

            _treeTrunkDragable.IsTargetable = false;
            BlockPaths(false);
            base.OnComplete();
        }

        public override bool CheckCompleted()
        {
            var distanceSqr = (_treeTrunk.position - _treeTrunkTargetPosition.position).sqrMagnitude;
            // A squared distance below 0.2 means the trunk is within about 0.447 units of its
            // target.
            if (distanceSqr < 0.2f)
            {
                return true;
            }

            return false;
        }

        private void BlockPaths(bool isBlocked)
        {
            foreach (MapLocations location in _locations)
            {
                // The same list is blocked on activation and unblocked on completion.
                _pathing.SetPathBlocked(location, isBlocked);
            }
        }
    }
}
