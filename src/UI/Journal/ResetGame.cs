/*
 * A confirmation panel for restarting the game. It hides itself once injected, and DisplayOptions
 * shows it with its background. While it is shown, a touchpad click deletes the saved world state
 * and loads the entry scene, and the app button hides the panel again.
 */
using Flutter.Extensions;
using Flutter.Managers;
using Flutter.Data;
using Zenject;
using UnityEngine;
using UnityEngine.UI;

namespace Flutter.UI.Journal
{
    public class ResetGame : MonoBehaviour
    {
        private PointerManager _pointerManager;
        private SceneChanger _sceneChanger;
        private WorldData _worldData;

        private Image _backgroundImage;

        [Inject]
        public void Initialise(PointerManager pointerManager, SceneChanger sceneChanger, WorldData worldData)
        {
            _pointerManager = pointerManager;
            _sceneChanger = sceneChanger;
            _worldData = worldData;

            _backgroundImage = transform.SearchForNamedChild<Image>("Background");
            // Starting hidden keeps the input handlers unsubscribed until DisplayOptions activates
            // the object.
            gameObject.SetActive(false);
        }

        public void DisplayOptions()
        {
            gameObject.SetActive(true);
            if (_backgroundImage != null)
                _backgroundImage.enabled = true;
        }

        private void HandleOnAppButtonPressed()
        {
            if (_backgroundImage != null)
                _backgroundImage.enabled = false;

            gameObject.SetActive(false);
        }

        /// <summary>
        /// Subscription follows the active state, so a hidden panel never reacts to the touchpad or
        /// the app button.
        /// </summary>
        private void OnDisable()
        {
            _pointerManager.OnTouchpadClick -= HandleOnTouchPadClick;
            _pointerManager.OnAppButtonClick -= HandleOnAppButtonPressed;
        }

        private void OnEnable()
        {
            _pointerManager.OnTouchpadClick += HandleOnTouchPadClick;
            _pointerManager.OnAppButtonClick += HandleOnAppButtonPressed;
        }

        private bool HandleOnTouchPadClick()
        {
            // The saved state is deleted before the entry scene loads.
            _worldData.DeleteState();
            _sceneChanger.LoadEntryScene();
            return true;
        }
    }
}
