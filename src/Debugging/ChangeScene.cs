using Flutter.UI;
using Flutter.Interaction;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace Flutter.Debugging
{
    /// <summary>
    /// Debug Function, and also part of main menu. Changes scene to the scene type entered.
    /// </summary>
    public class ChangeScene : ClickableObject
    {
        #region Inspector Variables

        public string SceneName;

        #endregion

        #region Private Members

        private FadeToBlack _screenFade;

        #endregion

        [Inject]
        public void Initialise(FadeToBlack screenFade)
        {
            _screenFade = screenFade;
        }

        #region Override Mehtods

        /// <summary>
        /// Called when this object is clicked
        /// </summary>
        public override void OnTargetClick()
        {
            base.OnTargetClick();
            // The scene loads only when the fade invokes the callback. SceneName must be a scene
            // included in the build.
            _screenFade.StartFadeForActionCoroutine(true, false, 
                ()=>{SceneManager.LoadScene(SceneName);});
        }

        #endregion
    }
}
