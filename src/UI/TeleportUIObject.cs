using System.Collections.Generic;
using UnityEngine;

namespace Flutter.UI
{
    /// <summary>
    /// The teleport pointer: the arc from the controller and the marker where the player would land, turned the way
    /// they would face and coloured by whether the way there is blocked.
    /// </summary>
    public class TeleportUIObject : MonoBehaviour
    {
        [Tooltip("The marker shown where the player would land")]
        public Transform Target;
        [Tooltip("The arc drawn from the controller to the target")]
        public LineRenderer Arc;
        public Color OpenColor = Color.white;
        public Color BlockedColor = Color.red;

        public void ShowPointer(bool show)
        {
            gameObject.SetActive(show);
        }

        /// <summary>
        /// Puts the marker at <paramref name="position"/>; Vector3.zero hides it.
        /// </summary>
        public void SetTarget(Vector3 position, bool isBlocked)
        {
            // Vector3.zero means no target, so a landing spot exactly at the world origin is
            // hidden too.
            Target.gameObject.SetActive(position != Vector3.zero);
            Target.position = position;

            var marker = Target.GetComponent<Renderer>();
            if (marker != null)
            {
                // Renderer.material gives this marker its own material instance, so the colour
                // does not reach other objects sharing it.
                marker.material.color = isBlocked ? BlockedColor : OpenColor;
            }
        }

        /// <summary>
        /// Turns the marker to the way the player would face (degrees about the vertical).
        /// </summary>
        public void SetTargetRotation(float angle, bool isRotating)
        {
            Target.rotation = Quaternion.Euler(0f, angle, 0f);
        }

        public void SetPointer(IList<Vector3> points)
        {
            // Set before the positions, as SetPosition only accepts indices below positionCount; a
            // shorter list also drops the old points.
            Arc.positionCount = points.Count;
            for (var i = 0; i < points.Count; i++)
            {
                Arc.SetPosition(i, points[i]);
            }
        }
    }
}
