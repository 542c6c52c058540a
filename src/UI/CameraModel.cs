/*
 * A pickable camera object in the world. Its collider starts disabled, so it cannot be clicked
 * until EnableCollider(true). Clicking it records the pickup in WorldData, adds the camera tool
 * and makes it current, runs the base click handling, and then destroys the object.
 */
using Flutter.Data;
using Flutter.Enums;
using Flutter.Interaction;
using Flutter.Managers;
using Zenject;
using UnityEngine;

namespace Flutter.UI
{
    public class CameraModel : ClickableObject
    {
        ToolManager _toolManager;
        WorldData _worldData;
        Collider _collider;

        public override UIPointerType PointerType
        {
            get
            {
                return UIPointerType.EquipCamera;
            }
        }

        [Inject]
        public void Initialise (ToolManager toolManager, WorldData worldData)
        {
            _worldData = worldData;
            _toolManager = toolManager;
            _collider = GetComponent<Collider>();
            _collider.enabled = false;
        }

        public void EnableCollider(bool enable)
        {
            _collider.enabled = enable;
        }

        public override void OnTargetClick()
        {
            _worldData.CameraHasBeenPickedUp = true;
            _toolManager.AddTool(UITool.Camera);
            // Adds before selecting, so the camera is owned before it becomes the current tool.
            _toolManager.SetCurrentTool(UITool.Camera, false);
            base.OnTargetClick();
            Destroy(gameObject);
        }

        public void DestroySelf()
        {
            // Unity's overloaded null check is true for an already-destroyed object, so a second
            // call after OnTargetClick does nothing.
            if (this != null)
            {
                Destroy(gameObject);
            }
        }
    }
}
