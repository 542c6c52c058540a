/*
 * Pickup for the inspect stick tool. Clicking it records the pickup in world data, adds the tool
 * and makes it current, then destroys the scene object. Start waits 0.1 seconds and destroys the
 * object if the tool is already available, so a stick already owned does not stay in the scene.
 * BeamPosition is read during injection from a child named BeamPosition, which must exist.
 */
using System.Collections;
using System.Collections.Generic;
using Flutter.Interaction;
using UnityEngine;
using Flutter.Managers;
using Flutter.Enums;
using Flutter.Data;
using Zenject;

namespace Flutter.Objects.Custom
{
    public class InspectStickSceneObject : ClickableObject
    {
        private ToolManager _toolManager;
        private WorldData _worldData;

        public Vector3 BeamPosition { private set; get; }

        public override UIPointerType PointerType
        {
            get { return UIPointerType.EquipStick; }
        }

        [Inject]
        public void Initialise(ToolManager toolManager, WorldData worldData)
        {
            _worldData = worldData;
            _toolManager = toolManager;

            BeamPosition = transform.Find("BeamPosition").position;
        }

        protected override void Start()
        {
            StartCoroutine(CheckIfNeedsDestroy());
        }

        private IEnumerator CheckIfNeedsDestroy()
        {
            yield return new WaitForSeconds(0.1f);

            if (_toolManager.AvailableTools.Contains(UITool.InspectStick))
            {
                Destroy(gameObject);
            }
        }

        public override void OnTargetClick()
        {
            // The pickup is recorded in world data before the tool is added and selected.
            _worldData.InspectStickHasBeenPickedUp = true;
            _toolManager.AddTool(UITool.InspectStick);
            _toolManager.SetCurrentTool(UITool.InspectStick);
            base.OnTargetClick();
            // The object is destroyed only after the base click handling has run.
            Destroy(gameObject);
        }

        public void DestroySelf()
        {
            Destroy(gameObject);
        }
    }
}
