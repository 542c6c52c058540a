/*
 * Holds the set of tools the player owns and routes controller input to the manager of the
 * selected tool. Initialise registers each injected manager, which receives this object back
 * through RegisterToolManager, and then grants Interact, which becomes current because no tool is
 * active yet. _currentToolManager is only assigned in SetCurrentTool, which hides the previous
 * manager, shows the new one and raises OnToolChanged. Clicks, swipes, pose updates and raycast
 * settings go to the current manager, while touch events go to every registered manager.
 * Controller tooltips are found lazily under the controller model and set by location.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Flutter.Data;
using Flutter.Debugging;
using Flutter.Enums;
using Flutter.Extensions;
using Flutter.Interaction;
using Flutter.Objects;
using Flutter.UI;
using UnityEngine;
using UnityEngine.Assertions;
using Zenject;

namespace Flutter.Managers
{
    public class ToolManager
    {
        /// <summary>
        /// Starts as None; Initialise makes it Interact through AddTool.
        /// </summary>
        private UITool _currentTool = UITool.None;

        //Cached active tool for button events. 
        private UITool? _activeTool;

        private PlayerRoot _player;

        private GvrArmModel _armModel;
        private GvrControllerVisual _controllerModel;

        /// <summary>
        /// Tools the player owns. AddTool never adds a duplicate.
        /// </summary>
        private IList<UITool> _tools = new List<UITool>();
        /// <summary>
        /// Order matters here. SetCurrentTool and GetManagerForTarget both take the first manager
        /// that matches, so earlier entries win. Initialise adds them as camera, book, torch,
        /// stick, teleport, interact, then tool selection.
        /// </summary>
        private IList<ManagerBase> _toolManagers = new List<ManagerBase>();
        private ManagerBase _currentToolManager;
        private ManagerBase _interactToolManager;
        private ToolSelectionManager _toolSelectionManager;
        private InspectStickManager _stickInspectManager;

        /// <summary>
        /// AddTool and RemoveTool update this for Teleport even when the list itself did not
        /// change.
        /// </summary>
        private bool _hasTeleportTool;
        private bool _isUserToolChangesEnabled = true;
        
        /// <summary>
        /// Memo for GetManagerForTarget: asking again for the same target returns this manager
        /// without a search. AddTool clears _cachedTarget so that a newly granted tool is taken
        /// into account.
        /// </summary>
        private ManagerBase _cachedManagerForTarget;
        private TargetableObjectBase _cachedTarget;

        public event ToolChangedHandler OnToolChanged;

        public ManagerBase CurrentToolManager => _currentToolManager;

        public UITool CurrentTool => _currentTool;

        public IList<UITool> AvailableTools => _tools;

        public bool CanTeleport => _hasTeleportTool;

        [Inject]
        public void Initialise(PointerUIController pointerController, ButterflyManager butterflyManager,
            GlobalSettings settings, PlayerRoot player, GvrArmModel armModel, GvrControllerVisual controllerModel,
            CameraManager cameraManager, JournalManager bookManager, TorchManager torchManager,
            InspectStickManager stickInspectManager, TeleportManager teleportManager, InteractToolManager interactToolManager,
            ToolSelectionManager toolSelectionManager, DebuggingRoot debug)
        {
            _player = player;
            _armModel = armModel;
            _controllerModel = controllerModel;

            AddManager(cameraManager);
            _cameraManager = cameraManager;

            AddManager(bookManager);

            AddManager(torchManager);

            AddManager(stickInspectManager);
            _stickInspectManager = stickInspectManager;

            AddManager(teleportManager);

            AddManager(interactToolManager);

            AddManager(toolSelectionManager);
            // Fallback for the raycast queries when there is no current manager.
            _interactToolManager = interactToolManager;
            _toolSelectionManager = toolSelectionManager;

            // _activeTool is still null here, so AddTool switches to Interact and shows
            // interactToolManager. This works only because every manager has been added above.
            AddTool(UITool.Interact);

            // Reads _toolSelectionManager, so it must run after that field is set.
            SetBaseTooltips();
        }

        private void AddManager(ManagerBase manager)
        {
            _toolManagers.Add(manager);
            manager.RegisterToolManager(this);
        }

        public void AddTool(UITool tool)
        {
            // _cachedTarget is reset because owning a new tool can change which manager a target
            // maps to.
            if (!_tools.Contains(tool))
            {
                _tools.Add(tool);
                _cachedTarget = null;

                // A new tool becomes current only while nothing is active. After Initialise the
                // active tool is Interact, so tools granted later, such as those from
                // PostDeserialise, are added without switching.
                if (_activeTool == null || _activeTool == UITool.None)
                    SetCurrentTool(tool);
            }

            // This sits outside the Contains check, so repeated grants still set the flag.
            if (tool == UITool.Teleport)
                _hasTeleportTool = true;
        }

        public void HighlightTool(UITool tool, bool enabled)
        {
            _toolSelectionManager.HighlightTool(tool, enabled);
        }

        /// <summary>
        /// Returns whether the current manager handled the click. Example: the current tool is
        /// Interact, the player owns the Torch, and the target accepts the Torch. The code switches
        /// to Torch, and TorchManager.OnClick toggles the torch and returns true. The InspectStick
        /// is never auto-selected; it has to be chosen from the toolbelt.
        /// </summary>
        public bool OnClick(TargetableObjectBase target, Vector3 position)
        {
            //Tool Selection use-case
            if (CurrentTool == UITool.ToolSelection)
            {
                //Change the current tool and return back to interact
                SetCurrentTool(_toolSelectionManager.CurrentToolSelection);
                // The selection click itself counts as handled and is not passed to any manager.
                return true;
            }

            //Simplify toggling behaviour for main tools
            if (CurrentTool != UITool.InspectStick && CurrentTool != UITool.Book && CurrentTool != UITool.Camera)
            {
                var manager = GetManagerForTarget(target);

                if (manager != null && manager.ToolType != UITool.InspectStick)
                    SetCurrentTool(manager.ToolType);
            }

            if (CurrentToolManager != null)
            {
                var result = CurrentToolManager.OnClick();

                // Teleport lasts for one click: after the manager handles it, the tool reverts to
                // Interact, but the click's result is still returned.
                if (CurrentTool == UITool.Teleport)
                    SetCurrentTool(UITool.Interact);

                return result;
            }

            return false;
        }

        /// <summary>
        /// Restores granted tools from saved world data. Interact is already active, so none of
        /// these become current.
        /// </summary>
        public void PostDeserialise(WorldData worldData)
        {
            if (worldData.BookHasBeenPickedUp)
                AddTool(UITool.Book);

            if (worldData.CameraHasBeenPickedUp)
                AddTool(UITool.Camera);

            if (worldData.InspectStickHasBeenPickedUp)
            {
                AddTool(UITool.InspectStick);
                // Called only when a saved game records the stick as picked up.
                _stickInspectManager.HideStick();
            }
        }

        public void OnHorizontalSwipe(bool swipeLeft)
        {
            if (CurrentToolManager != null)
            {
                CurrentToolManager.OnHorizontalSwipe(swipeLeft);
            }
        }

        public void OnVerticalSwipe(bool swipeUp)
        {
            if (CurrentToolManager != null)
            {
                CurrentToolManager.OnVerticalSwipe(swipeUp);
            }
        }

        /// <summary>
        /// Broadcast to every registered manager, whichever tool is current.
        /// </summary>
        public void OnTouchPosition(Vector2 position)
        {
            foreach (var manager in _toolManagers)
            {
                manager.OnTouchPosition(position);
            }
        }

        public void OnTouch(bool isTouching, Vector2 position)
        {
            foreach (var manager in _toolManagers)
            {
                manager.OnTouch(isTouching, position);
            }
        }

        public void UpdatePositionAndRotation(Vector3 playerPosition, Vector3 rotationCentrePoint, Quaternion playerRotation,
            Quaternion controllerRotation, Quaternion localWristRotation)
        {
            if (CurrentToolManager != null)
            {
                // rotationCentrePoint fills the parameter that TorchManager names
                // controllerPosition.
                CurrentToolManager.UpdatePositionAndRotation(playerPosition, rotationCentrePoint, playerRotation, controllerRotation);
            }
        }


        /// <summary>
        /// World position of the controller: the arm model's head-relative offset, rotated by the
        /// player's rotation and added to the player's position.
        /// </summary>
        public Vector3 GetRotationCentrePoint()
        {
            return _player.transform.position + _player.transform.rotation * _armModel.ControllerPositionFromHead;
        }

        /// <summary>
        /// Falls back to the interact manager when no manager is current, for example when the
        /// current tool is None.
        /// </summary>
        public float GetRaycastDistance()
        {
            if (CurrentToolManager != null)
                return CurrentToolManager.GetRaycastDistance();

            return _interactToolManager.GetRaycastDistance();
        }

        public LayerMask GetRaycastMask()
        {
            if (CurrentToolManager != null)
                return CurrentToolManager.GetRaycastMask();

            return _interactToolManager.GetRaycastMask();
        }

        public void RemoveTool(UITool tool)
        {
            // None is never removed. Removing the tool in hand drops the player back to Interact.
            if (_tools.Contains(tool) && tool != UITool.None)
            {
                _tools.Remove(tool);

                if (_currentTool == tool)
                    SetCurrentTool(UITool.Interact);
            }

            if (tool == UITool.Teleport)
                _hasTeleportTool = false;
        }

        /// <summary>
        /// Always raises OnToolChanged, even if the tool is unchanged. The new manager is shown
        /// again even when it was already current. With keepCurrentTool the previous manager stays
        /// visible. If no manager matches, the error is logged but the tool still changes and
        /// _currentToolManager becomes null.
        /// </summary>
        public void SetCurrentTool(UITool tool, bool keepCurrentTool = false)
        {
            _currentTool = tool;
            _activeTool = tool;

            var manager = _toolManagers.FirstOrDefault(i => i.ToolType == tool);

            if (_currentToolManager != null && _currentToolManager != manager && !keepCurrentTool)
                _currentToolManager.OnVisibilityChanged(false);

            _currentToolManager = manager;

            if (_currentToolManager != null)
                _currentToolManager.OnVisibilityChanged(true);

            if (manager == null && tool != UITool.None)
                Debug.LogErrorFormat("Current Tool: {0} not found in ToolManagers stored in PointerManager", tool);

            if (OnToolChanged != null)
                OnToolChanged.Invoke(tool);
        }

        /// <summary>
        /// Any tool other than Interact uses the target's own answer. With Interact: the answer is
        /// true if the target accepts Interact. Otherwise it is false if the target accepts the
        /// stick, or accepts Teleport while Teleport is not owned. In every other case it is true,
        /// so a target that accepts only the Book passes.
        /// </summary>
        public bool CurrentToolCanInteract(TargetableObjectBase target)
        {
            if (!target.IsTargetable)
            {
                return false;
            }

            if (CurrentTool == UITool.Interact)
            {
                var result = target.ToolCanInteract(CurrentTool);

                if (result)
                    return true;
            }


            if (CurrentTool != UITool.Interact)
                return target.ToolCanInteract(CurrentTool);

            if (CurrentTool == UITool.Interact && target.ToolCanInteract(UITool.InspectStick))
            {
                return false;
            }

            if (target.ToolCanInteract(UITool.Teleport) && !_tools.Contains(UITool.Teleport))
            {
                return false;
            }

            return target != null;
        }

        /// <summary>
        /// Only the Book, Camera, InspectStick and Torch count; Interact, Teleport and
        /// ToolSelection do not.
        /// </summary>
        public bool HasToolInBelt
        {
            get
            {
                return _tools.Contains(UITool.Book)
                       || _tools.Contains(UITool.Camera)
                       || _tools.Contains(UITool.InspectStick)
                       || _tools.Contains(UITool.Torch);
            }
        }

        /// <summary>
        /// Takes the first registered manager whose tool the target accepts, and returns it only if
        /// that tool is owned. If the first match is not owned, the result is null even when a
        /// later matching tool is owned. Null results are cached too.
        /// </summary>
        public ManagerBase GetManagerForTarget(TargetableObjectBase target)
        {
            if (target == null)
                return null;

            if (target == _cachedTarget)
                return _cachedManagerForTarget;

            _cachedTarget = target;
            _cachedManagerForTarget = null;

            var manager = _toolManagers.FirstOrDefault(i => target.ToolCanInteract(i.ToolType));

            if (manager != null && _tools.Contains(manager.ToolType))
            {
                _cachedManagerForTarget = manager;
                return manager;
            }

            return null;
        }

        private CameraManager _cameraManager;

        /// <summary>
        /// The current manager gets first refusal through AppButtonChanged. Because of the
        /// short-circuit, the manager is not consulted at all while user tool changes are disabled.
        /// If it declines, the button opens the toolbelt from Interact or None when a belt tool is
        /// owned; from any other tool it returns to Interact.
        /// </summary>
        public void OnAppButtonDown()
        {
            //First try all tools
            if (_isUserToolChangesEnabled && !CurrentToolManager.AppButtonChanged(true))
            {
                if (CurrentTool == UITool.Interact || CurrentTool == UITool.None)
                {
                    if (HasToolInBelt)
                        SetCurrentTool(UITool.ToolSelection);
                }
                else
                {
                    SetCurrentTool(UITool.Interact);
                    // Now that Interact is current, this can turn the toolbelt tooltip yellow if
                    // any tool is highlighted.
                    _toolSelectionManager.UpdateHightlights();
                }
            }
        }

        public void EnableUserToolChanges(bool isEnabled)
        {
            _isUserToolChangesEnabled = isEnabled;
        }

        #region TOOLTIPS

        /// <summary>
        /// Searches on first use only. An empty but non-null result is kept, so a later access logs
        /// the error again without searching again.
        /// </summary>
        private IList<GvrTooltip> ToolTips
        {
            get
            {
                if (_tooltips == null)
                    CacheTooltipObjects();

                if (_tooltips == null || _tooltips.Count == 0)
                {
                    Debug.LogErrorFormat("Unable to find controller tooltips node");
                }

                return _tooltips;
            }
        }

        private IList<GvrTooltip> _tooltips;

        private void CacheTooltipObjects()
        {
            // Collects every GvrTooltip under the Canvas child of the controller model.
            var canvas = _controllerModel.transform.SearchForNamedChild<Canvas>("Canvas", true);
            _tooltips = canvas.GetComponentsInChildren<GvrTooltip>();
        }

        private GvrTooltip GetTooltip(GvrTooltip.Location location)
        {
            // Null when no tooltip has that location; SetTooltip handles that case.
            return ToolTips.FirstOrDefault(i => i.location == location);
        }

        /// <summary>
        /// Resting layout. The toolbelt label appears only when a belt tool is owned, and is yellow
        /// while highlights are pending. The outer touchpad label appears only when Teleport is
        /// owned.
        /// </summary>
        public void SetBaseTooltips()
        {
            SetTooltip(GvrTooltip.Location.AppButtonInside, (HasToolInBelt) ? "Toolbelt" : string.Empty, _toolSelectionManager.HasHightlights ? Color.yellow : Color.white);
            SetTooltip(GvrTooltip.Location.AppButtonOutside, string.Empty);
            SetTooltip(GvrTooltip.Location.TouchPadInside, "Interact");
            SetTooltip(GvrTooltip.Location.TouchPadOutside, AvailableTools.Contains(UITool.Teleport) ? "Rotate View" : string.Empty);
        }

        /// <summary>
        /// Null or empty text hides the tooltip object. The colour is white unless one is given.
        /// </summary>
        public void SetTooltip(GvrTooltip.Location location, string text, Color? color = null)
        {
            var tooltip = GetTooltip(location);

            if (tooltip != null)
            {
                tooltip.TooltipText.text = text;
                tooltip.gameObject.SetActive(!String.IsNullOrEmpty(text));
                tooltip.TooltipText.color = (color.HasValue) ? color.Value : Color.white;
            }
            else
                Debug.LogFormat("Unable to find tooltip for {0}", location);
        }

        #endregion
    }
}
