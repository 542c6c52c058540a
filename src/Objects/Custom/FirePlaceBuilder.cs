/*
 * Drop target for building a campfire in two stages. All six rock slots must be filled before any
 * of the four branch slots are offered, and filling both sets marks the fire as set. On drag-over
 * it picks the first free slot whose type name appears in the dragged object's name and passes
 * that slot's pose to the base drop target. A successful drop records the object in the slot,
 * plays progress audio and re-evaluates the fire. A completed stage is locked by destroying its
 * pieces' drag components, and a set fire makes the FirePlaceLighter clickable; that click calls
 * LightFire.
 */
using UnityEngine;
using Flutter.Interaction;
using System.Collections.Generic;
using Flutter.Extensions;
using System.Linq;
using Flutter.Managers;
using Zenject;

namespace Flutter.Objects.Custom
{
    public class FirePlaceBuilder : DropTarget
    {
        /// <summary>
        /// One fixed slot: the name fragment an object must contain, its attach pose relative to
        /// the builder, and the object in it, or null when free.
        /// </summary>
        private class AttachPointDetail
        {
            public string ObjectName;
            public Vector3 AttachPosition;
            public Quaternion AttachRotation;
            public GameObject AttachedGameObject;
        }

        private List<AttachPointDetail> _rockAttachPoints;
        private List<AttachPointDetail> _woodAttachPoints;
        /// <summary>
        /// Slot chosen by the last drag-over that found one. OnTargetDrop uses it, so a drop must
        /// follow such a drag-over.
        /// </summary>
        private AttachPointDetail _currentAttachPoint;

        private ParticleSystem _fireParticles;
        private Light _fireLight;

        /// <summary>
        /// _isFireSet is recomputed on each UpdateFire, while _isFireBurning is set only by
        /// LightFire.
        /// </summary>
        private bool _isFireSet;
        private bool _isFireBurning;

        public bool IsFireSet { get { return _isFireSet; } }
        public bool IsFireBurning { get { return _isFireBurning; } }

        private FirePlaceLighter _fireLighter;
        private AudioManager _audioManager; 

        /// <summary>
        /// The slot tables are built in the constructor. Their order matters, because lookups take
        /// the first free match.
        /// </summary>
        public FirePlaceBuilder()
        {
            _rockAttachPoints = new List<AttachPointDetail>()
            {
                new AttachPointDetail { ObjectName = "FireRockLarge" , AttachPosition = new Vector3(-1.332718f, -0.04470737f, 0.1572125f), AttachRotation = Quaternion.Euler(-201.327f, -78.564f, 181.067f) },
                new AttachPointDetail { ObjectName = "FireRockLarge" , AttachPosition = new Vector3(0.8483666f, 0.05208939f, 0.2512963f), AttachRotation = Quaternion.Euler(-128.179f, -308.289f, 12.644f) },
                new AttachPointDetail { ObjectName = "FireRockLarge" , AttachPosition = new Vector3(-0.226608f, 0.5125986f, 0.1674086f), AttachRotation = Quaternion.Euler(25.851f, -87.39301f, 14.55f) },
                new AttachPointDetail { ObjectName = "FireRockSmall" , AttachPosition = new Vector3(0.1813526f, -0.5467668f, 0.1255924f), AttachRotation = Quaternion.Euler(-6.119f, 4.744f, -151.244f) },
                new AttachPointDetail { ObjectName = "FireRockSmall" , AttachPosition = new Vector3(-0.5918789f, -0.5300066f, 0.08599031f), AttachRotation = Quaternion.Euler(20.55f, -129.774f, -114.214f) },
                new AttachPointDetail { ObjectName = "FireRockSmall" , AttachPosition = new Vector3(0.03293487f, 0.6151342f, 0.1281981f), AttachRotation = Quaternion.Euler(-354.392f, -28.677f, -222.497f) }
            };

            _woodAttachPoints = new List<AttachPointDetail>()
            {
                new AttachPointDetail { ObjectName = "FireBranch" , AttachPosition = new Vector3(-0.2529415f, -0.4403352f, 0.1882153f), AttachRotation = Quaternion.Euler(34.903f, 69.15501f, -4.482f) },
                new AttachPointDetail { ObjectName = "FireBranch" , AttachPosition = new Vector3(0.1313686f, -0.33599f, 0.471304f), AttachRotation = Quaternion.Euler(153.083f, 100.7f, -14.22601f) },
                new AttachPointDetail { ObjectName = "FireBranch" , AttachPosition = new Vector3(0.2411483f, -0.532306f, 0.4639855f), AttachRotation = Quaternion.Euler(-146.997f, -81.668f, 103.192f) },
                new AttachPointDetail { ObjectName = "FireBranch" , AttachPosition = new Vector3(0.05141313f, 0.111163f, 0.1870289f), AttachRotation = Quaternion.Euler(-101.226f, -292.417f, 83.41399f) }
            };
        }

        protected override void Start()
        {
            base.Start();
            _fireParticles = transform.SearchForNamedChild<ParticleSystem>("fire");
            _fireLight = transform.SearchForNamedChild<Light>("Fire light");
            _fireLighter = GetComponent<FirePlaceLighter>();
            // Running this at start leaves the lighter untargetable while the slots are empty.
            UpdateFire();
        }

        public override bool OnTargetDragOver(DragableObject dragObject)
        {
            // While rocks are incomplete, a name containing FireRockSmall gets the first free
            // FireRockSmall slot. A name containing FireBranch gets null, so that drag-over is
            // refused.
            AttachPointDetail attachPoint = GetNextAvailableSlotForObject(dragObject.name);

            if (attachPoint != null)
            {

                _currentAttachPoint = attachPoint;

                // The slot pose is handed to the base drop target before it decides whether to
                // accept.
                AttachPointDelta = attachPoint.AttachPosition;
                _attachRotation = attachPoint.AttachRotation;

                return base.OnTargetDragOver(dragObject);
            }

            return false;
        }

        public override bool OnTargetDrop(Vector3 targetPosition, DragableObject dragObject)
        {
            // The remembered slot's rotation is set again just before the base drop attaches the
            // object.
            _attachRotation = _currentAttachPoint.AttachRotation;

            bool isAttached = base.OnTargetDrop(targetPosition, dragObject);
            if (isAttached)
            {
                // Attached pieces become kinematic so physics doesn't push them out of the
                // arrangement.
                dragObject.GetComponent<Rigidbody>().isKinematic = true;
                _currentAttachPoint.AttachedGameObject = dragObject.gameObject;

                // Audio runs after the slot is recorded, so the step count includes this piece.
                PlayCompletionAudioForStep();

                UpdateFire();
            }

            return isAttached;
        }

        /// <summary>
        /// Rocks lock once all six are placed. Wood counts only after rocks are done. The lighter
        /// is targetable exactly while the fire is set, so removing a branch before the wood locks
        /// disables it again.
        /// </summary>
        private void UpdateFire()
        {
            // Check to see if first step is done
            bool firstStepDone = IsRocksCompleted();
            if (firstStepDone)
            {
                LockAllObjectInPlace(_rockAttachPoints);
            }

            _isFireSet = firstStepDone && IsWoodCompleted();
            if (_isFireSet)
            {
                LockAllObjectInPlace(_woodAttachPoints);
            }

            if (_fireLighter != null)
                _fireLighter.IsTargetable = _isFireSet;
        }


        void LockAllObjectInPlace(List<AttachPointDetail> attachPoints)
        {
            // Once both components are destroyed, a locked piece has no drag or return component
            // left.
            foreach (var item in attachPoints.Where(i => i.AttachedGameObject != null))
            {
                Destroy(item.AttachedGameObject.GetComponent<ReturnableObject>());
                Destroy(item.AttachedGameObject.GetComponent<DragableObject>());
            }
        }

        public override void OnTargetRemove(DragableObject dragableObject)
        {
            base.OnTargetRemove(dragableObject);
            // The removed object regains physics. Its slot is searched for among rocks first, then
            // wood, and freed if found; an object in no slot changes nothing.
            dragableObject.GetComponent<Rigidbody>().isKinematic = false;

            AttachPointDetail temp = _rockAttachPoints.FirstOrDefault(i => i.AttachedGameObject == dragableObject.gameObject);

            if (temp == null)
            {
                temp = _woodAttachPoints.FirstOrDefault(i => i.AttachedGameObject == dragableObject.gameObject);
            }

            if (temp != null)
            {
                temp.AttachedGameObject = null;
            }

            UpdateFire();
        }

        private AttachPointDetail GetNextAvailableSlotForObject(string objectName)
        {
            // First get slots for rocks
            if (!IsRocksCompleted())
            {
                // Contains does substring matching, so the dragged object's name must include the
                // slot's fragment. Null means no free matching slot.
                return _rockAttachPoints.FirstOrDefault(i => i.AttachedGameObject == null && objectName.Contains(i.ObjectName));
            }

            return _woodAttachPoints.FirstOrDefault(i => i.AttachedGameObject == null && objectName.Contains(i.ObjectName));
        }

        private bool IsRocksCompleted()
        {
            int count = _rockAttachPoints.Count(i => i.AttachedGameObject != null);

            // 6 and 4 equal the number of entries in the rock and wood tables, so completion means
            // every slot is occupied.
            return count == 6;
        }

        private bool IsWoodCompleted()
        {
            int count = _woodAttachPoints.Count(i => i.AttachedGameObject != null);

            return count == 4;
        }

        /// <summary>
        /// The step is the number of occupied slots across both tables, minus one. The first piece
        /// gives 0, six pieces give 5, all ten give 9, and an empty builder gives -1.
        /// </summary>
        private int GetCompletionStep()
        {
            int count = _rockAttachPoints.Count(i => i.AttachedGameObject != null);
            count += _woodAttachPoints.Count(i => i.AttachedGameObject != null);

            // Adjust for 0 index
            count--;

            return count;
        }

        private void PlayCompletionAudioForStep()
        {
            int step = GetCompletionStep();
            Debug.LogFormat("FireStep {0}", step);
            // Step 5 is reached with six pieces in place and step 9 with all ten. A negative step
            // plays nothing.
            if (step == 5 || step == 9)
            {
                _audioManager.PlayOneShot("event:/UI/QuestProgress", transform.position);
            }
            else if (step >= 0)
            {
                _audioManager.PlayOneShot("event:/UI/QuestProgress", transform.position);
            }
        }

        public void LightFire()
        {
            // This does nothing unless every slot is filled.
            if (_isFireSet)
            {
	            _isFireBurning = true;
                _audioManager.PlayOneShot("event:/Music/Stingers/PuzzleSolved", transform.position);
                _fireParticles.Play();
                _fireLight.enabled = true;
            }
        }

        /// <summary>
        /// AudioManager arrives by injection; both drops and lighting use it.
        /// </summary>
        [Inject]
        public void Initialise(AudioManager audioManager)
        {
            _audioManager = audioManager;
        }
    }
}
