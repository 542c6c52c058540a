/*
 * Deforms its own mesh by turning vertices around a core point toward the pointer, in place of the
 * rigidbody movement of its DragableObject base. Awake snapshots the base vertices and derives the
 * core and the farthest-vertex radius. Drag start records the click direction from the core; each
 * drag turns the pointer into a rotation from that direction, and SetDrag rebuilds every vertex
 * from the snapshot. Drag end captures the deformed shape so Update can blend back to the base
 * over RevertTime, and every mesh change passes through Recalculate so bounds and collider follow.
 */
using Flutter.Enums;
using Flutter.Extensions;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

namespace Flutter.Interaction
{
    [RequireComponent(typeof(MeshFilter))]
    [RequireComponent(typeof(MeshCollider))]
    public class DeformableObject : DragableObject
    {
        /// <summary>
        /// Stays true during the revert after release, so callers see the object as busy until the
        /// mesh is back at its base shape.
        /// </summary>
        public override bool IsDragging
        {
            get
            {
                return _isDeforming || _isReverting;
            }
        }

        public override UIPointerType PointerType
        {
            get
            {
                // Shake swaps the pointer to the shake tool; otherwise the deform pointer is
                // shown.
                return Shake ? UIPointerType.ShakeTool : UIPointerType.Deform;
            }
        }

        public Vector3 CorePoint
        {
            get
            {
                return _objectCore;
            }
        }

        public Vector3 CorePointWorld
        {
            get
            {
                // The local core is rotated by the current rotation and offset by position; scale
                // is not applied.
                return transform.rotation * _objectCore + transform.position;
            }
        }

        public override Vector3 DragPosition
        {
            get
            {
                // Set to the click point on drag start, then on each drag to the pointer direction
                // placed at the original click distance from the core.
                return _dragPointUpdatedPosition;
            }
        }

        [TooltipAttribute("Whether or not you shake this object")]
        public bool Shake;
        [TooltipAttribute("The time to restore the original shape in seconds")]
        public float RevertTime = 1f;
        [TooltipAttribute("True if you wish to limit the movement closer to the core")]
        public bool LimitCoreMovement = true;
        [TooltipAttribute("The maximum angle (in degrees) that the deformation can take")]
        public float MaxDeformationAngle = 120f;
        [TooltipAttribute("How the deformation core point is calculated")]
        public DeformationCore DeformationCore;
        [TooltipAttribute("The inner angle for the cone to drag the object at 100%")]
        private float DragInnerConeAngle = 45f;
        [TooltipAttribute("The maximum angle for the cone to drag the object reducing to 0%")]
        private float DragOuterConeAngle = 60f;
        [TooltipAttribute("The explicit delta offset for the deformation core")]
        public Vector3 DeformationCorePoint;
        [TooltipAttribute("If true, this will send shake events when the movement hits its MaxDeformationAngle")]
        public bool EnableShakeEvents;
        [TooltipAttribute("The audio event which is played while deforming")]
        public string DeformingSoundEvent;

        private bool _isDeforming;
        private Mesh _mesh;
        private MeshCollider _collider;
        /// <summary>
        /// Undeformed vertex positions captured in Awake; SetDrag and RevertDrag always rebuild
        /// from these, so deformation never accumulates between frames.
        /// </summary>
        private Vector3[] _baseVertices;
        private Vector3 _clickPointLocal;
        private Vector3 _dragPointUpdatedPosition;
        /// <summary>
        /// Local-space look rotation from the core toward the click point; every vertex and every
        /// drag angle is measured against it.
        /// </summary>
        private Quaternion _clickAngleLocal;
        /// <summary>
        /// Largest vertex distance from the local origin, used by SetDrag to weaken movement near
        /// the core.
        /// </summary>
        private float _maxMagnitude, _maxMagnitudeSqr;
        private Vector3 _objectCore;
        private Quaternion _inverseRotation;
        private ParticleSystem _shakeParticles;
        private StudioEventEmitter _fmodEmitter;
        /// <summary>
        /// FMOD instance of DeformingSoundEvent; null while no deform sound is playing.
        /// </summary>
        private EventInstance? _deformAudio;
        private Vector3 _clickPointWorld;
        private bool _isReverting;
        private float _revertTime;
        /// <summary>
        /// Vertex snapshot taken at drag end; the revert blends from it back to _baseVertices.
        /// </summary>
        private Vector3[] _revertVerts;
        /// <summary>
        /// Latch so a shake event fires once per crossing of MaxDeformationAngle rather than every
        /// frame.
        /// </summary>
        private bool _isAtMaxDeformation;

        private void Awake()
        {
            // MeshFilter.mesh gives this object its own mesh instance, so editing its vertices
            // leaves other objects sharing the asset unchanged.
            _mesh = GetComponent<MeshFilter>().mesh;
            _baseVertices = _mesh.vertices;
            // Captured once here; the drag handlers convert world points into local space with
            // this Awake-time rotation.
            _inverseRotation = Quaternion.Inverse(transform.rotation);
            _collider = GetComponent<MeshCollider>();
            // The collider uses the same instance so Recalculate can refresh it after each
            // deformation.
            _collider.sharedMesh = _mesh;

            // Optional child used for shake feedback; its StudioEventEmitter supplies the shake
            // sound, and when the lookup returns null, shake events play nothing.
            _shakeParticles = transform.SearchForNamedChild<ParticleSystem>("ShakeParticles");
            if(_shakeParticles != null)
            {
                _fmodEmitter = _shakeParticles.GetComponent<StudioEventEmitter>();
            }
            
            // Calculate the center of the object.
            float xMin = float.MaxValue, yMin = float.MaxValue, zMin = float.MaxValue;
            float xMax = float.MinValue, yMax = float.MinValue, zMax = float.MinValue;

            foreach (var vert in _baseVertices)
            {
                if (xMin > vert.x)
                {
                    xMin = vert.x;
                }

                if (yMin > vert.y)
                {
                    yMin = vert.y;
                }

                if (zMin > vert.z)
                {
                    zMin = vert.z;
                }

                if (xMax < vert.x)
                {
                    xMax = vert.x;
                }

                if (yMax < vert.y)
                {
                    yMax = vert.y;
                }

                if (zMax < vert.z)
                {
                    zMax = vert.z;
                }

                // Measures distance from the local origin, not from the core; for example,
                // vertices (1,0,0) and (0,2,0) give a _maxMagnitude of 2.
                if (_maxMagnitudeSqr < vert.sqrMagnitude)
                {
                    _maxMagnitudeSqr = vert.sqrMagnitude;
                }
            }

            _maxMagnitude = Mathf.Sqrt(_maxMagnitudeSqr);

            // Now assign the core point (Default: 0,0,0)
            switch (DeformationCore)
            {
                case DeformationCore.Calculated:
                    // Bounding-box centre; for example, x running from -1 to 3 gives a core x of
                    // 1.
                    _objectCore = new Vector3((xMax + xMin) * 0.5f, (yMax + yMin) * 0.5f, (zMax + zMin) * 0.5f);
                    break;
                case DeformationCore.Explicit:
                    _objectCore = DeformationCorePoint;
                    break;
                default:
                    _objectCore = Vector3.zero;
                    break;
            }
        }

        /// <summary>
        /// Overrides the base Update without calling it, so the base velocity-based moving and
        /// falling tracking doesn't run for this type.
        /// </summary>
        protected override void Update()
        {
            if (_isReverting)
            {
                _revertTime += Time.deltaTime;

                // Counts down from 1 to 0. With RevertTime 1 and 0.25 s elapsed, percent is 0.75,
                // so the mesh sits 75% of the way toward the deformed snapshot.
                float percent = (RevertTime - _revertTime) / RevertTime;
                if (percent <= 0f)
                {
                    percent = 0f;
                    _isReverting = false;
                    // The looping deform sound stops only when the revert completes; it fades out
                    // before the instance is released.
                    if(_deformAudio != null)
                    {
                        _deformAudio.Value.stop(STOP_MODE.ALLOWFADEOUT);
                        _deformAudio.Value.release();
                        _deformAudio = null;
                    }
                }

                // Still called at 0 on the last step, so the mesh lands exactly on the base
                // vertices.
                RevertDrag(percent);
            }
        }

        /// <summary>
        /// A percent of 1 reproduces the released shape and 0 the original one; the snapshot must
        /// have as many vertices as the base array.
        /// </summary>
        private void RevertDrag(float percent)
        {
            var newPoints = new Vector3[_baseVertices.Length];
            for(int i = 0; i < newPoints.Length; i++)
            {
                newPoints[i] = Vector3.Lerp(_baseVertices[i], _revertVerts[i], percent);
            }

            _mesh.vertices = newPoints;
            Recalculate();
        }

        /// <summary>
        /// Doesn't call the base drag start, so gravity, pickup events and drop targets are left
        /// untouched.
        /// </summary>
        public override void OnTargetDragStart(Quaternion startOrientationInverse, Vector3 dragPoint)
        {
            _dragPointUpdatedPosition = dragPoint; 

            // Get the click point (local to this objects rotation and position)
            _isReverting = false;
            // Setting the flag above cancels any revert in progress. The world click point fixes
            // the radius that later drags keep from the core.
            _clickPointWorld = dragPoint;
            _clickPointLocal = _inverseRotation * (dragPoint - transform.position);

            // Stored as a look rotation so drag angles and per-vertex cone weights can be measured
            // as angles from it.
            _clickAngleLocal = Quaternion.LookRotation(_clickPointLocal - _objectCore, Vector3.forward);
            _isDeforming = true;

            if (!string.IsNullOrEmpty(DeformingSoundEvent))
            {
                // Reuses an instance still playing from an unfinished revert instead of starting a
                // second one.
                if (_deformAudio == null)
                {
                    _deformAudio = _audioManager.PlayEvent(DeformingSoundEvent, transform.position);
                }
            }

            // Forced, so butterflies under the object take off as soon as deforming begins.
            EjectAllButterflies(true);
        }

        /// <summary>
        /// Ignores the drop target and doesn't call the base, so the object is never placed or
        /// reported as dropped.
        /// </summary>
        public override void OnTargetDragEnd(DropTarget dropTarget)
        {
            // Reset the revert vertice list here, so that the local
            // deformation isn't replayed each frame (ongoing revert) if we reverse direction of revert halfway through spin down.
            _revertVerts = _mesh.vertices;
            _revertTime = 0f;
            _isReverting = true;
            _isAtMaxDeformation = false;
            _isDeforming = false;
            EjectAllButterflies(true);
        }

        public override void OnTargetDrag(Vector3 dragPositionWorld, Vector3 dragCenter, Quaternion newDragPointAngle)
        {
            // Get the magnitude to determine how large a radius we should check for.
            var localDragMagnitude = (_clickPointWorld - CorePointWorld).magnitude;
            var moveDirection = (dragPositionWorld - CorePointWorld);
            var localMoveDirection = _inverseRotation * moveDirection;
            var localNewDragPoint = localMoveDirection.normalized * localDragMagnitude;
            _dragPointUpdatedPosition = CorePointWorld + transform.rotation * localNewDragPoint;

            var newPointAngle = Quaternion.LookRotation(localNewDragPoint, Vector3.forward);
            // Rotation taking the click direction onto the current drag direction; its angle in
            // degrees is the amount of deformation.
            var deltaAngle = Quaternion.Inverse(_clickAngleLocal) * newPointAngle;

            var totalDeltaAngle = Quaternion.Angle(deltaAngle, Quaternion.identity);
            // When the returned limit is positive, deltaAngle is scaled toward identity by the
            // limit over the full angle; for example, a limit of 120 on a 150-degree turn gives a
            // ratio of 0.8.
            var referenceAngle = totalDeltaAngle.LimitExtreme(MaxDeformationAngle);
            if (referenceAngle > 0f)
            {
                var referenceRatio = referenceAngle / totalDeltaAngle;
                deltaAngle = Quaternion.Lerp(Quaternion.identity, deltaAngle, referenceRatio);

                // The shake event fires on the first frame at or past the maximum and re-arms only
                // after the angle drops below it or the drag ends.
                if(totalDeltaAngle >= MaxDeformationAngle)
                {
                    if(!_isAtMaxDeformation)
                    {
                        _isAtMaxDeformation = true;
                        if(EnableShakeEvents)
                        {
                            SendShakeEvent();
                        }
                    }
                }
                else
                {
                    _isAtMaxDeformation = false;
                }
            }

            // Applied even when the limit check above is skipped, in which case deltaAngle is used
            // unscaled.
            SetDrag(deltaAngle);
            // Unforced, so butterflies are rescanned only about once a second while dragging.
            EjectAllButterflies(false);
        }

        /// <summary>
        /// Deforms the mesh based on a delta angle.
        /// </summary>
        private void SetDrag(Quaternion deltaAngle)
        {
            // Rebuilt from _baseVertices on each call, so each drag frame replaces the previous
            // deformation rather than adding to it.
            var newVerts = new Vector3[_baseVertices.Length];
            for (int i = 0; i < newVerts.Length; i++)
            {
                var vert = _baseVertices[i];

                Quaternion vertAngle = Quaternion.LookRotation(vert - _objectCore, Vector3.forward);
                float vertDist = (vert - CorePoint).magnitude;

                // Angular distance of this vertex from the click direction, in degrees.
                var deltaVertAngle = Quaternion.Angle(vertAngle, _clickAngleLocal);

                // Cone weight with Outer 60 and Inner 45: a vertex 10° away gives 50, clamped to
                // 45, for a weight of 1; one at 30° gives 30/45 ≈ 0.67; one at 60° or more gives
                // 0. So vertices within 15° of the click move fully, fading to no movement at 60°.
                var scalar = DragOuterConeAngle - deltaVertAngle;

                scalar = Mathf.Clamp(scalar, 0, DragInnerConeAngle);
                scalar = scalar / DragInnerConeAngle;
                scalar = Mathf.Clamp(scalar, 0, 1);

                if (LimitCoreMovement)
                {
                    // Equals vertDist / _maxMagnitude, so a vertex at half the farthest distance
                    // moves half as much and one near the core barely moves.
                    var distScalar = 1 - (_maxMagnitude - vertDist) / _maxMagnitude;
                    scalar = scalar * distScalar;
                }

                // Calculate a new delta on the lerp
                var newVertAngle = Quaternion.Lerp(vertAngle, vertAngle * deltaAngle, scalar);
                // Each vertex keeps its distance from the core and only changes direction, so the
                // surface turns around the core rather than stretching.
                var newVert = _objectCore + newVertAngle * Vector3.forward * vertDist;
                vert.x = newVert.x;
                vert.y = newVert.y;
                vert.z = newVert.z;
                newVerts[i] = vert;
            }

            _mesh.vertices = newVerts;
            Recalculate();
        }

        /// <summary>
        /// Bounds are refreshed for rendering. Disabling, reassigning and re-enabling the
        /// MeshCollider makes it rebuild from the edited vertices, so clicks and physics follow the
        /// deformed shape.
        /// </summary>
        private void Recalculate()
        {
            _mesh.RecalculateBounds();

            _collider.enabled = false;
            _collider.sharedMesh = _mesh;
            _collider.enabled = true;
        }

        /// <summary>
        /// Each kind of feedback plays only if its component was found in Awake.
        /// </summary>
        private void SendShakeEvent()
        {
            if(_shakeParticles != null)
            {
                _shakeParticles.Play();
            }

            if (_fmodEmitter != null)
            {
                _fmodEmitter.Play();
            }
        }
    }
}
