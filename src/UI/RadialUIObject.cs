using System.Collections.Generic;
using Flutter.Enums;
using Flutter.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace Flutter.UI
{
    /// <summary>
    /// The tool belt: a ring of the tools the player carries, one of them picked by where the thumb touches the touchpad.
    /// Each tool's icon is the child Image named after the tool ("Book", "Camera", "InspectStick", "Torch").
    /// </summary>
    public class RadialUIObject : MonoBehaviour
    {
        /// <summary>
        /// Only these tools go on the belt; anything else in the available list is dropped.
        /// </summary>
        private static readonly UITool[] BeltTools = { UITool.Book, UITool.Camera, UITool.InspectStick, UITool.Torch };

        // Touches this close to the middle of the touchpad pick nothing
        private const float DeadZone = 0.2f;
        private const float SelectedScale = 1.3f;

        [Tooltip("The distance of the icons from the middle of the ring")]
        public float IconRadius = 0.1f;

        private readonly List<UITool> _tools = new List<UITool>();
        private readonly List<UITool> _highlights = new List<UITool>();
        private UITool _currentToolSelection = UITool.Interact;

        public UITool CurrentToolSelection => _currentToolSelection;

        public void ShowToolbelt(bool show)
        {
            gameObject.SetActive(show);
        }

        public void SetAvailableTools(IList<UITool> tools)
        {
            _tools.Clear();
            foreach (var tool in tools)
            {
                if (System.Array.IndexOf(BeltTools, tool) >= 0)
                {
                    _tools.Add(tool);
                }
            }

            // The selection survives when still available; otherwise it falls to the first tool,
            // or Interact on an empty belt.
            if (!_tools.Contains(_currentToolSelection))
            {
                _currentToolSelection = _tools.Count > 0 ? _tools[0] : UITool.Interact;
            }

            UpdateIcons();
        }

        public void UpdateCurrentTools(IList<UITool> tools)
        {
            SetAvailableTools(tools);
        }

        public void HighlightTool(UITool tool, bool enabled)
        {
            // Removing first keeps at most one entry per tool.
            _highlights.Remove(tool);
            if (enabled)
            {
                _highlights.Add(tool);
            }

            UpdateIcons();
        }

        public void SetSelectedToolImmediate(UITool tool)
        {
            // Not checked against the belt; a tool not on it leaves every icon at normal size.
            _currentToolSelection = tool;
            UpdateIcons();
        }

        private void Update()
        {
            if (_tools.Count == 0 || !GvrControllerInput.IsTouching)
            {
                return;
            }

            var fromMiddle = GvrControllerInput.TouchPos - new Vector2(0.5f, 0.5f);
            if (fromMiddle.magnitude < DeadZone)
            {
                return;
            }

            // Clockwise from the top of the touchpad (its y grows downwards); tool i sits at i steps round the ring
            var angle = Mathf.Atan2(fromMiddle.x, -fromMiddle.y) * Mathf.Rad2Deg;
            var step = 360f / _tools.Count;
            // Adding 360 keeps the angle positive and 0.5 rounds to the nearest tool: with 4 tools
            // a touch at -30° gives 330/90 + 0.5 = 4.17, index 0, the top tool.
            var index = (int)((angle + 360f) / step + 0.5f) % _tools.Count;

            if (_tools[index] != _currentToolSelection)
            {
                _currentToolSelection = _tools[index];
                UpdateIcons();
            }
        }

        private void UpdateIcons()
        {
            foreach (var tool in BeltTools)
            {
                var icon = transform.SearchForNamedChild<Image>(tool.ToString());
                if (icon == null)
                {
                    continue;
                }

                var index = _tools.IndexOf(tool);
                icon.gameObject.SetActive(index >= 0);
                if (index < 0)
                {
                    continue;
                }

                var angle = index * 2f * Mathf.PI / _tools.Count;
                // Sin for x and cos for y put tool 0 at the top and go clockwise, matching the
                // touch angle.
                icon.transform.localPosition = new Vector3(Mathf.Sin(angle), Mathf.Cos(angle), 0f) * IconRadius;
                icon.transform.localScale = Vector3.one * (tool == _currentToolSelection ? SelectedScale : 1f);
                icon.color = _highlights.Contains(tool) ? Color.yellow : Color.white;
            }
        }
    }
}
