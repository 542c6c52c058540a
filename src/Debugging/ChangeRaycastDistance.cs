/*
 * Debug sign that cycles the global maximum raycast distance through a fixed list on each click
 * and shows the value now in use.
 */
using Flutter.UI;
using UnityEngine;

namespace Flutter.Debugging
{
    public class ChangeRaycastDistance : Interaction.ClickableObject
    {
        #region Private Members

        //array of float of values to change to.
        public float[] RayCastDistances = new float[7] {3, 5, 10, 15, 20, 25, 30};

        /// <summary>
        /// Starts at index 4, so with the default array the distance is set to 20 on injection.
        /// </summary>
        private int _iterator = 4;
        private SignPost _signpost;
        private GlobalSettings _settings;

        [Zenject.Inject]
        public void Initialise(GlobalSettings settings)
        {
            _settings = settings;
            // Overwrites the global setting as soon as this object is injected, which needs at
            // least five entries in the array.
            _settings.MaxRaycastDistance = RayCastDistances[_iterator];

            _signpost = GetComponent<SignPost>();
            _signpost.SetText(string.Format("Current RayCast Distance: {0}{1}Click to change", _settings.MaxRaycastDistance, System.Environment.NewLine));
        }

        #endregion

        #region Override Methods

        /// <summary>
        /// Called when this object is clicked
        /// </summary>
        public override void OnTargetClick()
        {
            // An empty array leaves the distance unchanged.
            if (RayCastDistances.Length != 0)
            {
                _iterator++;

                // Wraps around: after index 6 (30) the next click goes back to index 0 (3).
                _iterator = _iterator < RayCastDistances.Length ? _iterator : 0;

                _settings.MaxRaycastDistance = RayCastDistances[_iterator];

                _signpost.SetText(string.Format("Current RayCast Distance: {0}{1}Click to change", _settings.MaxRaycastDistance, System.Environment.NewLine));
            }
            base.OnTargetClick();
        }

        #endregion
    }
}
