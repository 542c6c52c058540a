/*
 * Shows a newly taken photo beside an existing one and lets the player keep one of them.
 * Initialise must run first because it looks up every child it uses. SetImagesToChooseFrom starts
 * ShowNewImage, which fades the new photo in, slides the two photos apart and then sets CanChoose.
 * SetSelectedPhoto records the choice, raises OnPhotoSelected and starts AnimateCompletionText.
 * That coroutine fades everything out and sets enabled to false, so OnDisable resets the shared
 * state and hides the components.
 */
using System.Collections;
using Flutter.Data;
using Flutter.Enums;
using Flutter.Managers;
using UnityEngine;
using Zenject;
using UnityEngine.UI;

namespace Flutter.UI
{
    public class PhotoSelectionUI : MonoBehaviour
    {
        /// <summary>
        /// Signature for OnPhotoSelected handlers; they receive the sprite that was chosen.
        /// </summary>
        public delegate void PhotoSelected(Sprite photo);

        private UnityEngine.UI.Image _existingPhoto;
        private UnityEngine.UI.Image _newPhoto;
        private UnityEngine.UI.Image _newPhotoPolaroid;
        private UnityEngine.UI.Image _background;
        private GlobalSettings _settings;
        private Text _existingPhotoText;
        private Text _newPhotoText;
        private Text _keepPhotoText;
        private Text _completionText;

        private Sprite _selectedImage;

        /// <summary>
        /// Target local positions for the slide apart: the existing photo moves to x = -350 and the
        /// new photo to x = +350.
        /// </summary>
        private Vector3 _horizontalOffset = new Vector3(350f, 0f, 0f);
        private Vector3 _unselectedScale = new Vector3(0.8f, 0.8f, 0.8f);
        /// <summary>
        /// Captured once from the new photo caption, so both captions can be restored after
        /// FadeItemsOut has lerped them to clear.
        /// </summary>
        private Color _startingTextColor;
        private PointerManager _pointerManager;
        private WorldData _worldData;

        /// <summary>
        /// True only from the end of the ShowNewImage reveal until SetSelectedPhoto or OnDisable.
        /// </summary>
        public bool CanChoose { get; private set; }
        public event PhotoSelected OnPhotoSelected;
        /// <summary>
        /// True from SetImagesToChooseFrom until OnDisable runs.
        /// </summary>
        public bool ChoosingPhoto { get; private set; }

        /// <summary>
        /// Zenject injection entry point. Children are found by name, so a renamed or missing child
        /// makes Find return null and the chained GetComponent call throws.
        /// </summary>
        [Inject]
        public void Initialise(GlobalSettings settings, CameraUI cameraUI, PointerManager pointerManager, WorldData worldData)
        {
            _existingPhoto = transform.Find("ExistingPhoto").GetComponent<UnityEngine.UI.Image>();
            _existingPhotoText = transform.Find("ExistingPhotoText").GetComponent<UnityEngine.UI.Text>();
            _newPhoto = transform.Find("NewPhoto").GetComponent<UnityEngine.UI.Image>();
            _newPhotoPolaroid = transform.Find("ReplacePhotoPolaroid").GetComponent<UnityEngine.UI.Image>();
            _newPhotoText = transform.Find("NewPhotoText").GetComponent<UnityEngine.UI.Text>();
            _keepPhotoText = transform.Find("KeepPhotoText").GetComponent<UnityEngine.UI.Text>();
            _completionText = transform.Find("CompletionText").GetComponent<UnityEngine.UI.Text>();
            // The captions become children of their photos, so they travel with the photos when
            // ShowNewImage slides them apart.
            _newPhotoText.transform.SetParent(_newPhoto.transform);
            _existingPhotoText.transform.SetParent(_existingPhoto.transform);
            _completionText.enabled = false;

            _background = cameraUI.BackgroundImage;
            _settings = settings;
            // Read here, before any fade has changed the caption colour.
            _startingTextColor = _newPhotoText.color;
            ShowAllComponents(false);
            _newPhotoPolaroid.enabled = false;
            _pointerManager = pointerManager;
            _worldData = worldData;
        }

        /// <summary>
        /// Caption colours are reset because a previous selection left them faded to clear; delay
        /// is passed on to ShowNewImage before anything appears.
        /// </summary>
        public void SetImagesToChooseFrom(Sprite newPhoto, Sprite existingPhoto, float delay = 0f)
        {
            ChoosingPhoto = true;
            _background.enabled = true;
            _newPhoto.sprite = newPhoto;
            _existingPhoto.sprite = existingPhoto;
            _newPhotoText.color = _startingTextColor;
            _existingPhotoText.color = _startingTextColor;
            StartCoroutine(ShowNewImage(delay));
        }

        private void ShowMainComponents(bool enable)
        {
            _existingPhoto.enabled = enable;
            _newPhoto.enabled = enable;
            _background.enabled = enable;
        }

        /// <summary>
        /// Leaves the polaroid frame and the completion text alone; they are switched on and off
        /// separately.
        /// </summary>
        private void ShowAllComponents(bool enable)
        {
            ShowMainComponents(enable);
            _existingPhotoText.enabled = enable;
            _newPhotoText.enabled = enable;
            _keepPhotoText.enabled = enable;
        }

        private IEnumerator ShowNewImage(float delay = 0f)
        {
            // Zeroing the keep text scale lets the elastic scale tween grow it from nothing.
            _keepPhotoText.transform.localScale = Vector3.zero;
            _existingPhoto.transform.localPosition = Vector3.zero;
            _newPhoto.transform.localPosition = Vector3.zero;
            yield return new WaitForSeconds(delay);
            ShowMainComponents(true);

            _newPhotoPolaroid.enabled = true;
            _keepPhotoText.enabled = true;
            float t = 0;
            // Example: with PhotoFadeInDuration 2, the text scales in over 1 s, starting 1.5 s
            // after this call, while the fade below is still running.
            iTween.ScaleTo(_keepPhotoText.gameObject, iTween.Hash("scale", Vector3.one, "time", _settings.PhotoFadeInDuration / 2, "easetype", iTween.EaseType.easeOutElastic, "delay", _settings.PhotoFadeInDuration / 2 + 0.5f));
            // t advances by 0.016 / PhotoFadeInDuration on each 0.016 s wait, so the fade takes
            // about PhotoFadeInDuration seconds.
            while (t <= 1f)
            {
                _newPhoto.color = Color.Lerp(Color.clear, Color.white, t);
                t += 0.016f / _settings.PhotoFadeInDuration;
                yield return new WaitForSeconds(0.016f);
            }
            _newPhotoPolaroid.enabled = false;
            // Forced to opaque because FadeItemsOut left it clear after the previous selection.
            _existingPhoto.color = Color.white;

            iTween.MoveTo(_existingPhoto.gameObject, iTween.Hash("position", -_horizontalOffset, "islocal", true, "time", 0.5f, "easetype", iTween.EaseType.easeOutQuad));
            iTween.MoveTo(_newPhoto.gameObject, iTween.Hash("position", _horizontalOffset, "islocal", true, "time", 0.5f, "easetype", iTween.EaseType.easeOutQuad));
            // Waits just past the 0.5 s slide tweens before input is allowed.
            yield return new WaitForSeconds(0.51f);
            CanChoose = true;
            _pointerManager.DisplayCameraPointer = true;
            ShowAllComponents(true);
        }

        /// <summary>
        /// Compares sprite references. Picking the new photo only changes the message; keeping the
        /// existing one stores the new photo in WorldData's today's photos. The event fires at
        /// once, before the completion animation.
        /// </summary>
        public void SetSelectedPhoto(Sprite sprite)
        {
            CanChoose = false;
            _selectedImage = sprite;
            if (_selectedImage == _newPhoto.sprite)
            {
                _completionText.text = "Photo added to species detail page";
            }
            else
            {
                _worldData.AddPhotoToTodaysPhotos(_newPhoto.sprite);
                _completionText.text = "Photo added to photo pocket";
            }

            StartCoroutine(AnimateCompletionText());
            OnPhotoSelected?.Invoke(_selectedImage);
        }

        /// <summary>
        /// Scales the message in over 0.75 s and holds it until about 2 s have passed. It then
        /// waits for FadeItemsOut, and disabling the component triggers OnDisable's reset.
        /// </summary>
        private IEnumerator AnimateCompletionText()
        {
            _completionText.enabled = true;
            _completionText.color = Color.white;
            _completionText.transform.localScale = Vector3.zero;
            iTween.ScaleTo(_completionText.gameObject, iTween.Hash("scale", Vector3.one, "easetype", iTween.EaseType.easeOutBack, "time", .75f));
            yield return new WaitForSeconds(2.01f);
            yield return StartCoroutine(FadeItemsOut());
            enabled = false;
        }

        /// <summary>
        /// t rises by 0.05 per 0.05 s wait, so the photos, captions and message fade out over about
        /// one second.
        /// </summary>
        private IEnumerator FadeItemsOut()
        {
            float t = 0;
            while (t <= 1)
            {
                _completionText.color = Color.Lerp(Color.white, Color.clear, t);
                _existingPhoto.color = Color.Lerp(Color.white, Color.clear, t);
                _newPhoto.color = Color.Lerp(Color.white, Color.clear, t);
                _existingPhotoText.color = Color.Lerp(_startingTextColor, Color.clear, t);
                _newPhotoText.color = Color.Lerp(_startingTextColor, Color.clear, t);
                t += 0.05f;
                yield return new WaitForSeconds(0.05f);
            }
        }

        /// <summary>
        /// Resets everything the reveal and the selection changed. Both photos are left at the
        /// reduced unselected scale, and CanChoose and ChoosingPhoto are cleared.
        /// </summary>
        private void OnDisable() {
            _newPhotoPolaroid.enabled = false;
            _pointerManager.DisplayCameraPointer = false;
            _existingPhoto.transform.localScale = _unselectedScale;
            _newPhoto.transform.localScale = _unselectedScale;
            CanChoose = false;
            _completionText.enabled = false;
            ChoosingPhoto = false;
            ShowAllComponents(false);
        }
    }
}
