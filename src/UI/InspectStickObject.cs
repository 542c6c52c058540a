/*
 * Positions a stick model to follow a controller with a configurable position and rotation offset,
 * and exposes an inspection point on the stick.
 */
using Flutter.Extensions;
using Flutter.Managers;
using UnityEngine;
using Zenject;

namespace Flutter.UI
{
    public class InspectStickObject : MonoBehaviour
    {
        private Transform _inspectionPoint;
        private Transform _trunk;
        public Transform InspectionPoint {
            get {
                return _inspectionPoint;
            }
        }

        public Vector3 PositionOffset;
        public Vector3 RotationOffset;

        private Quaternion _rotationOffset;

        [Inject]
        public void Initialise(ToolManager toolManager)
        {
            _trunk = this.transform.Find("Stick");
            _inspectionPoint = _trunk.Find("InspectionPoint");

            // RotationOffset is converted once at injection, so later edits to it are not picked
            // up.
            _rotationOffset = Quaternion.Euler(RotationOffset);
        }
        
        public void HandleUpdatePositionAndRotation(Vector3 playerPosition, Vector3 controllerPosition, Quaternion playerRotation, Quaternion controllerRotation)
        {
            // The position offset is rotated into the controller's frame, so it stays fixed
            // relative to the controller as it turns.
            _trunk.position = controllerPosition + controllerRotation * PositionOffset;
            _trunk.rotation = controllerRotation * _rotationOffset;
        }
    }
}
