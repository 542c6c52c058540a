using System;

namespace Flutter.Interaction
{
    /// <summary>
    /// Something the ViewportManager tells when the player's head looks at it, keeps looking, and looks away.
    /// </summary>
    public interface IViewObservable
    {
        event OnViewFocusedHandler OnViewFocused;

        bool IsEnabled { get; }

        void OnViewEnter();

        void OnViewExit();

        /// <summary>
        /// Called while the look continues, with how long it has lasted.
        /// </summary>
        void OnViewFocus(TimeSpan timeFocused);
    }
}
