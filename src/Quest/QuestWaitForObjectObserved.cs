/*
 * Completes once the observed object reports a view focus of at least 0.1 seconds after
 * activation.
 */
using Flutter.Characters.Butterfly;
using Flutter.Data;
using Flutter.Interaction;
using Flutter.UI;
using UnityEngine;
using Logger = Flutter.Core.Logger.Logger;

namespace Flutter.Quest
{
    public class QuestWaitForObjectObserved : QuestNode
    {
        private IViewObservable _observeObject;

        private bool _isObserved;
        private float _observeTime;

        public QuestWaitForObjectObserved(string id, int day, IViewObservable observeObject) : base(id, day)
        {
            _observeObject = observeObject;

            // This is the minimum focus time, in the same units as the focusTime argument, that
            // counts as observed.
            _observeTime = 0.1f;

            _observeObject.OnViewFocused += HandleOnViewFocused;
        }

        void HandleOnViewFocused(IViewObservable observeObject, float focusTime)
        {
            // only once
            if (!_isObserved)
            {
                // Once true, this stays true until OnActive resets it. A focus shorter than 0.1
                // leaves it false.
                _isObserved = focusTime >= _observeTime;
            }
        }

        public override void OnActive()
        {
            _isObserved = false;
            base.OnActive();
        }

        public override bool CheckCompleted()
        {
            return _isObserved;
        }
    }
}
