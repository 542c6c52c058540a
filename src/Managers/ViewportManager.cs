/*
 * Works out which view-observable object the camera is looking at. Every fourth tick a sphere is
 * swept forward from the camera. The nearest enabled IViewObservable it hits becomes the viewed
 * object: a change sends OnViewExit to the old object and OnViewEnter to the new one, and every
 * check sends OnViewFocus with the time spent in focus. IsVisible and GetViewAngle give angle
 * tests against the camera.
 */
using System;
using System.Linq;
using Flutter.Interaction;
using UnityEngine;
using Zenject;

namespace Flutter.Managers
{
    public class ViewportManager : ITickable
    {
        private Camera _mainCamera;

        public float ViewRadius = 0.35f;
        public float ViewDistance = 20f;

        private IViewObservable _currentlyViewedObject;
        private DateTime _focusTime;

        [Inject]
        public void Initialise(Camera camera)
        {
            _mainCamera = camera;
        }

        private int frameLimiter = 0;

        public void Tick()
        {
            // Ticks 1 to 3 do nothing. Tick 4 passes the test, resets the counter and runs the
            // check, so the check runs on every fourth tick.
            frameLimiter++;

            if (frameLimiter > 3)
            {
                frameLimiter = 0;
                CheckForViewFocus();
            }
        }

        private void CheckForViewFocus()
        {
            var headPos = _mainCamera.transform.position;
            var headRot = _mainCamera.transform.rotation;

            bool foundOne = false;
            // With the defaults, this sweeps a 0.35 radius sphere up to 20 units along the
            // camera's forward direction.
            var hits = Physics.SphereCastAll(headPos, ViewRadius, headRot * Vector3.forward, ViewDistance);

            // Sorting by distance lets the nearest enabled observable win. Colliders without one,
            // or disabled ones, are skipped, so an object behind them can still be chosen.
            foreach (var hit in hits.OrderBy(i => i.distance))
            {
                var observable = hit.collider.GetComponent<IViewObservable>();
                if (observable != null && observable.IsEnabled)
                {
                    if (_currentlyViewedObject != observable)
                    {
                        if (_currentlyViewedObject != null)
                            _currentlyViewedObject.OnViewExit();

                        _currentlyViewedObject = observable;
                        _currentlyViewedObject.OnViewEnter();

                        _focusTime = DateTime.Now;
                    }

                    // _focusTime is only reset on a change of object, so this is the time since
                    // the current object was entered.
                    _currentlyViewedObject.OnViewFocus(DateTime.Now - _focusTime);

                    foundOne = true;
                    break;
                }
            }

            // When nothing qualifies, the previous object is told it was exited and is cleared.
            if (!foundOne && _currentlyViewedObject != null)
            {
                _currentlyViewedObject.OnViewExit();
                _currentlyViewedObject = null;
            }
        }

        public bool IsVisible(Vector3 target, float maxViewAngle = 65f)
        {
            return GetViewAngle(target) < maxViewAngle;
        }

        public float GetViewAngle(Vector3 target)
        {
            // Angle in degrees between the camera's rotation and a rotation looking from the
            // camera towards the target. IsVisible compares it against 65 by default.
            return Quaternion.Angle(_mainCamera.transform.rotation,
                Quaternion.LookRotation(target - _mainCamera.transform.position));
        }
    }
}
