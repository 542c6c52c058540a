/*
 * Listener signature taking the focused observable and a float focus time.
 */
namespace Flutter.Interaction
{
    public delegate void OnViewFocusedHandler(IViewObservable observedObject, float focusTime);
}
