/*
 * Waits for the player to click a ClickableObject, which can be marked with a god ray while the
 * quest is active. The click handler is subscribed in the constructor and removes the ray.
 * OnActive clears the clicked flag, so clicks before activation do not count. The object is made
 * targetable on activation, and this class does not switch that off again.
 */
using Flutter.Characters.Butterfly;
using Flutter.Data;
using Flutter.Enums;
using Flutter.Interaction;
using Flutter.UI;
using System;
using UnityEngine;
using Logger = Flutter.Core.Logger.Logger;

namespace Flutter.Quest
{
    public class QuestWaitForObjectClick : QuestNode
    {
        private ClickableObject _clickObject;
        private bool _showGodRay;
        private GodRay _godRay;
        private GodRay.Factory _godRayFactory;
        private bool _isClicked;

        public QuestWaitForObjectClick(string id, int day, ClickableObject clickObject, bool showGodray, GodRay.Factory godRayFactory, Action onActivate, Action onComplete) : base(id, day)
        {
            _clickObject = clickObject;
            _showGodRay = showGodray;
            _godRayFactory = godRayFactory;

            OnActivateAction = onActivate;
            OnCompleteAction = onComplete;

            // The handler is registered from construction, so it runs even while the quest is
            // inactive.
            clickObject.OnTargetClicked += HandleOnTargetClicked;
        }

        /// <summary>
        /// This constructor leaves OnActivateAction and OnCompleteAction unset.
        /// </summary>
        public QuestWaitForObjectClick(string id, int day, ClickableObject clickObject, bool showGodray, GodRay.Factory godRayFactory) : base(id, day)
        {
            _clickObject = clickObject;
            _showGodRay = showGodray;
            _godRayFactory = godRayFactory;

            clickObject.OnTargetClicked += HandleOnTargetClicked;
        }

        void HandleOnTargetClicked(ClickableObject clickableObject)
        {
            _isClicked = true;
            if (_godRay != null)
            {
                _godRay.FadeAndDestroy();
                // Clearing the field stops a second click from fading the same ray again.
                _godRay = null;
            }
        }

        public override void OnActive()
        {
            _isClicked = false;
            // The activate action may first move the object (the capybara is warped to where it sleeps)
            base.OnActive();
            // The ray is created after the base activation, so it appears where the activate
            // action has left the object.
            if (_showGodRay)
            {
                _godRay = _godRayFactory.Create(_clickObject.transform.position);
            }

            _clickObject.IsTargetable = true;
        }

        public override bool CheckCompleted()
        {
            return _isClicked;
        }
    }
}
