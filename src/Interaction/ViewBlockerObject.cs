/*
 * Overrides the view enter, exit and focus callbacks with empty bodies, so this observable reacts
 * to none of them.
 */
using System;

namespace Flutter.Interaction
{
    public class ViewBlockerObject : ViewObservableObject
    {
        public override void OnViewEnter()
        {

        }

        public override void OnViewExit()
        {

        }

        public override void OnViewFocus(TimeSpan timeFocused)
        {

        }
    }
}
