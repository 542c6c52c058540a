/*
 * Turns the view black at once on Start, then fades it in over FadeInTime; when that fade ends,
 * SetReady marks the scene ready and raises OnSceneLoaded. After that, a touchpad click fades to
 * black over the default time and, while black, calls SceneChanger.LoadGameScene, leaving the view
 * black.
 */
using Flutter.Managers;
using Flutter.UI;
using UnityEngine;
using Zenject;

namespace Flutter.Utilities
{
    /// <summary>
    /// EntryScene: fades the view in, tells its listeners the game is ready, then takes the player on to MainScene
    /// at the touchpad click.
    /// </summary>
    public class SceneChangeHelper : MonoBehaviour
    {
        public delegate void SceneLoaded();
        public event SceneLoaded OnSceneLoaded;

        [Tooltip("Seconds the view takes to fade in from black")]
        public float FadeInTime = 2f;

        private FadeToBlack _screenFade;
        private SceneChanger _sceneChanger;
        private bool _isReady;
        private bool _isChangingScene;

        [Inject]
        public void Initialise(FadeToBlack screenFade, SceneChanger sceneChanger)
        {
            _screenFade = screenFade;
            _sceneChanger = sceneChanger;
        }

        private void Start()
        {
            _screenFade.StartFadeForActionCoroutine(false, true, null, SetReady, FadeInTime);
        }

        private void SetReady()
        {
            _isReady = true;
            if (OnSceneLoaded != null)
            {
                OnSceneLoaded();
            }
        }

        private void Update()
        {
            // Only the first click counts, since _isChangingScene stays set, and clicks before the
            // fade-in ends are ignored.
            if (_isReady && !_isChangingScene && GvrControllerInput.ClickButtonDown)
            {
                _isChangingScene = true;
                _screenFade.StartFadeForActionCoroutine(true, false, _sceneChanger.LoadGameScene);
            }
        }
    }
}
