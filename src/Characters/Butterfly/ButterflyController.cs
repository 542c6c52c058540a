/*
 * Drives one butterfly or moth body. It trims a shared rig down to one wing set and one body type,
 * colours it, and moves it through a Rigidbody whose stored speed is reapplied along the facing
 * direction whenever it is rotated. Zenject injection builds the ButterflyAI, and Update ticks
 * that AI every fourth frame while the butterfly is active. Collision callbacks park the body on
 * whatever it touches and parent it to that object. They also keep a list of touched colliders,
 * and the size of that list decides IsLanded. The nested Factory sets the data and colours on each
 * new instance before Start runs, then names, places and scales it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Flutter.Characters.Butterfly;
using Flutter.Data;
using Flutter.Extensions;
using Flutter.Managers;
using Flutter.Objects;
using Flutter.Objects.Custom;
using Flutter.UI;
using Zenject;
using UnityEngine;

namespace Flutter.Characters.Butterfly
{
    /// <summary>
    /// Awake fetches this Rigidbody with GetComponent, and every movement method here goes through
    /// it.
    /// </summary>
    [RequireComponent(typeof(Rigidbody))]
    public class ButterflyController : AnimalController
    {
        public const float UpdateFrequency = 1f;

        [Tooltip("If we land on an attraction object, then go to sleep indefinitely if this is set true")]
        public bool SleepOnAttractionLanding;

        public bool DebugForceTakeoff;
        public bool ActiveOnStart = true;
        /// <summary>
        /// Holds appearance and flight tuning. Start falls back to ButterflyData.Defaults when
        /// nothing assigned it, and the Factory assigns it before the rig is trimmed.
        /// </summary>
        public ButterflyData ButterflyData;
        /// <summary>
        /// Start copies the sphere collider's radius here. ColliderSize multiplies it by _scale to
        /// get the gap kept between the body centre and a surface.
        /// </summary>
        private float _colliderSize = 1f;
        private float _scale = 1f;
        private Rigidbody _rigidBody;
        protected Transform _bodyRootNode;
        protected Transform _wingRootNode;
        protected MeshRenderer[] _bodyRenderers;
        protected SkinnedMeshRenderer[] _wingRenderers;
        private Transform _butterfliesRoot;
        /// <summary>
        /// Holds the last speed given to SetVelocity. SetRotation re-applies it, so a turn keeps
        /// the same speed along the new forward.
        /// </summary>
        private float _currentVelocity;
        /// <summary>
        /// Holds the colliders being touched right now. AddCollision stores each collider at most
        /// once and RemoveCollision drops it.
        /// </summary>
        private IList<Collider> _currentCollisions = new List<Collider>();
        private bool _isActive;
        /// <summary>
        /// Set once the rig is trimmed and the renderers are cached. Both Start and SetModelColors
        /// call CacheBodyNodes, and this flag makes the trimming happen only once.
        /// </summary>
        private bool _isCached;
        private SphereCollider _collider;

        public ButterflyAI.ButterflyActions CurrentAction;
        private static readonly int BodyShaderAntennaColor = Shader.PropertyToID("_AntColor");
        private static readonly int BodyShaderBodyColor = Shader.PropertyToID("_BodyColor");
        private static readonly int BodyShaderEyeColor = Shader.PropertyToID("_EyeColor");
        public float ButterflyVelocity;
        public Vector3 CurrentVelocityVector;
        public bool DebugButterfly;
        /// <summary>
        /// frameLimiter counts frames and frameTimer sums their deltaTime between AI ticks. Both
        /// reset to zero on every tick.
        /// </summary>
        private int frameLimiter;

        private float frameTimer;
        /// <summary>
        /// Mirrors _currentCollisions.Count after every add and remove, and IsLanded reads this
        /// value.
        /// </summary>
        private int _collisionCount;

        public ButterflyAI AI { get; private set; }

        /// <summary>
        /// Example: a radius of 0.1 with SetScale(2) gives 0.2.
        /// </summary>
        public float ColliderSize => _colliderSize * _scale;

        public Animator Animator { get; private set; }

        public override AnimalTypes CharacterType => AnimalTypes.Butterfly;

        protected override void Awake()
        {
            _rigidBody = GetComponent<Rigidbody>();
            base.Awake();
        }

        protected override void Start()
        {
            if (ButterflyData == null)
            {
                ButterflyData = ButterflyData.Defaults;
            }

            // If the Factory already called SetModelColors, this does nothing because _isCached is
            // set. Otherwise it trims the rig using the default or inspector data.
            CacheBodyNodes(ButterflyData.ID);

            _collider = GetComponent<SphereCollider>();
            if (_collider != null)
            {
                _colliderSize = _collider.radius;
            }

            _isActive = ActiveOnStart;
            SetActive(ActiveOnStart);

            // By default, butterflies are upright on the ground
            CollisionNormal = Vector3.up;
        }

        /// <summary>
        /// Trims the rig before caching renderers, because CacheRenderers needs _bodyRootNode to be
        /// set.
        /// </summary>
        protected void CacheBodyNodes(string butterflyId)
        {
            if (!_isCached)
            {
                CacheBodyRootNode(butterflyId);
                CacheRenderers();

                _isCached = true;
            }
        }

        protected virtual void CacheBodyRootNode(string butterflyId)
        {
            if (_bodyRootNode == null)
            {
                // The Animator sits on the animation node, body parts sit under the central joint,
                // and wing sets sit under the Wings node. A missing node logs a warning and leaves
                // the roots null, and later colouring then skips the body.
                Transform mothGeo = transform.SearchForNamedChild("Butterfly_Moth_Animation");
                if (mothGeo != null)
                {
                    Animator = mothGeo.GetComponent<Animator>();

                    Transform buttlerfliesGeo = mothGeo.SearchForNamedChild("Buttlerfies_Rig:GEO");
                    if (buttlerfliesGeo != null)
                    {
                        _bodyRootNode = mothGeo.SearchForNamedChild(
                            "Buttlerfies_Rig:ButterFly_Central_Ctrl/Buttlerfies_Rig:nurbsCircle1/Buttlerfies_Rig:ButterFly_Central_JNT");
                        _wingRootNode = buttlerfliesGeo.SearchForNamedChild("Buttlerfies_Rig:Wings");

                        string wingToRemove = string.Empty;

                        // Any WingShape value that is empty or not listed falls to the default
                        // branch.
                        switch (ButterflyData.WingShape)
                        {
                            case "Leafwing":
                                wingToRemove = "Buttlerfies_Rig:LeafWing";
                                break;
                            case "Swallowtail":
                                wingToRemove = "Buttlerfies_Rig:SwallowTailWings";
                                break;
                            case "Longwing":
                                wingToRemove = "Buttlerfies_Rig:LongWing";
                                break;
                            default:
                                wingToRemove = "Buttlerfies_Rig:MorphoWings";
                                break;
                        }

                        // remove all the other wings...
                        for (int i = 0; i < _wingRootNode.childCount; i++)
                        {
                            // Every child whose name differs from wingToRemove is destroyed, so
                            // only that named wing set stays. Destroy is deferred to the end of
                            // the frame, so childCount and the GetChild indexes stay stable inside
                            // this loop.
                            Transform wingObject = _wingRootNode.GetChild(i);
                            if (wingObject.name != wingToRemove)
                            {
                                Destroy(wingObject.gameObject);
                            }
                        }

                        // A moth keeps the moth body meshes and loses the butterfly ones, and a
                        // butterfly does the reverse. Children with any other name are left alone.
                        bool isMoth = ButterflyData.IsMoth;

                        // remove body...
                        for (int i = 0; i < _bodyRootNode.childCount; i++)
                        {
                            Transform bodyObject = _bodyRootNode.GetChild(i);

                            if (isMoth)
                            {
                                if (bodyObject.name == "Buttlerfies_Rig:Butterfly_HighPoly_Body_LOD0" ||
                                    bodyObject.name == "Buttlerfies_Rig:Butterfly_LowPoly_Body_LOD1")
                                {
                                    Destroy(bodyObject.gameObject);
                                }
                            }
                            else
                            {
                                if (bodyObject.name == "Buttlerfies_Rig:Moth_HighPoly_Body_LOD0" ||
                                    bodyObject.name == "Buttlerfies_Rig:Moth_LowPoly_Body_LOD1")
                                {
                                    Destroy(bodyObject.gameObject);
                                }
                            }
                        }
                    }
                    else
                    {
                        Debug.LogWarning("Unable to find Buttlerfies_Rig:GEO node for butterfly");
                    }
                }
                else
                {
                    Debug.LogWarning("Unable to find Butterfly_Moth_Animation node for butterfly");
                }
            }
        }

        protected virtual void CacheRenderers()
        {
            // Caches only once. The wing renderers are read under the same check, so this relies
            // on the body and wing roots having been found together.
            if (_bodyRenderers == null && _bodyRootNode != null)
            {
                _bodyRenderers = _bodyRootNode.GetComponentsInChildren<MeshRenderer>();
                _wingRenderers = _wingRootNode.GetComponentsInChildren<SkinnedMeshRenderer>();
            }
        }

        /// <summary>
        /// Zenject calls this during injection, and this is where AI is created. Update,
        /// IsBeingInspected and ReleaseButterfly all need injection to have happened first. The
        /// attractor argument is optional and may be null.
        /// </summary>
        [Inject]
        public void Initialise(
            [InjectOptional] AttractionObjectsRoot attractor,
            InspectStickManager stickInspectManager,
            ButterfliesRoot butterfliesRoot,
            WeatherManager weatherManager)
        {
            _butterfliesRoot = butterfliesRoot.transform;
            AI = new ButterflyAI(this, butterfliesRoot, stickInspectManager, attractor, weatherManager);
        }

        public void SetActive(bool active)
        {
            _isActive = active;
        }

        public bool IsActive => _isActive;

        /// <summary>
        /// Scales uniformly and records the factor, so ColliderSize grows with the model.
        /// </summary>
        public void SetScale(float scale)
        {
            transform.localScale = Vector3.one * scale;
            _scale = scale;
        }

        public bool IsBeingInspected => AI.CurrentAction == ButterflyAI.ButterflyActions.RestingInspection;

        public bool IsFlyingToInspect => AI.CurrentAction == ButterflyAI.ButterflyActions.FlyToInspection;

        public int ActiveBoundsCount { get; set; }

        private void Update()
        {
            if (_isActive)
            {
                frameLimiter += 1;
                frameTimer += Time.deltaTime;
                // Ticks the AI every fourth frame with the summed time. At 60 fps each tick
                // receives about 4 × 0.0167 ≈ 0.067 s. While inactive, nothing is counted.
                if (frameLimiter >= 4)
                {
                    AI.Tick(frameTimer);
                    frameLimiter = 0;
                    frameTimer = 0;
                }

                // This inspector toggle clears itself after one use, so it asks for a single
                // takeoff.
                if (DebugForceTakeoff)
                {
                    DebugForceTakeoff = false;
                    AI.ForceTakeoff();
                }
            }
        }

        /// <summary>
        /// Caches the rig first, so colouring also works when called before Start, as the Factory
        /// does.
        /// </summary>
        protected void SetModelColors(string butterflyId, Color eyeColor, Color bodyColor, Color antennaColor, Material wingMaterial, bool isMoth)
        {
            CacheBodyNodes(butterflyId);

            // Setup the butterfly coloring & glitter wings
            if (wingMaterial != null && _wingRootNode != null)
            {
                // Gives the same wing material to every wing child that has a SkinnedMeshRenderer.
                for (int i = 0; i < _wingRootNode.childCount; i++)
                {
                    SkinnedMeshRenderer mesh = _wingRootNode.GetChild(i).GetComponent<SkinnedMeshRenderer>();
                    if (mesh != null)
                    {
                        mesh.material = wingMaterial;
                    }
                }
            }

            if (_bodyRenderers != null)
            {
                // Renderer.material gives each renderer its own material instance, so these
                // colours affect only this butterfly.
                for (int i = 0; i < _bodyRenderers.Length; i++)
                {
                    MeshRenderer renderer = _bodyRenderers[i];
                    renderer.material.SetColor(BodyShaderAntennaColor, antennaColor);
                    renderer.material.SetColor(BodyShaderBodyColor, bodyColor);
                    renderer.material.SetColor(BodyShaderEyeColor, eyeColor);
                }
            }
            else
            {
                Debug.LogWarningFormat("ButterflyBody not found {0}", name);
            }
        }

        /// <summary>
        /// Multiplying on the right rotates about the local X axis, which flips both forward and
        /// up. The velocity is then set directly along the reversed forward at FlightPathSpeed, and
        /// any spin is cleared.
        /// </summary>
        public void TurnAround()
        {
            // Reverse the direction, turn 180degs and fly on
            transform.rotation *= Quaternion.Euler(180, 0, 0);
            _rigidBody.velocity = transform.rotation * Vector3.forward * ButterflyData.FlightPathSpeed;
            _rigidBody.angularVelocity = Vector3.zero;
        }

        private void OnCollisionExit(Collision collision)
        {
            // Exits are not filtered. Removing a collider that was never recorded leaves the list
            // unchanged.
            RemoveCollision(collision);
        }

        private void OnCollisionEnter(Collision collision)
        {
            // Contacts are ignored while the butterfly is inspected or flying to inspection, and
            // when it touches another butterfly.
            if (IsBeingInspected || IsFlyingToInspect || collision.gameObject.GetComponent<ButterflyController>() != null)
            {
                return;
            }

            AddCollision(collision);
        }

        private ContactPoint GetContactPoint(Collision collision)
        {
            foreach (ContactPoint point in collision.contacts)
            {
                if (point.otherCollider.gameObject.GetComponent<ButterflyController>() == null)
                {
                    return point;
                }
            }

            return collision.contacts[0];
        }

        /// <summary>
        /// Makes the body physical again and returns it under the butterflies root. Without
        /// keepRotation it faces along the last CollisionNormal, away from the surface, and
        /// SetRotation relaunches it at the stored speed. If it is already under that root, only
        /// isKinematic changes.
        /// </summary>
        public void DetachFromParent(bool keepRotation)
        {
            _rigidBody.isKinematic = false;

            if (transform.parent != _butterfliesRoot)
            {
                transform.SetParent(_butterfliesRoot);
                if (keepRotation == false)
                {
                    SetRotation(CollisionNormal);
                }
            }
        }

        public void AttachToParent(Transform newParent, bool attachAtTransformPoint)
        {
            // Made kinematic so physics stops moving the body while it follows newParent.
            _rigidBody.isKinematic = true;
            transform.SetParent(newParent);
            if (attachAtTransformPoint)
            {
                _rigidBody.transform.localRotation = Quaternion.identity;
                // Dividing localScale.y by lossyScale.y cancels the parents' Y scale, so the world
                // offset along the parent's up equals ColliderSize. Example: parent scale 2 and
                // butterfly scale 0.5 give a lossy scale of 1 and a factor of 0.5. The local
                // offset is 0.5 × ColliderSize, and the world offset is ColliderSize.
                var butterflyScaleY = transform.localScale.y / transform.lossyScale.y;
                _rigidBody.transform.localPosition = Vector3.up * (ColliderSize * butterflyScaleY);
            }
        }

        public void ReleaseButterfly()
        {
            AI.SetInspectionMode(false);
        }

        /// <summary>
        /// Re-applies the stored speed along the new forward. Rotating alone would leave the
        /// Rigidbody moving in its old direction.
        /// </summary>
        public void SetRotation(Quaternion rotation)
        {
            transform.rotation = rotation;
            SetVelocity(_currentVelocity);
        }

        public void SetRotationTowards(Vector3 target)
        {
            var toRot = Quaternion.LookRotation(target - transform.position);
            // Turns at most twice FlightPathAngleDelta degrees per call. With a delta of 10 and a
            // target 90° off, the butterfly turns 20° toward it.
            toRot = Quaternion.RotateTowards(transform.rotation, toRot, ButterflyData.FlightPathAngleDelta * 2f);
            SetRotation(toRot);
        }

        public void SetRotation(Vector3 rotationVector)
        {
            // The world-up hint keeps the body free of roll.
            SetRotation(Quaternion.LookRotation(rotationVector, Vector3.up));
        }

        /// <summary>
        /// The velocity is replaced rather than added: zeroing it and then applying a
        /// VelocityChange force along local forward gives exactly forward × velocity. A speed of
        /// zero makes the body kinematic so it stays put, and any other speed makes it dynamic.
        /// </summary>
        public void SetVelocity(float velocity)
        {
            if (_rigidBody == null)
            {
                return;
            }

            _rigidBody.angularVelocity = Vector3.zero;
            _rigidBody.velocity = Vector3.zero;

            _rigidBody.AddRelativeForce(Vector3.forward * velocity, ForceMode.VelocityChange);
            _rigidBody.isKinematic = velocity == 0;

            _currentVelocity = velocity;
            ButterflyVelocity = velocity;
        }

        public bool IsInspectFocused { get; set; }

        public void ChooseRandomFlightAngle(bool isGlide = false)
        {
            // Both offsets are in degrees, within ±FlightPathAngleDelta.
            float upDownRotation = UnityEngine.Random.Range(-ButterflyData.FlightPathAngleDelta, ButterflyData.FlightPathAngleDelta);
            float side2SideRotation = UnityEngine.Random.Range(-ButterflyData.FlightPathAngleDelta, ButterflyData.FlightPathAngleDelta);

            // This is the angle between forward and world up. Under 30° the butterfly points
            // nearly straight up, so the pitch is forced positive, which tilts the nose down in
            // Unity and stops it climbing past vertical.
            float currentAngle = Vector3.Angle(transform.rotation * Vector3.forward, Vector3.up);

            if (currentAngle < 30f)
            {
                upDownRotation = Mathf.Abs(upDownRotation);
            }

            Quaternion yawRotation = Quaternion.Euler(Vector3.up * side2SideRotation);
            Quaternion pitchRotation = Quaternion.Euler(Vector3.right * upDownRotation);

            // Yaw on the left turns about world up, and pitch on the right turns about the local
            // right axis. LookRotation then rebuilds the rotation with world up, which removes any
            // roll.
            Quaternion newRotation = yawRotation * transform.rotation * pitchRotation;
            Quaternion finalRotation = Quaternion.LookRotation(newRotation * Vector3.forward, Vector3.up);

            var finalFacing = finalRotation * Vector3.forward;

            // These test the facing's y component. ±0.1 separates level flight from climbing or
            // diving, and ±0.7 (about 44°) marks steep flight.
            var flyingUpwards = finalFacing.y >= 0.1f;
            var flyingDownwards = finalFacing.y <= -0.1f;
            var flyingUpVeryMuch = finalFacing.y >= 0.7f;
            var flyingDownVeryMuch = finalFacing.y <= -0.7f;

            if (DebugButterfly)
            {
                Debug.DrawLine(transform.position, transform.position + finalFacing, Color.red);
                Debug.LogFormat("Butterfly flying {0}{1} ({2})", flyingDownVeryMuch || flyingUpVeryMuch ? "Steeply " : string.Empty, flyingUpwards ? "Upwards" : flyingDownwards ? "Downwards" : "Level", finalFacing);
            }

            // Above FlightPathMaxHeight the nose tilts 20° further down, unless the butterfly is
            // already diving steeply. Below FlightPathMinHeight it tilts 20° up, unless it is
            // already climbing steeply. At most one correction applies per call.
            if (!flyingDownVeryMuch && transform.position.y > ButterflyData.FlightPathMaxHeight)
            {
                if (DebugButterfly)
                {
                    Debug.LogFormat("{0} too high. Angling down", name);
                }

                finalRotation *= Quaternion.Euler(20, 0, 0);
            }
            else if (!flyingUpVeryMuch && transform.position.y < ButterflyData.FlightPathMinHeight)
            {
                if (DebugButterfly)
                {
                    Debug.LogFormat("{0} too low. Angling up", name);
                }

                finalRotation *= Quaternion.Euler(-20, 0, 0);
            }

            // Stores the final rotation's Euler angles in degrees.
            CurrentVelocityVector = finalRotation.eulerAngles;
            SetRotation(finalRotation);
        }

        public bool HasNewCollisions { get; set; }

        /// <summary>
        /// Counts as landed while at least one collider is recorded.
        /// </summary>
        public bool IsLanded => _collisionCount != 0;

        public Vector3 CollisionNormal { get; private set; }

        public Vector3 CollisionPoint { get; private set; }

        public AttractionObject CurrentLandedAttractionObject { get; private set; }

        public InspectStickObject CurrentLandedInspectionObject { get; private set; }

        public void EnableCollider(bool enabled)
        {
            if (_collider != null)
            {
                _collider.enabled = enabled;
            }
        }

        /// <summary>
        /// Freezes the body on every recorded contact. Only the first contact of a landing places
        /// and parents it, and later contacts just add to the list.
        /// </summary>
        private void AddCollision(Collision collision)
        {
            _rigidBody.isKinematic = true;
            _rigidBody.velocity = Vector3.zero;
            _rigidBody.angularVelocity = Vector3.zero;

            Collider col = collision.collider;
            Vector3 contactNormal = collision.contacts[0].normal;

            // If the collided with a repulsor force, bounce off it
            if (col.GetComponent<ButterflyRepulsor>() != null)
            {
                // SetRotation re-applies _currentVelocity and resets isKinematic, so the butterfly
                // flies away along the normal at its previous speed. The repulsor is never
                // recorded as a collision.
                SetRotation(contactNormal);

                // Bounce off repulsor, BUT also put us outside of the repulsor so that we dont continually collide with it!
                this.transform.position += contactNormal * ColliderSize;
                return;
            }

            // IsLanded still reflects the count from before this collider is added, so only the
            // first collision of a landing takes this branch.
            if (IsLanded == false)
            {
                transform.SetParent(col.transform);

                CollisionNormal = contactNormal;
                CollisionPoint = collision.contacts[0].point;

                var originalForward = transform.rotation * Vector3.forward;
                // Facing halfway between the incoming and reflected forward lays the body along
                // the surface. Flying along (1,−1,0) onto a floor whose normal is up reflects to
                // (1,1,0), and the midpoint (1,0,0) faces level.
                var reflectedForward = Vector3.Reflect(originalForward, CollisionNormal);
                var lerpedForward = Vector3.Lerp(originalForward, reflectedForward, 0.5f);

                // Set the collision placement and rotation!
                transform.position = CollisionPoint + CollisionNormal * ColliderSize;
                // Sits the sphere's centre ColliderSize out from the contact point, so the body
                // rests on the surface.
                transform.LookAt(transform.position + lerpedForward, CollisionNormal);
            }

            // Add new collision...
            if (_currentCollisions.Contains(col) == false)
            {
                _currentCollisions.Add(col);
                HasNewCollisions = true;

                AttractionObject attractionObject = col.GetComponent<AttractionObject>();
                if (attractionObject != null)
                {
                    CurrentLandedAttractionObject = attractionObject;
                }
                InspectStickObject inspectionObject = col.GetComponent<InspectStickObject>();
                if (inspectionObject != null)
                {
                    CurrentLandedInspectionObject = inspectionObject;
                }
            }

            _collisionCount = _currentCollisions.Count;
        }

        private void RemoveCollision(Collision collision)
        {
            Collider col = collision.collider;

            _currentCollisions.Remove(col);

            // The attraction object is cleared only when it is the one recorded. The inspection
            // object is cleared whenever the leaving collider carries one.
            AttractionObject attractionObject = col.GetComponent<AttractionObject>();
            if (attractionObject != null && CurrentLandedAttractionObject == attractionObject)
            {
                CurrentLandedAttractionObject = null;
            }

            InspectStickObject inspectionObject = col.GetComponent<InspectStickObject>();
            if (inspectionObject != null)
            {
                CurrentLandedInspectionObject = null;
            }

            // Check if no more collisions...
            if (IsLanded == false)
            {
                // Reset collision normal
                CollisionNormal = Vector3.up;
            }

            _collisionCount = _currentCollisions.Count;
        }

        /// <summary>
        /// Builds controllers through Zenject's factory. ResourceManager supplies the wing material
        /// for each texture.
        /// </summary>
        public class Factory : Factory<ButterflyController>
        {
            /// <summary>
            /// This counter is static, so it is shared by every factory and keeps rising. It is
            /// used only in object names.
            /// </summary>
            private static int _butterflyNumber = 0;
            private ResourceManager _materialManager;

            public Factory()
            {
            }

            [Inject]
            public void Initialise(ResourceManager materialManager)
            {
                _materialManager = materialManager;
            }

            public ButterflyController Create(ButterflyData data, Vector3 position, Vector3 rotationEuler, string identifier = null)
            {
                _butterflyNumber += 1;
                ButterflyController result = base.Create();

                // Data is assigned before SetModelColors, because its CacheBodyNodes call picks
                // the wing shape and body type from ButterflyData.
                result.ButterflyData = data;
                result.SetModelColors(data.ID, data.ColorEye, data.ColorBody, data.ColorAntenna,
                                      _materialManager.GetButterflyMaterial(data.ModelTexture), data.IsMoth);

                string extraIdentifier = string.Empty;
                if (!string.IsNullOrEmpty(identifier))
                {
                    extraIdentifier = string.Format(" ({0})", identifier);
                }

                // Example: ID "A" for the third butterfly with identifier "net" gives "Butterfly-A
                // #3 (net)". With no identifier, the bracketed part is empty.
                result.name =
                        string.Format("Butterfly-{0} #{1}{2}", data.ID, _butterflyNumber,
                                      extraIdentifier);

                result.transform.position = position;
                result.transform.rotation = Quaternion.Euler(rotationEuler);

                result.SetScale(data.ModelScale);
                
                return result;
            }
        }
    }
}
