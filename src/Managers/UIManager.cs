/*
 * Tracks a single visibility flag, which starts false and flips on each Toggle; OnSwipe does
 * nothing.
 */
using UnityEngine;
using Zenject;

namespace Flutter.Managers
{
    public class UIManager
    {
        private bool _isVisible;

        [Inject]
        public void Initialise()
        {
            _isVisible = false;
        }

        public void Toggle()
        {
            _isVisible = !_isVisible;
        }

        public void OnSwipe(bool swipeLeft)
        {
        }

        public bool IsVisible()
        {
            return _isVisible;
        }
    }
}
