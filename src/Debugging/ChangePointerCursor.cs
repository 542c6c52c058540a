/*
 * Debug sign that shows the current pointer cursor and, on each click, asks PointerUIController to
 * switch cursor type, then rewrites its text to the new cursor.
 */
using System;
using Flutter.UI;
using Flutter.Enums;
using Flutter.Interaction;
using Flutter.Managers;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zenject;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

namespace Flutter.Debugging
{
    public class ChangePointerCursor : ClickableObject
    {
        #region Private Members

        private SignPost _signPost;
        private PointerUIController _pointerUIController;

        #endregion

        [Zenject.Inject]
        public void Initialise(PointerUIController pointerUIController)
        {
            _pointerUIController = pointerUIController;
            _signPost = GetComponent<SignPost>();
            // Text is set once at injection so the sign is correct before the first click.
            _signPost.SetText(string.Format("Current Cursor: {0} {1}Click to change", 
                _pointerUIController.GetCurrentPointerCursor(), Environment.NewLine));
        }

        /// <summary>
        /// Called when this object is clicked
        /// </summary>
        public override void OnTargetClick()
        {
            _pointerUIController.ChangePointerCursorType();
            _signPost.SetText(string.Format("Current Cursor: {0} {1}Click to change",
                _pointerUIController.GetCurrentPointerCursor(), Environment.NewLine));
            // Base click handling runs after the cursor change and the text update.
            base.OnTargetClick();
        }
    }
}
