/*
 * Base component for objects that react to being looked at. Callers report view entry, focus time
 * and exit, and a long enough focus sets a lasting observed flag and raises OnViewFocused.
 */
using System;
using UnityEngine;

namespace Flutter.Interaction
{
    public class ViewObservableObject : MonoBehaviour, IViewObservable
    {
        public event OnViewFocusedHandler OnViewFocused;

        public float FocusTimer = 4;

        private bool _isFocused;

        // returns if this object has ever been observed
        // useful for checking if objects have been seen or are still in view
        public bool HasBeenObserved { get; set; }
        public bool IsEnabled { get; set; }

        protected virtual void Awake()
        {
            IsEnabled = true;
        }
        protected virtual void Start()
        {
            
        }

        public bool IsFocused => _isFocused;

        public virtual void OnViewEnter() { }

        public virtual void OnViewExit()
        {
            _isFocused = false;
        }

        /// <summary>
        /// Only focus longer than FocusTimer counts. With the default 4, a call with 3.9 s does
        /// nothing, while 4.1 s marks the object observed and focused and raises the event with
        /// 4.1. Every later call above the limit raises it again.
        /// </summary>
        public virtual void OnViewFocus(TimeSpan timeFocused)
        {
            if(IsEnabled)
            {
                if (timeFocused.TotalSeconds > FocusTimer)
                {
                    HasBeenObserved = true;
                    _isFocused = true;

                    if (OnViewFocused != null)
                        OnViewFocused(this, (float)timeFocused.TotalSeconds);
                }
            }
        }
    }
}
