/*
 * Debug sign that shows the current controller model and, on each click, asks PointerUIController
 * to switch model type, then rewrites its text.
 */
using Flutter.UI;
using System;
using Flutter.Interaction;


namespace Flutter.Debugging
{
    public class ChangeControllerSign : ClickableObject
    {
        #region Private Members

        private PointerUIController _pointerUIController;
        private SignPost _signPost;

        #endregion
        
        /// <summary>
        /// Zenject method injection; the SignPost must be on the same GameObject, since
        /// GetComponent finds it there.
        /// </summary>
        [Zenject.Inject]
        public void Initialise(PointerUIController pointerUIController)
        {
            _pointerUIController = pointerUIController;
            _signPost = GetComponent<SignPost>();
            _signPost.SetText(string.Format("Current Model: {0} {1}Click to change",
                _pointerUIController.GetCurrentControllerModel(), Environment.NewLine));
        }

        /// <summary>
        /// Called when this object is clicked
        /// </summary>
        public override void OnTargetClick()
        {
            _pointerUIController.ChangeControllerModelType();
            _signPost.SetText(string.Format("Current Model: {0} {1}Click to change",
                _pointerUIController.GetCurrentControllerModel(), Environment.NewLine));
            // Base click handling runs after the switch and the text update.
            base.OnTargetClick();
        }
    }
}
