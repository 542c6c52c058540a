/*
 * Drives the radial toolbelt shown while ToolSelection is the current tool. Becoming visible loads
 * the owning ToolManager's available tools into the radial and repoints the tooltips to selecting
 * and cancelling; ToolManager.OnClick reads the radial's current choice back. It also keeps a list
 * of highlighted tools, which turns the toolbelt tooltip yellow while Interact is current.
 */
using System.Collections.Generic;
using System.Linq;
using Flutter.Enums;
using Flutter.Extensions;
using Flutter.Objects;
using Flutter.UI;
using UnityEngine;
using Zenject;

namespace Flutter.Managers
{
    public class ToolSelectionManager : ManagerBase
    {
        private RadialUIObject _radialBase;

        private bool _isRadialDisplayed;
        public bool IsRadialDisplayed => _isRadialDisplayed;

        public UITool CurrentToolSelection => _radialBase.CurrentToolSelection;

        private IList<UITool> _currentHighlights = new List<UITool>();
        public bool HasHightlights => _currentHighlights.Any();

        [Inject]
        public void Initialise(PlayerRoot player, GlobalSettings settings, GvrArmModel armModel, GvrTrackedController controllerTracked)
        {
            InitialiseBase(UITool.ToolSelection, player, settings, armModel);

            // The radial is found by name under the player and starts hidden.
            _radialBase = player.transform.SearchForNamedChild<RadialUIObject>("RadialUI", false);
            _radialBase.ShowToolbelt(false);
        }

        /// <summary>
        /// Called both on show and on hide. The tool list is pushed to the radial each time, but
        /// the tooltips are only changed when showing.
        /// </summary>
        public override void OnVisibilityChanged(bool isActive)
        {
            _isRadialDisplayed = isActive;
            _radialBase.SetAvailableTools(_toolManager.AvailableTools);
            _radialBase.ShowToolbelt(isActive);

            if (isActive)
            {
                _toolManager.SetTooltip(GvrTooltip.Location.TouchPadInside, "Select Tool");
                _toolManager.SetTooltip(GvrTooltip.Location.TouchPadOutside, string.Empty);

                _toolManager.SetTooltip(GvrTooltip.Location.AppButtonInside, "Cancel");
                _toolManager.SetTooltip(GvrTooltip.Location.AppButtonOutside, string.Empty);
            }

            UpdateHightlights();
        }

        /// <summary>
        /// A tool is stored once no matter how often it is enabled; disabling removes it.
        /// </summary>
        public void HighlightTool(UITool tool, bool enabled)
        {
            _radialBase.HighlightTool(tool,enabled);

            if (enabled && !_currentHighlights.Contains(tool))
                _currentHighlights.Add(tool);

            if(!enabled)
                _currentHighlights.Remove(tool);

            UpdateHightlights();
        }

        /// <summary>
        /// This only ever sets yellow. The white colour comes from SetBaseTooltips.
        /// </summary>
        public void UpdateHightlights()
        {
            if (_toolManager.CurrentTool == UITool.Interact && HasHightlights)
            {
                _toolManager.SetTooltip(GvrTooltip.Location.AppButtonInside, "Toolbelt", Color.yellow);
            }
        }

        public void UpdateTools()
        {
            _radialBase.UpdateCurrentTools(_toolManager.AvailableTools);
        }

        public void SetSelectedImmediate(UITool tool)
        {
            _radialBase.SetSelectedToolImmediate(tool);
        }
    }
}
