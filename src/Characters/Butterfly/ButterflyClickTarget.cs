/*
 * Makes a butterfly clickable with the inspect stick. A click that ButterflyManager accepts marks
 * the butterfly focused and puts its AI into inspection mode, and the pointer is hidden while the
 * butterfly flies to the stick and while it is inspected.
 */
using Flutter.Enums;
using Flutter.Interaction;
using Flutter.Managers;
using UnityEngine;
using Zenject;

namespace Flutter.Characters.Butterfly
{
    [RequireComponent(typeof(ButterflyController))]
    public class ButterflyClickTarget : ClickableObject
    {
        private ButterflyController _controller;
        private ButterflyManager _butterflyManager;
        private InspectStickManager _stickInspectManager;

        public override UIPointerType PointerType
        {
            get
            {
                if (_controller.IsFlyingToInspect || _controller.IsBeingInspected)
                {
                    return UIPointerType.Hidden;
                }

                return UIPointerType.Butterfly;
            }
        }

        /// <summary>
        /// Called by Zenject injection; RequireComponent ensures the controller is on the same
        /// GameObject.
        /// </summary>
        [Inject] private void Initialise(ButterflyManager butterflyManager, InspectStickManager stickInspectManager)
        {
            _butterflyManager = butterflyManager;
            _stickInspectManager = stickInspectManager;
            _controller = GetComponent<ButterflyController>();
        }

        public override bool ToolCanInteract(UITool tool)
        {
            return tool == UITool.InspectStick;
        }

        public override void OnTargetClick()
        {
            // Skipped when the butterfly is already focused or the manager refuses; base click
            // handling runs either way.
            if (_controller.IsInspectFocused == false &&
                _butterflyManager.InspectButterfly(_controller, UITool.InspectStick))
            {
                _controller.IsInspectFocused = true;
                _controller.AI.SetInspectionMode(true);
            }

            base.OnTargetClick();
        }

        public void Inspect()
        {
            _stickInspectManager.InspectButterfly(_controller);
        }
    }
}
