/*
 * Turns the torch into a tool: showing or hiding the tool renders or hides the torch object, each
 * pose update moves it to the pose passed in, and each click toggles it on or off.
 */
using Flutter.Enums;
using Flutter.Objects;
using Flutter.UI;
using UnityEngine;
using Zenject;

namespace Flutter.Managers
{
    public class TorchManager : ManagerBase
    {
        private TorchObject _torchObject;

        [Inject]
        public void Initialise(TorchObject torchObject, PlayerRoot player, GlobalSettings settings, GvrArmModel armModel)
        {
            InitialiseBase(UITool.Torch, player, settings, armModel);
            _torchObject = torchObject;
        }

        public override void OnVisibilityChanged(bool isVisible)
        {
            _torchObject.ShouldRender(isVisible);
        }

        public override void UpdatePositionAndRotation(Vector3 playerPosition, Vector3 controllerPosition, Quaternion playerRotation,
            Quaternion controllerRotation)
        {
           // The position here is whatever ToolManager forwards as its rotation centre point.
           _torchObject.SetPositionAndRotation(controllerPosition,controllerRotation);
        }

        public override bool OnClick()
        {
            _torchObject.ToggleOnOff();

            // Always reports the click as handled.
            return true;
        }
    }
}
