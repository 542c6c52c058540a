/*
 * Runs the teleport tool. Each pointer update casts a falling arc of straight segments from the
 * controller against the Pathways layer, and the hit point becomes the destination shown by
 * TeleportUIObject. A click moves the player there unless the hit PathingQuad is blocked or
 * nothing was hit, then raises OnTeleport. RotatePlayer turns the player in fixed steps and raises
 * OnRotate. The destination, map location, angle and blocked flag are fields shared by arc
 * casting, SetDestination and MovePlayer, and MoveToDest reads them.
 */
using UnityEngine;
using System.Collections.Generic;
using Flutter.Enums;
using Flutter.Objects;
using Flutter.UI;
using Zenject;

namespace Flutter.Managers
{
    public class TeleportManager : ManagerBase
    {
        public delegate void OnTeleportHandler(Vector3 position, MapLocations location);
        public event OnTeleportHandler OnTeleport;
        public delegate void OnTeleportRotate();
        public event OnTeleportRotate OnRotate;

        private TeleportUIObject _uiObject;
        private AudioManager _audioManager;

        /// <summary>
        /// The arc loop runs i from 1 to 15, so a pointer holds at most 16 points: the start plus
        /// 15 segments, or fewer plus the landing point.
        /// </summary>
        public const int SegmentCount = 16;
        private int _layerMask;
        private Vector3 _destPosition;
        private MapLocations _destMapLocation;
        private bool _isBlocked;
        private float _destAngle;
        private bool _isRotating;

        /// <summary>
        /// Each step is 0.65 units long and its downward pull grows by 0.005 per step. A 22.5
        /// degree turn gives 16 turns per full circle.
        /// </summary>
        private const float SegmentLength = 0.65f;
        private const float DropOff = 0.005f;
        private const float StutterRotationAngle = 22.5f;

        public TeleportUIObject TeleportPointer { get { return _uiObject; } }

        [Inject]
        public void Initialise(TeleportUIObject uiObject, Objects.PlayerRoot player, GlobalSettings settings,
            GvrArmModel armModel, AudioManager audioManager)
        {
            InitialiseBase(UITool.Teleport, player, settings, armModel);
            _uiObject = uiObject;
            _audioManager = audioManager;
        }

        public override void OnVisibilityChanged(bool isVisible)
        {
            SetLayerMask();
            _uiObject.ShowPointer(isVisible);
            SetPointerRotation();
        }

        private void SetPointerRotation()
        {
            // The pointer's facing is the chosen angle offset by the player's head rotation delta.
            _uiObject.SetTargetRotation(_destAngle + _player.HeadRotationDelta, _isRotating);
        }

        public void ShowPointer(bool enabled)
        {
            _uiObject.ShowPointer(enabled);
        }

        private void ResetLayerMask()
        {
            _layerMask = 0;
            SetLayerMask();
        }

        /// <summary>
        /// The mask is built once, with the single bit of the Pathways layer. Zero means it is not
        /// yet set, and ResetLayerMask uses that to force a rebuild.
        /// </summary>
        private void SetLayerMask()
        {
            if (_layerMask == 0)
            {
                _layerMask = (1 << LayerMask.NameToLayer("Pathways"));
            }
        }

        /// <summary>
        /// The destination is recast on every update, which overwrites anything set through
        /// SetDestination.
        /// </summary>
        public override void UpdatePositionAndRotation(Vector3 playerPosition, Vector3 controllerPosition,
            Quaternion playerRotation, Quaternion controllerRotation)
        {
            SetPointerRotation();
            IList<Vector3> points;
            GetArcPoints(controllerPosition, controllerRotation, out _destPosition, out _destMapLocation, out points);
            _uiObject.SetTarget(_destPosition, _isBlocked);
            _uiObject.SetPointer(points);
        }

        public void SetDestination(PathingQuad pathingQuad, Vector3 position)
        {
            _destPosition = position;
            _destMapLocation = pathingQuad == null ? MapLocations.Undefined : pathingQuad.MapLocation;
            // A missing quad counts as blocked with an undefined location.
            _isBlocked = pathingQuad == null || pathingQuad.IsBlocked;
            _uiObject.SetTarget(position, _isBlocked);
            SetPointerRotation();
        }

        private void GetArcPoints(Vector3 start, Quaternion rotation, out Vector3 landingPosition, out MapLocations mapLocation, 
            out IList<Vector3> ArcPoints)
        {
            ArcPoints = new List<Vector3>();
            Vector3 currentPos = start, nextPos = start;
            // The arc starts blocked with a zero landing point, so an arc that hits nothing can't
            // be used for a move.
            _isBlocked = true;
            ArcPoints.Add(start);
            landingPosition = Vector3.zero;
            float dropOff = 0.0f;
            Vector3 currentForce = rotation * (Vector3.forward * SegmentLength);
            mapLocation = MapLocations.Undefined;

            //go through each segment of the arc to see if the cast ray hits something.
            for (int i = 1; i < SegmentCount; i++)
            {
                //introduce a drop over time to the Arc.
                dropOff += DropOff;
                // Downward pull builds up over the steps. Aimed level, the force's y is -0.005
                // after one step, -0.015 after two and -0.03 after three.
                currentForce.y -= dropOff;
                nextPos = currentPos + currentForce;

                //check to see if we can drop or if we are going up hill.
                bool shouldDrop = currentForce.y < 0;
                RaycastHit hit;
                // Rays are cast only once the arc is heading down, so rising segments never land.
                // Each ray reaches slightly past its segment by the current drop.
                if(shouldDrop && Physics.Raycast(currentPos, currentForce, out hit, SegmentLength + dropOff, _layerMask))
                {
                    landingPosition = hit.point;//what is the lading position for the arc.
                    var pathingQuad = hit.collider.GetComponent<PathingQuad>();
                    // A collider without a PathingQuad counts as open ground with an undefined
                    // location.
                    _isBlocked = pathingQuad != null && pathingQuad.IsBlocked;
                    mapLocation = pathingQuad != null ? pathingQuad.MapLocation : MapLocations.Undefined;
                    ArcPoints.Add(landingPosition);
                    break;
                }

                ArcPoints.Add(nextPos);
                currentPos = nextPos;
            }
        }

        /// <summary>
        /// Builds 16 points from the start by blending a line along the controller's forward,
        /// scaled to the landing distance, toward the direct line to the landing point. At i = 8
        /// the point is start + 0.25·d + 0.25·end. The last percent is 15/16, so the points stop
        /// short of the landing.
        /// </summary>
        private void GetZoneArcPoints(Vector3 start, Quaternion rotation, Vector3 landingPosition, out IList<Vector3> ArcPoints)
        {
            ArcPoints = new List<Vector3>();
            Vector3 end = landingPosition - start;
            var dist = end.magnitude;

            Vector3 d = (rotation * Vector3.forward) * dist;

            const float slope = (1.0f / SegmentCount);
            Vector3 currentPos = start, nextPos = start;

            //go through each segment of the arc to see if the cast ray hits something.
            for (int i = 0; i < SegmentCount; ++i)
            {
                float percent = i * slope;
                nextPos = start + Vector3.Lerp(d * percent, end * percent, percent);
                ArcPoints.Add(nextPos);
                currentPos = nextPos;
            }
        }

        public override bool OnClick() //SELECT
        {
            return MoveToDest();
        }

        /// <summary>
        /// The zero vector means no destination: nothing moves and the result is false. OnTeleport
        /// still fires whenever the target is not blocked.
        /// </summary>
        private bool MoveToDest()
        {
            if (_isBlocked) return false;
            var result = false;
            if (Vector3.zero != _destPosition) {
                _audioManager.PlayOneShot("event:/UI/TeleportQuickZoom", _destPosition);
                _player.MovePlayer(_destPosition, _destMapLocation, _destAngle,
                    (_isRotating) ? MovementDisplayMethod.Quick : MovementDisplayMethod.Immediate);
                result = true;
            }

            if (OnTeleport != null)
            {
                OnTeleport.Invoke(_destPosition, _destMapLocation);
            }

            return result;
        }

        public override bool OnTouch(bool isTouching, Vector2 position)
        {
            // Any touch clears the rotating state, and a release also runs OnTouchPosition.
            _isRotating = false;
            if(isTouching == false)
            {
                OnTouchPosition(position);
            }
            return true;
        }

        public override bool OnTouchPosition(Vector2 position)
        {
            _isRotating = false;
            // The pending facing returns to the player's current angle.
            _destAngle = _player.RotationAngle;
            SetPointerRotation();
            return true;
        }

        public void MovePlayer(Vector3 newPosition, float newRotation)
        {
            // Clearing the blocked flag lets MoveToDest proceed. The map location keeps the value
            // from the last arc or SetDestination.
            _isBlocked = false;
            _destPosition = newPosition;
            _destAngle = newRotation;
            MoveToDest();
        }

        #region Rotation

        public void RotatePlayer(bool isLeft)
        {
            _audioManager.PlayOneShot("event:/UI/TeleportChangeRotation", 
                _player.transform.position);
            // Right-multiplying turns the player about its own up axis: left is -22.5 degrees and
            // right is +22.5.
            _player.transform.rotation = _player.transform.rotation *
                                         Quaternion.Euler(0, (isLeft ? -StutterRotationAngle : StutterRotationAngle), 0);
            if (OnRotate != null)
            {
                OnRotate.Invoke();
            }
        }
        #endregion
    }
}
