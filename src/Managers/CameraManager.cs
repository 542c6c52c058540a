/*
 * Runs the in-game camera tool: it opens and closes the camera UI, takes photos on click, files
 * them in the journal and ticks off photo objectives. A click asks PictureCapture to capture.
 * PictureCapture's OnPhotoTaken handler saves the image and routes it to the journal, and its
 * OnPhotoSubjectsCaptured handler completes to-do items by subject, day and time of day, then
 * re-raises the subjects to this class's own listeners. When a butterfly's photo is already in the
 * journal, the player picks between the old and new photo through PhotoSelectionUI, using the
 * pointer ray stored by UpdatePositionAndRotation. A child tool manager can be attached to receive
 * the same pose updates until the camera is put away.
 */
using System;
using Flutter.Characters;
using Flutter.Data;
using UnityEngine;
using Flutter.Characters.Butterfly;
using Flutter.Enums;
using Flutter.Extensions;
using Flutter.Objects;
using Flutter.UI;
using Flutter.Utilities;
using Zenject;

namespace Flutter.Managers
{
    public class CameraManager : ManagerBase
    {
        private CameraUI _cameraUI;
        private PictureCapture _pictureCapture;
        private WorldData _worldData;
        private AudioManager _audioManager;
        private AudioController _audioController;

        private DataManager _dataManager;
        private JournalManager _journalManager;
        private PhotoSelectionUI _photoSelectionUI;
        /// <summary>
        /// Journal ID of the butterfly photographed last; used when a choice is made and when the
        /// selected photo replaces the journal's one.
        /// </summary>
        private string _currentTargetID;
        /// <summary>
        /// The new sprite waiting to be chosen against the journal's copy.
        /// </summary>
        private Sprite _newPhoto;
        /// <summary>
        /// Controller ray from the last pose update; OnClick uses it to tell which photo the player
        /// is pointing at.
        /// </summary>
        private Vector3 _pointerOrigin, _pointerDirection;
        private ManagerBase _childToolManager;

        private WeatherManager _weatherManager;

        public delegate void PhotoSubjectCaptured(CameraSubject cameraSubject);
        public event PhotoSubjectCaptured OnPhotoSubjectCaptured;

        [Inject]
        public void Initialise(CameraUI cameraUI, PlayerRoot player, GlobalSettings settings, GvrArmModel armModel, 
            WorldData worldData,
            PictureCapture pictureCapture, AudioManager audioManager, AudioController audioController,
            DataManager dataManager, JournalManager journalManager, PhotoSelectionUI photoSelectionUI, WeatherManager weatherManager)
        {
            InitialiseBase(UITool.Camera, player, settings, armModel);

            _cameraUI = cameraUI;

            _pictureCapture = pictureCapture;
            _pictureCapture.OnPhotoTaken += HandleOnPhotoTaken;
            _pictureCapture.OnPhotoSubjectsCaptured += HandleOnPhotoSubjectCaptured;

            _worldData = worldData;
            _audioManager = audioManager;
            _audioController = audioController;

            _dataManager = dataManager;
            _journalManager = journalManager;
            _photoSelectionUI = photoSelectionUI;
            _photoSelectionUI.OnPhotoSelected += HandlePhotoSelected;

            _weatherManager = weatherManager;
        }

        private void HandlePhotoSelected(Sprite photo)
        {
            // Passes the chosen sprite's name, not the sprite itself, along with the last
            // butterfly's journal ID.
            _journalManager.ReplacePhotoInBook(_currentTargetID, photo.name);
        }

        private void HandleOnPhotoSubjectCaptured(CameraSubject subjectsCaptured)
        {
            var day = _worldData.CurrentDay;
            // Only flags inside CameraSubject.All are checked. The event at the end is raised
            // either way, even for a photo with no subject.
            if ((subjectsCaptured & CameraSubject.All) != 0)
            {
                // Capybara photos count from day 2, and from day 4 on they also need Evening or
                // later. For example, day 3 at any time gives PhotoCapybaraDay3, while day 4
                // before Evening gives nothing.
                if ((subjectsCaptured & CameraSubject.Capybara) == CameraSubject.Capybara && day != 1)
                {
                    if ((day >= 4 && _weatherManager.TransitioningTimeOfDay >= TimeOfDay.Evening) || day < 4)
                    {
                        _journalManager.CompleteToDoObjective($"PhotoCapybaraDay{day}");
                    }
                        
                }
                // Mushrooms count only on days 1 and 3, and only from Sundown on. Time comparisons
                // use the TimeOfDay enum's underlying values.
                if ((subjectsCaptured & CameraSubject.Mushroom) == CameraSubject.Mushroom)
                {
                    if (day == 1 || day == 3)
                    {
                        if (_weatherManager.TransitioningTimeOfDay >= TimeOfDay.Sundown)
                        {
                            _journalManager.CompleteToDoObjective($"PhotoMushroomDay{day}");
                        }
                    }
                        
                }
                if ((subjectsCaptured & CameraSubject.Babies) == CameraSubject.Babies)
                {
                    if (day == 5 && _weatherManager.TransitioningTimeOfDay >= TimeOfDay.Evening)
                    {
                        _journalManager.CompleteToDoObjective("PhotoFamily");
                    }
                }
                if ((subjectsCaptured & CameraSubject.Rainbow) == CameraSubject.Rainbow)
                {
                    if (day == 5)
                        _journalManager.CompleteToDoObjective("PhotoRainbow");
                }
                if ((subjectsCaptured & CameraSubject.PassionFlower) == CameraSubject.PassionFlower)
                {
                    if (day == 3)
                        _journalManager.CompleteToDoObjective("PhotoPassionFlower");
                }
                // Either bromeliad flag completes the same objective for the day:
                // PhotoPurpleBromeliad on day 2, PhotoColorfulBromeliad on day 4.
                if ((subjectsCaptured & CameraSubject.ColorfulBromeliad) == CameraSubject.ColorfulBromeliad)
                {
                    if (day == 2)
                        _journalManager.CompleteToDoObjective("PhotoPurpleBromeliad");
                    if (day == 4)
                        _journalManager.CompleteToDoObjective("PhotoColorfulBromeliad");
                }
                if ((subjectsCaptured & CameraSubject.Campfire) == CameraSubject.Campfire)
                {
                    if (day == 2 && _weatherManager.TransitioningTimeOfDay >= TimeOfDay.Sundown)
                        _journalManager.CompleteToDoObjective("PhotoCampfire");
                }
                if ((subjectsCaptured & CameraSubject.CapybaraTracks) == CameraSubject.CapybaraTracks)
                {
                    if (day == 5)
                        _journalManager.CompleteToDoObjective("PhotoCapybaraTracks");
                }
                if ((subjectsCaptured & CameraSubject.Waterfall) == CameraSubject.Waterfall)
                {
                    if (day == 1)
                        _journalManager.CompleteToDoObjective("PhotoWaterfall");
                }
                if ((subjectsCaptured & CameraSubject.PurpleBromeliad) == CameraSubject.PurpleBromeliad)
                {
                    if (day == 2)
                        _journalManager.CompleteToDoObjective("PhotoPurpleBromeliad");
                    if (day == 4)
                        _journalManager.CompleteToDoObjective("PhotoColorfulBromeliad");
                }
                if ((subjectsCaptured & CameraSubject.Orchid) == CameraSubject.Orchid)
                {
                    if (day == 4)
                        _journalManager.CompleteToDoObjective("PhotoOrchid");
                }
                if ((subjectsCaptured & CameraSubject.Clothes) == CameraSubject.Clothes)
                {
                    if (day == 4)
                        _journalManager.CompleteToDoObjective("PhotoClothes");
                }
            }

            // Raised after all objectives are handled, so listeners see the journal already
            // updated.
            if (OnPhotoSubjectCaptured != null)
                OnPhotoSubjectCaptured(subjectsCaptured);
        }

        private void HandleOnPhotoTaken(string id, AnimalController animalController, Texture2D texture)
        {
            // The reticle is hidden while the result is shown; UpdatePositionAndRotation brings it
            // back once no photo or choice is on screen.
            _cameraUI.ShowReticle(false);
            // The image is saved before any journal step, whatever the subject.
            var photoSprite = _worldData.MainCameraData.SaveNewImage(id, texture);

            if (!string.IsNullOrEmpty(id))
            {
                // A non-empty ID that matches no butterfly's journal ID skips the journal steps.
                ButterflyData butterflyData = _dataManager.GetButterflyByJournalID(id);

                // I know, this is very confusing. It needs to be at least partially resolved when supporting more than one character / location
                if (butterflyData != null)
                {
                    _currentTargetID = butterflyData.JournalID;
                    // Passes the animal's world position when there is a controller, and
                    // Vector3.zero otherwise.
                    var success = _journalManager.AddButterflyPhotoToJournal(butterflyData.JournalID, photoSprite, animalController != null ? animalController.transform.position : Vector3.zero);
                    if (success)
                    {
                        // wasn't in the journal already, they can enjoy their picture
                        _cameraUI.ShowPopInPhoto(photoSprite, true);
                    }
                    else
                    {
                        // A failed add leads to a choice: the new sprite is held and shown next to
                        // the journal's current one, and OnClick settles which is kept.
                        _newPhoto = photoSprite;
                        _photoSelectionUI.enabled = true;
                        _photoSelectionUI.SetImagesToChooseFrom(photoSprite, _journalManager.GetCurrentJournalSprite(id));
                    }
                }

                // A capybara photo gets a plain pop-in and is not added to today's photos.
                if (id == "Capybara")
                {
                    _cameraUI.ShowPopInPhoto(photoSprite);
                }
            }
            else
            {
                // Only photos with no subject ID are added to today's photos.
                _cameraUI.ShowPopInPhoto(photoSprite);
                _worldData.AddPhotoToTodaysPhotos(photoSprite);
            }
        }

        public override void OnVisibilityChanged(bool isVisible)
        {
            _cameraUI.Enable(isVisible);

            if (!isVisible)
            {
                // Putting the camera away detaches any child tool, so it stops receiving pose
                // updates.
                _childToolManager = null;
                _audioManager.PlayOneShot("event:/UI/CameraUIclose");
            }
            else
            {
                _audioManager.PlayOneShot("event:/UI/CameraUIopen");
                // Tooltips are set only when the camera is shown.
                _toolManager.SetTooltip(GvrTooltip.Location.TouchPadInside, "Take Photo");
                _toolManager.SetTooltip(GvrTooltip.Location.TouchPadOutside, String.Empty);
                _toolManager.SetTooltip(GvrTooltip.Location.AppButtonInside, "Put Away");
                _toolManager.SetTooltip(GvrTooltip.Location.AppButtonOutside, String.Empty);
            }
        }

        public override bool OnClick()
        {
            // While a choice is open, every click picks a photo and nothing is captured.
            if (_photoSelectionUI.CanChoose)
            {
                // The player points at one of the two photos: the journal's on the left of the camera UI, the new one on its right
                var ui = _cameraUI.transform;
                // Ray-plane intersection: the distance along the pointer to the UI's plane, with
                // the UI's forward as the plane normal. Example: UI at (0,0,2) facing +z with
                // right along +x, and a pointer from the origin along (0.5,0,1). The distance is 2
                // / 1 = 2, the hit point is (1,0,2), and its offset along right is 1.
                var distance = Vector3.Dot(ui.position - _pointerOrigin, ui.forward) / Vector3.Dot(_pointerDirection, ui.forward);
                // A positive offset along ui.right means the right half, so the new photo is kept;
                // the example above keeps the new one.
                var keepNew = Vector3.Dot(_pointerOrigin + _pointerDirection * distance - ui.position, ui.right) > 0;
                _photoSelectionUI.SetSelectedPhoto(keepNew ? _newPhoto : _journalManager.GetCurrentJournalSprite(_currentTargetID));
                return true;
            }
            if (!_cameraUI.ShowingPhoto && !_photoSelectionUI.ChoosingPhoto)
            {
                // The photo is counted on click, before the capture has happened.
                _journalManager.CurrentDayPhotoCount++;
                // The capture itself happens in PictureCapture, whose OnPhotoTaken and
                // OnPhotoSubjectsCaptured events drive the handlers above.
                _pictureCapture.ShouldCapture = true;
                _audioManager.PlayOneShot("event:/UI/CameraTakePicture");
                return true;
            }
            // False means the click was not used, for example while a photo is being shown.
            return false;
        }

        public override void UpdatePositionAndRotation(Vector3 playerPosition, Vector3 controllerPosition, Quaternion playerRotation, Quaternion controllerRotation)
        {
            // Stored on each update for OnClick's ray test, so a click uses the pose from the last
            // update.
            _pointerOrigin = controllerPosition;
            _pointerDirection = controllerRotation * Vector3.forward;
            // The reticle is hidden while a photo or choice is on screen. Otherwise it is shown
            // unless the UI is fading, in which case it is left as it is.
            if (_photoSelectionUI.ChoosingPhoto || _photoSelectionUI.CanChoose || _cameraUI.ShowingPhoto)
            {
                _cameraUI.ShowReticle(false);
            }
            else if(!_cameraUI.IsFading)
                _cameraUI.ShowReticle(true);

            if (_childToolManager != null)
            {
                _childToolManager.UpdatePositionAndRotation(playerPosition, controllerPosition, playerRotation, controllerRotation);
            }
        }

        public void AddChildTool(ManagerBase manager)
        {
            // Replaces any earlier child; only one is held at a time.
            _childToolManager = manager;
        }

        public ManagerBase ChildToolManager
        {
            get
            {
                return _childToolManager;
            }
        }
    }
}
