/*
 * Runs the camera viewfinder overlay. Enable fades the screen through the shared FadeToBlack,
 * narrowing or restoring the main camera's field of view and toggling the reticle. While it is
 * shown, Update runs every frame unless a pop-in photo is on screen. Update box-casts and
 * ray-casts forward from the camera to find the nearest butterfly and gather CameraSubject flags.
 * It then sizes the target reticle by distance and sets the top text and colours. For butterflies,
 * that depends on whether the JournalManager already holds a photo of the species. The top-text
 * coroutines share _overrideTextDataChange and _pulsingText with Update, so the text is not
 * rewritten while it is shrunk out. Other code reads PhotoSubjectID, PhotoSubjectController,
 * SubjectsHit and PhotoRect to take the picture.
 */
using System.Collections;
using System.Collections.Generic;
using Flutter.Characters;
using Flutter.Characters.Butterfly;
using Flutter.Data;
using Flutter.Enums;
using Flutter.Extensions;
using Flutter.Managers;
using Flutter.Utilities;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Flutter.UI
{
    public class CameraUI : MonoBehaviour
    {
        Image _mainReticleImage, _targetReticleImage;
        RectTransform _targetReticleTransform;
        GlobalSettings _settings;
        Vector2 _maxReticleSize;

        readonly Color _discoveredColor = new Color(0f, 1f, 1f);
        /// <summary>
        /// Orange for species not yet photographed. Cyan above marks known species, and pink below
        /// marks a full photo count.
        /// </summary>
        readonly Color _undiscoveredColor = new Color(255f / 255f, 191f / 255f, 48f / 255f);
        readonly Color _fullPhotosColor = new Color(1f, 108f / 255f, 129f / 255f);
        JournalManager _journalManager;
        /// <summary>
        /// Read from Screen when the component is created, so the photo rectangle does not follow
        /// later resolution changes.
        /// </summary>
        readonly int _halfScreenHeight = Screen.height / 2;
        readonly int _halfScreenWidth = Screen.width / 2;
        readonly int _photoHeight = 600;
        readonly int _photoWidth = 600;
        string _photoSubjectID = string.Empty;

        Text _topCameraText, _photoCountText;
        /// <summary>
        /// Starts at -1 so the first UpdateCurrentPhotoText always differs from the journal count
        /// and sets the colour.
        /// </summary>
        int _cameraPhotoCount = -1;

        ButterflyData targetedButterflyData;
        Image _backgroundImage;
        Image _mainReticleOutline;
        Camera _mainCamera;
        Rect _photoRect;
        PopInPhoto _mainPopInPhoto;
        AnimalController _photoSubjectController;
        float SquaredMaxRaycastDistance
        {
            get
            {
                // Multiplies MaxRaycastDistance by itself three times; Update uses the result as
                // the range for the distance scale.
                return _settings.MaxRaycastDistance * _settings.MaxRaycastDistance * _settings.MaxRaycastDistance;
            }
        }

        Color _mainReticleColor;
        Color _mainReticleOutlineColor;
        Color _targetColor;
        bool _overrideTextDataChange;
        FadeToBlack _screenFader;
        readonly float _cameraFadeInTime = 0.1f;

        CameraSubject _targettedSubjects = CameraSubject.None;
        CameraSubject _previousPhotoSubjects;
        bool _pulsingText;

        public Rect PhotoRect { get { return _photoRect; } }
        public bool CameraShown
        {
            get
            {
                // Visibility is judged by the main reticle, which ShowReticle toggles, not by this
                // object's active state.
                return _mainReticleImage.gameObject.activeSelf;
            }
        }

        public string PhotoSubjectID { get { return _photoSubjectID; } }
        public AnimalController PhotoSubjectController { get { return _photoSubjectController; } }
        public CameraSubject SubjectsHit { get { return _targettedSubjects; } }
        public int PhotoHeight { get { return _photoHeight; } }
        public int PhotoWidth { get { return _photoWidth; } }
        public bool ShowingPhoto
        {
            get
            {
                return _mainPopInPhoto.ImageIsDisplayed;
            }
        }
        public Image BackgroundImage
        {
            get { return _backgroundImage; }
        }

        public bool IsFading { get; set; }

        public void Awake ()
        {
            _targetReticleImage = transform.SearchForNamedChild<Image>("TargetReticle");
            // Size at the reticle's design size, kept as the upper bound that Update scales down
            // by distance.
            _maxReticleSize = _targetReticleImage.rectTransform.sizeDelta;
            _mainReticleImage = transform.SearchForNamedChild<Image>("MainReticle");
            _mainReticleColor = _mainReticleImage.color;
            _targetReticleTransform = _targetReticleImage.rectTransform;

            _topCameraText = transform.SearchForNamedChild<Text>("TopText");
            _photoCountText = transform.SearchForNamedChild<Text>("BottomText");

            _mainReticleOutline = transform.SearchForNamedChild<Image>("Outline");
            _mainReticleOutlineColor = _mainReticleOutline.color;

            // Hides the reticle and deactivates the object, so the overlay stays hidden until
            // Enable(true).
            ShowReticle(false);

            gameObject.SetActive(false);
        }

        [Inject]
        public void Initialise (GlobalSettings settings, JournalManager journalManager, FadeToBlack screenFader, Camera camera)
        {
            _settings = settings;
            _journalManager = journalManager;

            // Centres a 600 x 600 photo area on screen. On a 1920 x 1080 screen the halves are 960
            // and 540, giving a rect at (660, 240).
            _photoRect = new Rect(_halfScreenWidth - (PhotoWidth / 2), _halfScreenHeight - (PhotoHeight / 2), PhotoWidth, PhotoHeight);

            _mainPopInPhoto = transform.SearchForNamedChild<PopInPhoto>("MainPopIn");

            _backgroundImage = transform.SearchForNamedChild<Image>("Background");
            _screenFader = screenFader;

            _mainCamera = camera;
        }

        public void Enable(bool enableCamera)
        {
            if (enableCamera)
            {
                gameObject.SetActive(true);
                _topCameraText.text = string.Empty;
                FadeInCamera();
            }
            else
            {
                // StartCoroutine cannot run on an inactive object, so a hide request on an already
                // hidden overlay is ignored.
                if (isActiveAndEnabled)
                {
                    StartCoroutine(FadeOutCamera());
                }
            }
        }

        IEnumerator FadeOutCamera()
        {
            yield return StartCoroutine(_screenFader.EnumerateFadeForAction(true, true, delegate
                {
                    // Runs while the screen is covered, so the switch back to 60° and the hidden
                    // reticle are not seen.
                    _mainCamera.fieldOfView = 60;
                    ShowReticle(false);
                }, fadeInTime: _cameraFadeInTime));
            // Hidden again after the fade in case anything re-showed it during the fade, then the
            // whole overlay is turned off.
            ShowReticle(false);
            gameObject.SetActive(false);
        }

        public void Update ()
        {
            // Targeting is frozen while a photo is displayed, so the subject data stays as it was
            // when the shot was taken.
            if (_mainPopInPhoto.ImageIsDisplayed)
            {
                return;
            }

            UpdateCurrentPhotoText();

            Vector3 centrePoint = _mainCamera.transform.position;
            AnimalController candidateTarget = GetClosestTarget(centrePoint, out _targettedSubjects);

            // A new target, or losing one, clears the text and the remembered subject flags, so
            // the next branch rebuilds them.
            if (_photoSubjectController != candidateTarget)
            {
                _topCameraText.text = string.Empty;
                _previousPhotoSubjects = CameraSubject.None;
                _photoSubjectController = candidateTarget;
            }

            if (_photoSubjectController != null)
            {
                Vector3 direction = _photoSubjectController.transform.position - centrePoint;
                // The reticle shrinks as the subject gets farther. For example, with a range value
                // of 8 and a squared distance of 2, the scale is (8 - 2) / 8 = 0.75 of full size.
                float distanceScalar = (SquaredMaxRaycastDistance - direction.sqrMagnitude) / SquaredMaxRaycastDistance;
                _targetReticleImage.gameObject.SetActive(true);
                // The reticle's position is set directly from the subject's world position.
                _targetReticleTransform.position = _photoSubjectController.transform.position;
                _targetReticleTransform.sizeDelta = new Vector2(_maxReticleSize.x * distanceScalar, _maxReticleSize.y * distanceScalar);

                switch (_photoSubjectController.CharacterType)
                {
                case AnimalController.AnimalTypes.Butterfly:
                    {
                        TargetButterfly(centrePoint, _photoSubjectController);
                    }
                    break;
                case AnimalController.AnimalTypes.Capybara:
                    {
                        // Capybaras get a fixed ID string with no journal lookup or colour change.
                        _photoSubjectID = "Capybara";
                        break;
                    }

                case AnimalController.AnimalTypes.Toucan:
                    break;

                case AnimalController.AnimalTypes.Unknown:
                    break;

                default:
                    break;
                }
            }
            else
            {
                if (_pulsingText)
                {
                    // Stopping by name only works because PulseTopText was started by name in
                    // TargetButterfly.
                    _pulsingText = !_pulsingText;
                    StopCoroutine("PulseTopText");
                    StartCoroutine("RestoreTopText");
                }

                // The text is rebuilt only when the flags change and no shrink animation holds the
                // text.
                if (_overrideTextDataChange == false && _previousPhotoSubjects != SubjectsHit)
                {
                    // If any flag within CameraSubject.All is hit, the enum's name is shown after
                    // AddSpacesToSentence; otherwise the text is cleared.
                    if ((SubjectsHit & CameraSubject.All) != 0)
                    {
                        _topCameraText.text = SubjectsHit.ToString().AddSpacesToSentence();
                    }
                    else
                    {
                        _topCameraText.text = string.Empty;
                    }
                    _previousPhotoSubjects = SubjectsHit;
                }

                _targetReticleImage.gameObject.SetActive(false);
                _topCameraText.color = Color.white;
                _photoSubjectID = string.Empty;
                targetedButterflyData = null;
            }
        }

        /// <summary>
        /// Assumes the target is a ButterflyController, which Update guarantees by calling this
        /// only for Butterfly types. It marks a species as discovered only once it is documented as
        /// Photographed.
        /// </summary>
        void TargetButterfly (Vector3 centrePoint, AnimalController animalControllerTargeted)
        {
            ButterflyController butterfly = animalControllerTargeted as ButterflyController;
            bool discovered = _journalManager.IsButterflyDocumented(butterfly.ButterflyData.JournalID, ButterflyDocumentationState.Photographed);

            // _photoSubjectID is empty only before any target or after a frame with none. So the
            // pulse starts when a new species is first acquired, not on every frame.
            if (!discovered && string.IsNullOrEmpty(_photoSubjectID))
            {
                StopCoroutine("RestoreTopText");
                StartCoroutine("PulseTopText");
            }

            SetTargetColor(discovered ? _discoveredColor : _undiscoveredColor);

            if (_overrideTextDataChange == false)
            {
                // Skipped while a shrink is in progress, so a name does not appear on text that is
                // scaling to zero.
                _topCameraText.text = discovered ? butterfly.ButterflyData.Name : "NEW SPECIES!";
            }
            targetedButterflyData = butterfly.ButterflyData;

            _photoSubjectID = targetedButterflyData.JournalID;
        }

        /// <summary>
        /// Shrinks the top text to zero over 0.25 s, clears it while invisible, then grows it back.
        /// The override flag keeps Update from writing text during the shrink.
        /// </summary>
        IEnumerator RestoreTopText ()
        {
            _overrideTextDataChange = true;
            iTween.ScaleTo(_topCameraText.gameObject, iTween.Hash("time", 0.25f, "scale", Vector3.zero, "easetype", iTween.EaseType.easeOutExpo));
            yield return new WaitForSeconds(0.25f);
            _overrideTextDataChange = false;
            _topCameraText.text = string.Empty;
            iTween.ScaleTo(_topCameraText.gameObject, iTween.Hash("time", 0.25f, "scale", Vector3.one, "easetype", iTween.EaseType.easeOutExpo));
            yield return new WaitForSeconds(0.25f);
        }

        /// <summary>
        /// Shrinks the text out, then grows it back with an overshoot. It then loops forever,
        /// easing between 75% and full size every second, until Update stops it by name.
        /// </summary>
        IEnumerator PulseTopText ()
        {
            _overrideTextDataChange = true;
            iTween.ScaleTo(_topCameraText.gameObject, iTween.Hash("time", 0.25f, "scale", Vector3.zero, "easetype", iTween.EaseType.easeOutExpo));
            yield return new WaitForSeconds(0.25f);
            _overrideTextDataChange = false;
            var scaleMinForBounce = new Vector3(0.75f, 0.75f, 0.75f);
            iTween.ScaleTo(_topCameraText.gameObject, iTween.Hash("time", 0.5f, "scale", Vector3.one, "easetype", iTween.EaseType.easeInOutBack));
            while(true)
            {
                _pulsingText = true;
                yield return new WaitForSeconds(1);
                iTween.ScaleTo(_topCameraText.gameObject, iTween.Hash("time", 1f, "scale", scaleMinForBounce, "easetype", iTween.EaseType.easeInOutCubic));
                yield return new WaitForSeconds(1);
                iTween.ScaleTo(_topCameraText.gameObject, iTween.Hash("time", 1f, "scale", Vector3.one, "easetype", iTween.EaseType.easeInOutCubic));
            }
        }

        public void FadeInCamera ()
        {
            StartCoroutine(DisplayItems());
        }

        /// <summary>
        /// Marks IsFading for the whole fade. The fader action switches to a 45° field of view and
        /// shows the reticle while the screen is dark. After the fade it restores the colours saved
        /// in Awake and the last target colour.
        /// </summary>
        public IEnumerator DisplayItems ()
        {
            IsFading = true;
            yield return StartCoroutine(_screenFader.EnumerateFadeForAction(true, true, delegate
                {
                    _mainCamera.fieldOfView = 45;
                    ShowReticle(true);
                }, fadeInTime: _cameraFadeInTime));
            _mainReticleImage.color = _mainReticleColor;
            _mainReticleOutline.color = _mainReticleOutlineColor;
            _topCameraText.color = _targetColor;
            IsFading = false;
            yield break;
        }

        IEnumerator FadeItemsIn ()
        {
            float t = 0;
            var wait = new WaitForSeconds(0.016f);
            // Each step adds 0.016 / 0.1 = 0.16. That gives seven passes (t from 0 to 0.96) before
            // t reaches 1.12 and the loop ends, about 0.11 s in all.
            while (t <= (1 + 0.1f))
            {
                ShowReticle(true);
                _mainReticleImage.color = Color.Lerp(Color.clear, _mainReticleColor, t);
                _mainReticleOutline.color = Color.Lerp(Color.clear, _mainReticleOutlineColor, t);
                _topCameraText.color = Color.Lerp(Color.clear, _targetColor, t);

                t += 0.016f / _cameraFadeInTime;
                yield return wait;
            }
        }

        void UpdateCurrentPhotoText ()
        {
            // Colours are updated only when the journal's daily count changes, not on every frame.
            if (_cameraPhotoCount != _journalManager.CurrentDayPhotoCount)
            {
                _cameraPhotoCount = _journalManager.CurrentDayPhotoCount;
                // Pink once the daily count reaches the journal's maximum, white below it.
                if (_cameraPhotoCount >= _journalManager.MaxPhotoCount)
                {
                    _photoCountText.color = _fullPhotosColor;
                }
                else
                {
                    _photoCountText.color = Color.white;
                }
                _photoCountText.text = string.Empty;
            }
        }

        void SetTargetColor (Color colorToSet)
        {
            // Stored at full alpha for DisplayItems to restore. Color is a struct, so the 0.9
            // alpha below changes only the local copy.
            _targetColor = colorToSet;
            colorToSet.a = 0.9f;
            _targetReticleImage.color = colorToSet;
            _topCameraText.color = colorToSet;
        }

        void EnableIdentifyingItems (bool enable)
        {
            _topCameraText.gameObject.SetActive(enable);
            _photoCountText.gameObject.SetActive(enable);
            _targetReticleImage.gameObject.SetActive(enable);
        }

        AnimalController GetClosestTarget (Vector3 centrePoint, out CameraSubject cameraSubjectsCaptured)
        {
            cameraSubjectsCaptured = CameraSubject.None;
            float minDistance = float.MaxValue;
            AnimalController closestTarget = null;

            // First of three forward box casts that widen with distance. This one starts 0.1 ahead
            // with half size 0.1225 x 0.225 and sweeps 0.4, covering roughly 0.1 to 0.5 units.
            // Mask -1 hits all layers, and triggers count.
            RaycastHit[] hits = Physics.BoxCastAll(centrePoint + _mainCamera.transform.forward * 0.1f, new Vector3(0.1225f, 0.225f, 0.0001f), _mainCamera.transform.forward, _mainCamera.transform.rotation, 0.4f, -1, QueryTriggerInteraction.Collide);
            for (int i = 0; i < hits.Length; i++)
            {
                var butterflyController = hits[i].transform.GetComponent<ButterflyController>();
                if (butterflyController != null)
                {
                    // Distance is measured from the camera, not from the cast start, so hits from
                    // all casts compare fairly.
                    var tmpDistance = (hits[i].transform.position - centrePoint).sqrMagnitude;
                    if (minDistance > tmpDistance)
                    {
                        closestTarget = butterflyController;
                        minDistance = tmpDistance;
                    }
                }

                var camTarget = hits[i].transform.GetComponent<CameraTarget>();
                if (camTarget != null)
                {
                    // Subject flags are ORed, so every CameraTarget in view adds its bits.
                    cameraSubjectsCaptured |= camTarget.Subject;
                }
            }

            // Second band: starts 0.5 ahead, half size 0.225 square, reaching about 3.0 units.
            hits = Physics.BoxCastAll(centrePoint + _mainCamera.transform.forward * 0.5f, new Vector3(0.225f, 0.225f, 0.0001f), _mainCamera.transform.forward, _mainCamera.transform.rotation, 2.5f, -1, QueryTriggerInteraction.Collide);
            for (int i = 0; i < hits.Length; i++)
            {
                var butterflyController = hits[i].transform.GetComponent<ButterflyController>();
                if (butterflyController != null)
                {
                    var tmpDistance = (hits[i].transform.position - centrePoint).sqrMagnitude;
                    if (minDistance > tmpDistance)
                    {
                        closestTarget = butterflyController;
                        minDistance = tmpDistance;
                    }
                }

                var camTarget = hits[i].transform.GetComponent<CameraTarget>();
                if (camTarget != null)
                {
                    cameraSubjectsCaptured |= camTarget.Subject;
                }
            }

            // Third band: starts 2.5 ahead, half size 0.5 square, reaching about 5.0 units.
            hits = Physics.BoxCastAll(centrePoint + _mainCamera.transform.forward * 2.5f, new Vector3(0.5f, 0.5f, 0.0001f), _mainCamera.transform.forward, _mainCamera.transform.rotation, 2.5f, -1, QueryTriggerInteraction.Collide);
            for (int i = 0; i < hits.Length; i++)
            {
                var butterflyController = hits[i].transform.GetComponent<ButterflyController>();
                if (butterflyController != null)
                {
                    var tmpDistance = (hits[i].transform.position - centrePoint).sqrMagnitude;
                    if (minDistance > tmpDistance)
                    {
                        closestTarget = butterflyController;
                        minDistance = tmpDistance;
                    }
                }

                var camTarget = hits[i].transform.GetComponent<CameraTarget>();
                if (camTarget != null)
                {
                    cameraSubjectsCaptured |= camTarget.Subject;
                }
            }

            // A thin ray from 5 units out to 105. It gathers scenery subjects only; butterflies
            // beyond 5 units are never targeted.
            hits = Physics.RaycastAll(centrePoint + _mainCamera.transform.forward * 5, _mainCamera.transform.forward, 100, -1, QueryTriggerInteraction.Collide);
            for (int i = 0; i < hits.Length; i++)
            {
                var camTarget = hits[i].transform.GetComponent<CameraTarget>();
                if (camTarget != null)
                {
                    cameraSubjectsCaptured |= camTarget.Subject;
                }
            }

            return closestTarget;

        }

        public void ShowReticle (bool show)
        {
            // The target reticle and both texts are toggled along with the main reticle and its
            // outline.
            EnableIdentifyingItems(show);
            _mainReticleImage.gameObject.SetActive(show);
            _mainReticleOutline.gameObject.SetActive(show);
        }

        public void ShowPopInPhoto (Sprite image, bool newSpecies = false, float delay = 0)
        {
            // A null sprite shows nothing. Otherwise the photo is shown with the butterfly that
            // was targeted at that moment.
            if(image != null)
            {
                _mainPopInPhoto.ShowImage(image, targetedButterflyData, newSpecies);
            }
        }
    }
}
