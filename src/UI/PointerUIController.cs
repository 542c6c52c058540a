/*
 * Drives the pointer's LineRenderer and cycles the pointer display options, passing cursor
 * visibility on to the injected PointerObject. Initialise must run first, because every method
 * uses the object and line it stores. SetPointerLine draws either a short straight ray or a bent
 * line toward an actual target. ChangeControllerModelType and ChangePointerCursorType step through
 * their enums, and the current values are exposed as strings.
 */
using Flutter.Enums;
using Flutter.Extensions;
using UnityEngine;
using Zenject;

namespace Flutter.UI
{
    public class PointerUIController
    {
        /// <summary>
        /// Keeps the enum's default value until ChangeControllerModelType first runs.
        /// </summary>
        public PointerModelType CurrentController;
        public PointerCursorType CurrentPointerCursor;

        private PointerObject _pointerObject;
        private LineRenderer _pointerLine;

        /// <summary>
        /// Number of points in the bent line, counting the start point at index 0.
        /// </summary>
        private const int DragLineSegments = 10;

        /// <summary>
        /// Private injection method called by Zenject; it finds the LineRenderer under the
        /// PointerObject and starts the cursor as an icon.
        /// </summary>
        [Inject]
        private void Initialise(PointerObject pointerObject)
        {
            _pointerObject = pointerObject;
            _pointerLine = pointerObject.transform.SearchForNamedChild<LineRenderer>("PointerLine");
            CurrentPointerCursor = PointerCursorType.Icon;
            _pointerLine.enabled = true;
        }

        public void SetPointerLine(Vector3 rotationCentrePoint, Quaternion pointerAngle, float pointerDistance, Vector3? actualTargetPosition = null)
        {
            // Nothing is redrawn while the line is disabled, so the last drawn shape stays.
            if (_pointerLine != null && _pointerLine.enabled)
            {
                _pointerLine.widthMultiplier = 4f;
                _pointerLine.transform.position = rotationCentrePoint;
                _pointerLine.SetPosition(0, rotationCentrePoint);

                // A target at exactly Vector3.zero counts the same as no target and gets the
                // straight line.
                if (actualTargetPosition != null && actualTargetPosition != Vector3.zero)
                {
                    // Both vectors are relative to the centre point: the direction the pointer
                    // aims, and the offset to the real target.
                    var targetPosition = pointerAngle * Vector3.forward * pointerDistance;

                    var actualPosition = actualTargetPosition.Value - rotationCentrePoint;
                    _pointerLine.positionCount = DragLineSegments;
                    // Point i uses f = i / 10 and lerps between the scaled aimed and actual
                    // offsets by f itself, so the line leaves along the aim and bends toward the
                    // target. Example: i = 5 gives 0.25 aimed + 0.25 actual, and the last point, i
                    // = 9, gives 0.09 aimed + 0.81 actual.
                    for (int i = 1; i < DragLineSegments; i++)
                    {
                        float normaliseDistance = ((float)i / DragLineSegments);
                        var virtualTargetPosition = targetPosition * normaliseDistance;
                        var actualTargetLerpPosition = actualPosition * normaliseDistance;
                        var linePositionModifier = Vector3.Lerp(virtualTargetPosition, actualTargetLerpPosition, normaliseDistance);
                        _pointerLine.SetPosition(i, rotationCentrePoint + linePositionModifier);
                    }
                }
                else
                {
                    // Without a target, draws a thinner two-point ray reaching 60% of the pointer
                    // distance.
                    _pointerLine.widthMultiplier = 1f;
                    var targetPosition = rotationCentrePoint + pointerAngle * Vector3.forward * pointerDistance * .6f;
                    _pointerLine.positionCount = 2;
                    _pointerLine.SetPosition(1, targetPosition);
                }
            }
        }

        /// <summary>
        /// Cycles GoogleModel to DebugLine to None and back. The line is enabled only on entering
        /// DebugLine; any other value is left unchanged.
        /// </summary>
        public void ChangeControllerModelType()
        {
            switch (CurrentController)
            {
                case PointerModelType.GoogleModel:
                    _pointerLine.enabled = true;
                    CurrentController = PointerModelType.DebugLine;
                    break;
                case PointerModelType.DebugLine:
                    _pointerLine.enabled = false;
                    CurrentController = PointerModelType.None;
                    break;
                case PointerModelType.None:
                    _pointerLine.enabled = false;
                    CurrentController = PointerModelType.GoogleModel;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Cycles Icon, Dot, ColoredDot, None and back to Icon, with unknown values going to Icon.
        /// The cursor is hidden only for None.
        /// </summary>
        public void ChangePointerCursorType()
        {
            switch (CurrentPointerCursor)
            {
                case PointerCursorType.Icon:
                    CurrentPointerCursor = PointerCursorType.Dot;
                    break;
                case PointerCursorType.Dot:
                    CurrentPointerCursor = PointerCursorType.ColoredDot;
                    break;
                case PointerCursorType.ColoredDot:
                    CurrentPointerCursor = PointerCursorType.None;
                    break;
                case PointerCursorType.None:
                default:
                    CurrentPointerCursor = PointerCursorType.Icon;
                    break;
            }

            _pointerObject.ShowPointer(CurrentPointerCursor != PointerCursorType.None);
        }

        public string GetCurrentPointerCursor()
        {
            return CurrentPointerCursor.ToString();
        }

        public string GetCurrentControllerModel()
        {
            return CurrentController.ToString();
        }

        public void SetPointerObjectHighlightColor(Color colorToSet)
        {
            _pointerObject.SetHighlightSpriteColor(colorToSet);
        }

        public void ShowPointer(bool enabled)
        {
            if (_pointerObject != null)
            {
                _pointerObject.ShowPointer(enabled);
            }
        }

        /// <summary>
        /// Unity's object truthiness test is also false for a destroyed LineRenderer.
        /// </summary>
        public void ShowLaserLine(bool laserOn)
        {
            if (_pointerLine)
            {
                _pointerLine.enabled = laserOn;
            }
        }
    }
}
