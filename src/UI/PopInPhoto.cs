/*
 * Pops a just-taken photo onto the screen over the camera background with captions, then fades it
 * away on its own. ShowImage works only while the component is active and enabled. It cancels any
 * display in progress and starts ShowNewImage, which fades the photo in, holds it for 2 s and
 * hands off to FadeAll to fade and hide everything. The first call fades at normal speed; later
 * calls run at double speed. ImageIsDisplayed is true from the start of a fade-in until the
 * fade-out finishes or ForceReset runs, which OnDisable always calls.
 */
using Flutter.Data;
using System.Collections;
using UnityEngine;
using Zenject;
using UnityEngine.UI;

namespace Flutter.UI
{
    public class PopInPhoto : MonoBehaviour
    {
        private Image _popInImage;
        private Image _blankPolaroidImage;
        private GlobalSettings _settings;
        private Image _backgroundImage;
        private Text _topText;
        private Text _bottomText;
        private Vector3 _offScreenPosition = Vector3.zero;
        /// <summary>
        /// The on-screen position is the object's placement when Initialise runs; the off-screen
        /// one is the fixed value set there.
        /// </summary>
        private Vector3 _onScreenPosition = Vector3.zero;
        /// <summary>
        /// Saved so ShowDiscoveredTextWithDelay can restore the bottom text after zeroing its
        /// scale.
        /// </summary>
        private Vector3 _bottomTextTargetScale;

        /// <summary>
        /// Colour used for the bottom text and as the starting colour of the top text's fade-out.
        /// </summary>
        private readonly Color _undiscoveredColor = new Color(255f / 255f, 191f / 255f, 48f / 255f);
        private readonly Color _discoveredColor = new Color(40f / 255f, 66f / 255, 131f / 255);

        /// <summary>
        /// Cleared by the first ShowImage call, so only that call takes the normal-speed path.
        /// </summary>
        private bool _firstPhoto = true;

        [Inject]
        public void Initialise(GlobalSettings settings, CameraUI cameraUI)
        {
            _popInImage = GetComponent<Image>();
            _offScreenPosition = new Vector3(0f, -726.9f, -.3f);
            _onScreenPosition = transform.localPosition;
            _settings = settings;
            _blankPolaroidImage = transform.parent.Find("BlankPolaroid").GetComponent<Image>();
            _backgroundImage = cameraUI.BackgroundImage;
            _topText = transform.Find("TopText").GetComponent<Text>();
            _bottomText = transform.Find("BottomText").GetComponent<Text>();
            _bottomTextTargetScale = _bottomText.transform.localScale;
            ShowComponents(false);
        }

        /// <summary>
        /// Cancels any display mid-way, moves the photo off screen and hides all parts, leaving
        /// ImageIsDisplayed false.
        /// </summary>
        public void ForceReset()
        {
            StopAllCoroutines();
            ImageIsDisplayed = false;
            transform.localPosition = _offScreenPosition;
            ShowComponents(false);
        }

        private void ShowComponents(bool showComponents)
        {
            _backgroundImage.enabled = showComponents;
            _popInImage.enabled = showComponents;
            _blankPolaroidImage.enabled = showComponents;
            _bottomText.enabled = showComponents;

            // Text is only turned off here; turning it on is left to ShowText.
            if (!showComponents)
            {
                EnableText(showComponents);
            }
        }

        public void ShowImage(Sprite newImage, ButterflyData targetedButterflyData, bool newSpecies)
        {
            // Calls made while inactive are dropped, and StopAllCoroutines lets a new photo
            // replace one still on screen.
            if (isActiveAndEnabled)
            {
                StopAllCoroutines();

                if (_firstPhoto)
                {
                    _firstPhoto = false;
                    _topText.color = Color.clear;
                    _bottomText.transform.localScale = Vector3.zero;
                    _backgroundImage.enabled = true;
                    _popInImage.sprite = newImage;
                    ShowText(targetedButterflyData, newSpecies);
                    // First photo: the top text starts clear, the bottom text starts at zero
                    // scale, and the fade runs at speedFactor 1.
                    StartCoroutine(ShowNewImage(1));
                }
                else
                {
                    _backgroundImage.enabled = true;
                    _popInImage.sprite = newImage;
                    StartCoroutine(ShowNewImage(2));
                    ShowText(targetedButterflyData, newSpecies, 2);
                }
            }
        }

        public bool ImageIsDisplayed { get; private set; }

        private IEnumerator ShowNewImage(float speedFactor = 1)
        {
            WaitForSeconds waitTime = new WaitForSeconds(.016f);
            ImageIsDisplayed = true;
            ShowComponents(true);
            _topText.color = Color.clear;
            // The image sits on this object's own transform, so this undoes ForceReset's move off
            // screen.
            _popInImage.rectTransform.localPosition = _onScreenPosition;
            float t = 0;
            while (t <= 1f)
            {
                _topText.color = Color.Lerp(Color.clear, Color.white, t);
                _popInImage.color = Color.Lerp(Color.clear, Color.white, t);
                // Example: with PhotoFadeInDuration 1 and speedFactor 2, t rises 0.032 per 0.016 s
                // wait, so the fade takes about half a second.
                t += .016f / _settings.PhotoFadeInDuration * speedFactor;
                yield return waitTime;
            }

            _blankPolaroidImage.enabled = false;

            yield return new WaitForSeconds(2f);
            FadeOutAll();            
        }

        /// <summary>
        /// Also stops the ShowNewImage coroutine that calls this, which has no steps left.
        /// </summary>
        private void FadeOutAll()
        {
            StopAllCoroutines();
            StartCoroutine(FadeAll());
        }

        /// <summary>
        /// Runs at four times the base fade rate; with PhotoFadeInDuration 1 it lasts about a
        /// quarter of a second before hiding everything.
        /// </summary>
        private IEnumerator FadeAll()
        {
            float t = 0;
            while (t <= 1)
            {
                _popInImage.color = Color.Lerp(Color.white, Color.clear, t);

                _topText.color = Color.Lerp(_undiscoveredColor, Color.clear, t);
                _bottomText.color = Color.Lerp(Color.white, Color.clear, t);
                t += .016f / _settings.PhotoFadeInDuration * 4;
                yield return new WaitForSeconds(.016f);
            }
            ImageIsDisplayed = false;

            ShowComponents(false);
        }

        /// <summary>
        /// Public so other code can start it. It hides the bottom text by zero scale with the
        /// undiscovered colour, then restores its saved scale after delay seconds. speedFactor is
        /// not used.
        /// </summary>
        public IEnumerator ShowDiscoveredTextWithDelay(float delay, float speedFactor)
        {
            _bottomText.color = _undiscoveredColor;
            _bottomText.transform.localScale = Vector3.zero;
            yield return new WaitForSeconds(delay);
            _bottomText.transform.localScale = _bottomTextTargetScale;
        }

        /// <summary>
        /// With no butterfly data, the top text is disabled and the bottom text is prepared;
        /// otherwise only the top text is enabled.
        /// </summary>
        private void ShowText(ButterflyData targetedButterflyData, bool newSpecies, float speedFactor = 1)
        {
            if(targetedButterflyData == null)
            {
                EnableText(false);
                StartCoroutine(ShowDiscoveredTextWithDelay(0f, speedFactor));
                return;
            }
            EnableText(true);
        }

        private void EnableText(bool enable)
        {
            _topText.enabled = enable;
        }

        /// <summary>
        /// Resets on disable so the next enable starts with nothing shown and no coroutine running.
        /// </summary>
        private void OnDisable()
        {
            ForceReset();
        }
    }
}
