/*
 * Holds inspector-tuned values for dragging, fading, raycasting, player height and the journal.
 * GlobalInstaller binds this component, so other classes receive these values by injection rather
 * than holding constants.
 */
using UnityEngine;

namespace Flutter
{
    public class GlobalSettings : MonoBehaviour
    {
        [Tooltip("The maxiumum force applied to objects when dragging.  Higher numbers = more responsive. Lower numbers = less Physics bugs")]
        public float DragObjectMoveForce = 50;

        [Tooltip("The force applied to objects when Snapping into place.  Higher numbers = more responsive. Lower numbers = less Physics bugs")]
        public float DragObjectSnapForce = 100;

        [Tooltip("The length of time that should pass before fading an object out after it has been dropped rather than placed")]
        public float ObjectFadeWaitTimer = 1;

        [Tooltip("The length of time objects should spend fading in and out")]
        public float ObjectFadeTimer = 1;

        [Tooltip("The maximum distance a ray should be cast")]
        public float MaxRaycastDistance = 3;

        [Tooltip("The Height of the player")]
        public float PlayerHeight = 1.8f;

        [Tooltip("Photo fade in duration")]
        public float PhotoFadeInDuration = 3.0f;

        /// <summary>
        /// The color components are 0–1 floats, and alpha defaults to 1.
        /// </summary>
        [Tooltip("Ink color for journal")]
        public Color JournalInkColor = new Color(0.302f, 0.384f, 0.545f);

        [Tooltip("Journal text size")]
        public int JournalTextSize = 82;
    }
}
