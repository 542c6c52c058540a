/*
 * Runs the in-world journal book. It records discovery, photo, diary and to-do progress in the
 * shared WorldData journal data and drives the JournalModel view. Callers set the current page ID,
 * then ask the model to flip. The model's OnFlipPageEnd event then calls RenderPages, which reads
 * that ID to build and draw the page pair. Touch-pad swipes become next or previous page moves,
 * with photo selection, settings and credits handled as special cases. Hiding the book or closing
 * its cover resets the page to the day's index. After loading saved data, PostDeserialise fills
 * missing entries before any page lookups.
 */
using Flutter.Data;
using Flutter.Enums;
using Flutter.Objects;
using Flutter.UI;
using static Flutter.UI.FeedbackEffect;
using Flutter.UI.Journal;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Zenject;

namespace Flutter.Managers
{
    public class JournalManager : ManagerBase
    {
        /// <summary>
        /// Raised from AppButtonChanged only when the app button is pressed and no photo-selection
        /// or reset screen consumes it.
        /// </summary>
        public delegate void BookClosed();
        public event BookClosed OnBookClosed;

        /// <summary>
        /// Raised by the PhotoSelected setter only when it is set to true.
        /// </summary>
        public delegate void PhotoSelection();
        public event PhotoSelection OnPhotoSelected;

        private JournalModel _journalModel;
        private Camera _mainCamera;
        private DataManager _dataManager;
        private AudioController _audioController;
        private AudioManager _audioManager;
        private FeedbackEffect.Factory _feedbackEffectFactory;
        /// <summary>
        /// Journal page index as returned by GetJournalPageNumberByID; each index covers two
        /// rendered sides, a left and a right.
        /// </summary>
        private int _currentPageNumber = 1;
        /// <summary>
        /// Together with _newDiscovery, makes the next visible OnVisibilityChanged flip the book to
        /// _currentPageID; cleared after that flip.
        /// </summary>
        private bool _firstOpen = true;
        private bool _newDiscovery = false;
        private Collider _collider;
        private ResourceManager _resourceManager;
        private JournalPhotoSelectionUI _journalPhotoSelectionUI;
        /// <summary>
        /// Touch-pad positions used for swipe detection: the start is moved to the current position
        /// after each handled swipe, so every further swipe needs its own full travel.
        /// </summary>
        private Vector3 _startTouchPos, _currentTouchPos, _deltaTouchChange;
        /// <summary>
        /// Offset in the player's local frame, 0.1 below and 0.25 behind, used by
        /// GetRotationCentrePoint.
        /// </summary>
        private Vector3 _pointerOffsetVector = new Vector3(0, -0.1f, -0.25f);
        private bool _handleSwipe;
        private WorldData _worldData;
        private ToolSelectionManager _toolSelectionManager;
        private string _currentPageID;
        private DiarySubsection _diarySubsection = DiarySubsection.Index;
        private List<string> _butterfliesWithPhotos = new List<string>();
        private CapybaraBookmark _capybaraBookmark;
        private ResetGame _resetGame;
        private bool _photoSelected;
        private float _waitStartTime;
        /// <summary>
        /// Horizontal touch-pad travel, measured from _startTouchPos, that counts as a swipe in
        /// either direction.
        /// </summary>
        private float _swipeLimit = 0.45f;
        /// <summary>
        /// Seconds after a handled swipe before CanSwipe is set again, so one long drag cannot flip
        /// several pages at once.
        /// </summary>
        private readonly float _swipeInterval = 0.1f;

        /// <summary>
        /// Only sets the ID; nothing is flipped or rendered until a later FlipPage triggers
        /// RenderPages.
        /// </summary>
        public void SetCurrentPageID(string pageID)
        {
            _currentPageID = pageID;
        }

        #region Properties
        public int CurrentDayPhotoCount { get; set; } = 0;

        public int MaxPhotoCount
        {
            get { return 10; }
        }

        public bool InitialSwipe { get; set; }

        /// <summary>
        /// The event fires before the field is written, so a handler reading PhotoSelected during
        /// OnPhotoSelected still sees the previous value. Setting false never raises it.
        /// </summary>
        public bool PhotoSelected
        {
            get { return _photoSelected; }
            set
            {
                if (value)
                {
                    if (OnPhotoSelected != null)
                    {
                        OnPhotoSelected.Invoke();
                    }
                }
                _photoSelected = value;
            }
        }

        public DiaryEntryState GetDiaryState(string ID)
        {
            return _worldData.MainJournalData.GetDiaryEntryState(ID);
        }

        #endregion

        public bool IsEndOfDay { get; private set; } = false;

        public bool IsWritingInBook
        {
            get
            {
                return _journalModel.BookItemsRendering;
            }
        }

        /// <summary>
        /// True only when today's end-of-day diary entry has both the FirstPageEntered and
        /// PhotoEntered bits; either bit alone gives false.
        /// </summary>
        public bool AllDiarySectionsFilled
        {
            get
            {
                DiaryEntryState required = DiaryEntryState.FirstPageEntered | DiaryEntryState.PhotoEntered;
                DiaryEntryState entryState = _worldData.MainJournalData.GetDiaryEntryState(_worldData.CurrentDay, DiarySubsection.EndOfDay);
                return (entryState & required) == required;
            }
        }

        public Transform InspectionPoint { get { return _journalModel.InspectionPoint; } }

        public string CurrentPageID { get { return _currentPageID; } }

        /// <summary>
        /// Zenject injection entry point; wires the model's click, flip-end and cover-closed events
        /// to this manager and starts on the current day's intro page, for example DiaryIntro2 on
        /// day 2.
        /// </summary>
        [Inject]
        public void Initialise(JournalModel journalModel, PlayerRoot player, WorldData worldData, DiaryBookmarkManager diaryBookMarkManager, GlobalSettings settings,
            GvrArmModel armModel, DataManager dataManager, AudioController audioController, AudioManager audioManager, ResourceManager resourceManager,
            JournalPhotoSelectionUI journalPhotoSelectionUI, ToolSelectionManager toolSelectionManager, FeedbackEffect.Factory feedbackEffectFactory,
            CapybaraBookmark capybaraBookmark, Camera camera, ResetGame resetGame)
        {
            InitialiseBase(UITool.Book, player, settings, armModel);
            _journalModel = journalModel;
            // These three subscriptions connect the view back to this manager: a flip only renders
            // content because OnFlipPageEnd calls RenderPages.
            _journalModel.OnBookClick += OnBookClicked;
            _journalModel.OnFlipPageEnd += RenderPages;
            _journalModel.OnCoverClosed += ResetBook;
            _dataManager = dataManager;
            _mainCamera = camera;
            _worldData = worldData;
            _audioController = audioController;
            _audioManager = audioManager;
            _collider = _journalModel.GetComponent<BoxCollider>();
            // The collider lets the player click the book lying in the world; OnBookClicked and
            // later code disable it once the book is picked up.
            _collider.enabled = true;
            _resourceManager = resourceManager;
            _journalPhotoSelectionUI = journalPhotoSelectionUI;
            _toolSelectionManager = toolSelectionManager;
            _feedbackEffectFactory = feedbackEffectFactory;
            _currentPageID = string.Format("DiaryIntro{0}", _worldData.CurrentDay);
            _capybaraBookmark = capybaraBookmark;
            _resetGame = resetGame;
        }

        #region NewDiscovery
        public void AddDiaryPage(string diaryID, int day)
        {
            _worldData.MainJournalData.AddDiaryEntry(diaryID, day);
        }

        /// <summary>
        /// Same-ID requests return early, so no flip animation plays. Otherwise the direction comes
        /// from comparing page numbers, for example moving from page 3 to 5 flips forward and from
        /// 5 to 3 flips back.
        /// </summary>
        public void ChangePageTo(string journalID)
        {
            if (_currentPageID == journalID)
            {
                return;
            }

            int oldPage = _worldData.MainJournalData.GetJournalPageNumberByID(_currentPageID);
            int newPage = _worldData.MainJournalData.GetJournalPageNumberByID(journalID);
            _currentPageNumber = newPage;
            _currentPageID = journalID;
            bool moveForward = newPage > oldPage;
            _journalModel.FlipPage(moveForward);
        }

        /// <summary>
        /// Builds the ID as Diary plus section plus day, for example EndOfDay on day 2 gives
        /// DiaryEndOfDay2.
        /// </summary>
        public void AddDiaryState(int currentDay, DiarySubsection section, DiaryEntryState diaryEntryState, Vector3 worldPosition)
        {
            AddDiaryState(string.Format("Diary{0}{1}", section, currentDay), diaryEntryState, worldPosition);
        }

        /// <summary>
        /// A zero world position suppresses the feedback effect (see ShowJournalFeedbackEffect),
        /// but the state is still recorded.
        /// </summary>
        public void AddDiaryState(string ID, DiaryEntryState diaryEntryState, Vector3 worldPosition)
        {
            ShowJournalFeedbackEffect(worldPosition, FeedbackType.JournalEntry);
            _worldData.MainJournalData.AddDiaryEntryState(ID, diaryEntryState, _worldData.CurrentDay);
            //if diary is capybara clear the bookmark as we have picked it up
            if (ID.CaseInsensitiveContains("Capybara", StringComparison.OrdinalIgnoreCase))
            {
                // For IDs containing Capybara, a state with FirstPageDiscovered marks the bookmark
                // as having new info; only if that bit is absent does FirstPageEntered clear the
                // flag and hide the bookmark, so passing both bits keeps the bookmark showing.
                if ((diaryEntryState & DiaryEntryState.FirstPageDiscovered) == DiaryEntryState.FirstPageDiscovered)
                {
                    _capybaraBookmark.NewCapybaraInfo = true;
                }
                else if ((diaryEntryState & DiaryEntryState.FirstPageEntered) == DiaryEntryState.FirstPageEntered)
                {
                    _capybaraBookmark.NewCapybaraInfo = false;
                    _capybaraBookmark.Enable(false);
                }
            }
        }

        /// <summary>
        /// Always flips forward regardless of where the butterfly page lies relative to the current
        /// page.
        /// </summary>
        public void OpenButterflyPage(string butterflyID)
        {
            _currentPageID = butterflyID;
            _currentPageNumber = _worldData.MainJournalData.GetJournalPageNumberByID(butterflyID);
            _journalModel.FlipPage(true);
        }

        /// <summary>
        /// Places the book in front of the player's camera direction, 1 unit away when moving out
        /// for photo selection and 0.75 when returning, turned 180 degrees to face the player, and
        /// tweens it there over half a second in local space.
        /// </summary>
        public void MoveBookIntoPhotoSelectionPosition(bool moveOut)
        {
            if (moveOut)
            {
                Vector3 pos = _player.LocalCameraForwardAngle * Vector3.forward * 1;
                _journalModel.transform.localRotation = _player.LocalCameraForwardAngle * Quaternion.Euler(0, 180, 0);
                iTween.MoveTo(_journalModel.gameObject, iTween.Hash("position", pos, "islocal", true,
                    "time", 0.5f));
            }
            else
            {
                Vector3 pos = _player.LocalCameraForwardAngle * Vector3.forward * 0.75f;
                _journalModel.transform.localRotation = _player.LocalCameraForwardAngle * Quaternion.Euler(0, 180, 0);
                iTween.MoveTo(_journalModel.gameObject, iTween.Hash("position", pos, "islocal", true,
                    "time", 0.5f));
            }
        }

        public Vector3 GetBookPosition()
        {
            return _journalModel.transform.position;
        }

        /// <summary>
        /// The capybara bookmark object is activated only when one was injected.
        /// </summary>
        public void InitialiseBookmarks()
        {
            _journalModel.InitialiseBookmarks();
            if (_capybaraBookmark != null)
            {
                _capybaraBookmark.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Flips backward with triggerEvent set; the model's resulting events, such as cover
        /// closed, lead to ResetBook.
        /// </summary>
        public void CloseJournal()
        {
            _journalModel.FlipPage(false, triggerEvent: true);
        }
        #endregion

        #region Deserialize
        // Makes sure that we initialize anything that we didn't manage to serialize
        public void PostDeserialise()
        {
            // SANITIZE TODOS
            List<JournalToDoItemTextData> toDoTexData = _dataManager.ToDoItemTextData.ToList();
            // Adds a blank to-do entry for every text item whose ID has no saved entry. The ID
            // scan only runs when there are more text items than saved items, so equal counts skip
            // it.
            List<JournalToDoItemData> toDoData = _worldData.MainJournalData.GetToDoItems();
            if (toDoTexData.Count > toDoData.Count)
            {
                foreach (JournalToDoItemTextData textData in toDoTexData)
                {
                    JournalToDoItemData data = toDoData.FirstOrDefault((i) => { return i.ID == textData.ID; });
                    if (data == null)
                    {
                        toDoData.Add(new JournalToDoItemData(textData.ID));
                    }
                }
            }
            // END SANITIZE

            // Journal manager initialisation
            InitialiseBookmarks();

            // A book already picked up in the save must not reappear in the world, so it is hidden
            // and its collider disabled.
            if (_worldData.BookHasBeenPickedUp)
            {
                _journalModel.ShouldRender(false);
                _collider.enabled = false;
            }

            // SANITIZE DIARY DATA
            List<JournalDiaryTextData> diaryTextData = _dataManager.DiaryTextData.ToList();
            // Same repair for diary entries: each diary text ID without saved data gets a new
            // empty JournalDiaryData appended to the list from MainJournalData.DiaryData.
            List<JournalDiaryData> diaryData = _worldData.MainJournalData.DiaryData;
            if (diaryTextData.Count > diaryData.Count)
            {
                foreach (JournalDiaryTextData diaryText in diaryTextData)
                {
                    JournalDiaryData data = diaryData.FirstOrDefault((i) => { return i.ID == diaryText.ID; });
                    if (data == null)
                    {
                        diaryData.Add(new JournalDiaryData(diaryText.ID));
                    }
                }
            }
            // END SANITIZE DIARY DATA

            // Do this after ititalizing worldData main journal data
            ResetBookToIntro();
        }

        /// <summary>
        /// Marks the given day's capybara diary as fully discovered and entered, and its end-of-day
        /// diary the same plus PhotoEntered, recording the photo name placeholder for that
        /// end-of-day section.
        /// </summary>
        public void PostDeserialiseDiaryEntries(int day)
        {
            _worldData.MainJournalData.AddDiaryEntryState(string.Format("DiaryCapybara{0}", day), DiaryEntryState.FirstPageDiscovered | DiaryEntryState.SecondPageDiscovered | DiaryEntryState.FirstPageEntered | DiaryEntryState.SecondPageEntered, day);
            _worldData.MainJournalData.AddDiaryEntryState(string.Format("DiaryEndOfDay{0}", day), DiaryEntryState.FirstPageDiscovered | DiaryEntryState.SecondPageDiscovered | DiaryEntryState.FirstPageEntered | DiaryEntryState.SecondPageEntered | DiaryEntryState.PhotoEntered, day);
            _worldData.MainJournalData.AddDiaryPhoto(day, DiarySubsection.EndOfDay, "placeholder");
        }

        /// <summary>
        /// Gives the butterfly every discovery, photo, inspection and recorded flag for that day;
        /// an existing image ID is kept and only an empty one is set to placeholder.
        /// </summary>
        public void PostDeserialiseButterfly(string butterflyId, int day)
        {
            JournalButterflyData jbData = _worldData.MainJournalData.AddButterflyJournalState(butterflyId, ButterflyDocumentationState.Discovered | ButterflyDocumentationState.Photographed | ButterflyDocumentationState.Inspected | ButterflyDocumentationState.FactRecorded | ButterflyDocumentationState.PhotoRecorded | ButterflyDocumentationState.InspectRecorded, day);
            if (string.IsNullOrEmpty(jbData.ImageID))
            {
                jbData.ImageID = "placeholder";
            }
        }

        public void PostDeserializeRollbackDay(int dayToRollBackTo)
        {
            _worldData.MainJournalData.ClearEntriesToDay(dayToRollBackTo);
        }
        #endregion
        public void TriggerPhotoSelection()
        {
            _journalModel.FlipPage(false, true, true);
        }
        /// <summary>
        /// Unknown IDs report Undiscovered instead of throwing.
        /// </summary>
        public ButterflyDocumentationState GetButterflyDocumentationState(string butterflyJournalId)
        {
            JournalButterflyData data = _worldData.MainJournalData.GetButterflyData(butterflyJournalId);
            return data != null ? data.DocumentationState : ButterflyDocumentationState.Undiscovered;
        }

        /// <summary>
        /// Requires every bit in statesRequired; for example asking for Photographed and Inspected
        /// on an entry that has only Photographed returns false. Unknown IDs return false.
        /// </summary>
        public bool IsButterflyDocumented(string butterflyJournalId, ButterflyDocumentationState statesRequired)
        {
            JournalButterflyData data = _worldData.MainJournalData.GetButterflyData(butterflyJournalId);

            return data != null ?
                ((data.DocumentationState & statesRequired) == statesRequired) : false;
        }

        public void FlipPage()
        {
            _journalModel.FlipPage(true);
        }

        /// <summary>
        /// Runs when the world copy of the book is clicked: it hides that copy, adds the Book tool,
        /// preselects it in the tool selection menu and switches the current tool to ToolSelection
        /// so the player picks it from there.
        /// </summary>
        private void OnBookClicked()
        {
            _collider.enabled = false;
            _worldData.BookHasBeenPickedUp = true;
            _journalModel.ShouldRender(false);
            _toolManager.AddTool(UITool.Book);
            _toolSelectionManager.UpdateTools();
            _toolSelectionManager.SetSelectedImmediate(UITool.Book);
            _toolManager.SetCurrentTool(UITool.ToolSelection);
        }

        /// <summary>
        /// The image is swapped only for an existing entry whose ImageID is not null; otherwise
        /// nothing changes.
        /// </summary>
        public void ReplacePhotoInBook(string subjectID, string imageID)
        {
            JournalButterflyData data = _worldData.MainJournalData.GetButterflyData(subjectID);

            if (data != null)
            {
                if (data.ImageID != null)
                {
                    data.ImageID = imageID;
                }
            }
        }

        /// <summary>
        /// Starting end of day points the book at today's end-of-day diary, disables the world
        /// collider and sets _newDiscovery so the next opening flips to that page; it also records
        /// both end-of-day pages as discovered. Clearing PhotoSelected here never raises
        /// OnPhotoSelected.
        /// </summary>
        public void SetEndOfDaySequence(bool isEndOfDay = true)
        {
            IsEndOfDay = isEndOfDay;
            if (IsEndOfDay)
            {
                _currentPageID = "DiaryEndOfDay" + _worldData.CurrentDay.ToString();
                _diarySubsection = DiarySubsection.EndOfDay;
                PhotoSelected = false;
                //when the photo is facing player player we shouldnt be able to peek at the book anymore
                _collider.enabled = false;
                _newDiscovery = true;
                _worldData.MainJournalData.AddDiaryEntryState("Diary" + _diarySubsection.ToString() + _worldData.CurrentDay, DiaryEntryState.FirstPageDiscovered | DiaryEntryState.SecondPageDiscovered, _worldData.CurrentDay);
            }
            else
            {
                PhotoSelected = false;
            }
        }

        /// <summary>
        /// Showing the book flips to _currentPageID on the first open or after a reset or
        /// discovery. During end of day it targets today's end-of-day page, and once a photo has
        /// been selected it leaves end-of-day mode. Every show then refreshes photo data,
        /// bookmarks, player placement and tooltips. Hiding resets to the index page, which sets
        /// _newDiscovery again.
        /// </summary>
        public override void OnVisibilityChanged(bool isVisible)
        {
            _journalModel.ShouldRender(isVisible);
            if (isVisible)
            {
                if (_newDiscovery || _firstOpen)
                {
                    if (IsEndOfDay)
                    {
                        _currentPageID = "DiaryEndOfDay" + _worldData.CurrentDay;
                        if (PhotoSelected && IsEndOfDay) //we have taken a photo
                        {
                            IsEndOfDay = false;
                            PhotoSelected = false;
                        }
                    }
                    _collider.enabled = false;
                    // _currentPageID must already be set here, because RenderPages reads it when
                    // the model finishes this flip.
                    _journalModel.FlipPage(true);
                    _firstOpen = false;
                    _newDiscovery = false;
                    HighlightBook(false);
                }
            }
            if (isVisible)
            {
                _journalPhotoSelectionUI.SetJournalPhotoData();
                HighlightBook(false);
                _journalModel.InitialiseBookmarks();
                _journalModel.SetPlayerPositionAndCameraRotation(_player.transform.position, _mainCamera.transform.rotation);
                _worldData.BookHasBeenPickedUp = true;
                SetTooltips();
            }
            else
            {
                ResetBook();
            }
        }

        private void SetTooltips()
        {
            // Setting tooltips for the UI
            _toolManager.SetTooltip(GvrTooltip.Location.TouchPadInside, "Select");
            // Outside touch-pad swipes turn pages and the app button puts the book away, matching
            // OnTouchPosition and AppButtonChanged; the app-button outside slot is cleared.
            _toolManager.SetTooltip(GvrTooltip.Location.TouchPadOutside, "Turn Page (Swipe)");
            _toolManager.SetTooltip(GvrTooltip.Location.AppButtonInside, "Put Away");
            _toolManager.SetTooltip(GvrTooltip.Location.AppButtonOutside, string.Empty);
        }

        #region Discovery
        /// <summary>
        /// Vector3.zero acts as "no position": callers pass it to record journal data without
        /// spawning the visual effect.
        /// </summary>
        private void ShowJournalFeedbackEffect(Vector3 position, FeedbackType feedbackType)
        {
            Debug.LogFormat("ShowJournalFeedbackEffect at {0}", position);
            if (position != Vector3.zero)
            {
                _feedbackEffectFactory.Create(position, 0, feedbackType);
            }
        }

        public void AddButterflyDiscoveryByID(string butterflyJournalId, Vector3 worldPosition)
        {
            AddButterflyDiscoveryByData(_dataManager.GetButterflyByJournalID(butterflyJournalId), worldPosition);
        }

        /// <summary>
        /// Plays the discovery stinger and effect, then adds the Discovered state for the current
        /// day.
        /// </summary>
        private void AddButterflyDiscoveryByData(ButterflyData butterflyDetail, Vector3 worldPosition)
        {
            _audioController.PlayDiscoveryStinger();
            ShowJournalFeedbackEffect(worldPosition, FeedbackType.NewSpecies);
            _worldData.MainJournalData.AddButterflyJournalState(butterflyDetail.JournalID, ButterflyDocumentationState.Discovered, _worldData.CurrentDay);      
        }

        public JournalButterflyData AddButterflyJournalState(string butterflyJournalID, ButterflyDocumentationState statesToAdd)
        {
            return _worldData.MainJournalData.AddButterflyJournalState(butterflyJournalID, statesToAdd, _worldData.CurrentDay);
        }

        public void ClearButterflyNewDataState(string butterflyID)
        {
            _worldData.MainJournalData.ClearButterflyNewDataState(butterflyID);
        }

        /// <summary>
        /// Returns false and logs an error for an empty ID or one unknown to the loaded butterfly
        /// data; otherwise the result of the private overload.
        /// </summary>
        public bool AddButterflyPhotoToJournal(string butterflyJournalId, Sprite cameraImage, Vector3 worldPosition)
        {
            if (string.IsNullOrEmpty(butterflyJournalId))
            {
                Debug.LogError("No butterfly id set");
                return false;
            }
            else
            {
                ButterflyData butterflyData = _dataManager.GetButterflyByJournalID(butterflyJournalId);
                if (butterflyData != null)
                {
                    return AddButterflyPhotoToJournal(butterflyData, cameraImage, worldPosition);
                }
                else
                {
                    Debug.LogError(butterflyJournalId + " does not exist in loaded ButterflyData");
                    return false;
                }
            }
        }

        /// <summary>
        /// Returns false without any effect when the entry already has the Photographed bit.
        /// Otherwise it adds Discovered, Photographed and PhotoRecorded, logs the analytics event
        /// if that completes the species, plays a stinger that depends on completion, stores the
        /// camera sprite's name as the image ID and highlights the book tool.
        /// </summary>
        private bool AddButterflyPhotoToJournal(ButterflyData butterflyData, Sprite cameraImage, Vector3 worldPosition)
        {
            JournalButterflyData journalData = _worldData.MainJournalData.GetButterflyData(butterflyData.JournalID);

            if (journalData != null && (journalData.DocumentationState &
                ButterflyDocumentationState.Photographed) !=
                ButterflyDocumentationState.Undiscovered)
            {
                // Already documented, leave before the addbutterfly call below is called as it will override the state
                // Photographed is not enough to make the species fully documented.
                return false;
            }

            ShowJournalFeedbackEffect(worldPosition, FeedbackType.JournalEntry);
            journalData = AddButterflyJournalState(butterflyData.JournalID, ButterflyDocumentationState.Discovered |
                                                             ButterflyDocumentationState.Photographed |
                                                             ButterflyDocumentationState.PhotoRecorded);

            if (journalData.IsFullyDocumented)
            {
                OnButterflyFullyDocumented(butterflyData.JournalID);
            }

            _audioController.PlayDiscoveryStinger(journalData.IsFullyDocumented);
            journalData.ImageID = cameraImage.name;
            HighlightBook(true);
            return true;
        }

        /// <summary>
        /// An already inspected butterfly returns silently. An entry that doesn't exist yet is only
        /// logged, so inspection data is recorded only after an earlier discovery created the
        /// entry.
        /// </summary>
        public void AddButterflyInspectData(ButterflyData butterflyData, Vector3 worldPosition)
        {
            JournalButterflyData journalData = _worldData.MainJournalData.GetButterflyData(butterflyData.JournalID);
            if (journalData != null)
            {
                if ((journalData.DocumentationState & ButterflyDocumentationState.Inspected) == ButterflyDocumentationState.Inspected)
                {
                    //already get this data so we can just return now
                    return;
                }

                ShowJournalFeedbackEffect(worldPosition, FeedbackType.JournalEntry);
                // IsFullyDocumented below is read from journalData, the reference fetched before
                // this call.
                _worldData.MainJournalData.AddButterflyJournalState(butterflyData.JournalID, ButterflyDocumentationState.Discovered | ButterflyDocumentationState.Inspected, _worldData.CurrentDay);

                if (journalData.IsFullyDocumented)
                {
                    OnButterflyFullyDocumented(butterflyData.JournalID);
                }

                _audioController.PlayDiscoveryStinger(journalData.IsFullyDocumented);
            }
            else
            {
                Debug.Log("Butterfly hasnt been added to the journal something is very wrong");
            }
        }

        /// <summary>
        /// Sends a Firebase Analytics event named ButterflyComplete with the journal ID as
        /// parameter name and value 1.
        /// </summary>
        private void OnButterflyFullyDocumented(string journalId)
        {
            // Analytics
            Firebase.Analytics.FirebaseAnalytics.LogEvent("ButterflyComplete", journalId, 1);
        }
        #endregion

        /// <summary>
        /// Logs an error if world data, its journal data or the ID is missing. The scribble sound
        /// plays only when SetToDoItemCompletion returns true, at the player's position.
        /// </summary>
        public void CompleteToDoObjective(string ID, ButterflyData bfData = null)
        {
            if (_worldData != null && _worldData.MainJournalData != null && !string.IsNullOrEmpty(ID))
            {
                if (_worldData.MainJournalData.SetToDoItemCompletion(ID))
                {
                    // Fire confirmation stinger.
                    _audioManager.PlayEvent("event:/SFX/Book Sounds/JournalScribble", _player.transform.position);
                }
            }
            else
            {
                Debug.LogError("World Data or ID not set before trying to complete objective.");
            }
        }

        #region Render
        /// <summary>
        /// Returns a sprite only for image IDs containing SavedImage; entries with no image or any
        /// other image ID, such as placeholder, give null.
        /// </summary>
        public Sprite GetCurrentJournalSprite(string subjectID)
        {
            JournalButterflyData data = _worldData.MainJournalData.GetButterflyData(subjectID);

            if (data != null && !string.IsNullOrEmpty(data.ImageID))
            {
                if (data.ImageID.Contains("SavedImage"))
                {
                    return _resourceManager.GetJournalSprite(data.ImageID);
                }
            }
            return null;
        }

        /// <summary>
        /// Usually runs from the model's OnFlipPageEnd. Content is built only while the Book tool
        /// is current; otherwise nothing is drawn and existing pages are not disabled.
        /// </summary>
        public void RenderPages()
        {
            List<JournalPageRenderingInfo> pageRenderingInfo = null;
            int currentPageNumber = _worldData.MainJournalData.GetJournalPageNumberByID(_currentPageID);
            if (_toolManager.CurrentTool == UITool.Book)
            {
                _journalModel.DisablePages();

                // Order matters: any ID containing Diary is a diary page even if it also contains
                // another keyword, and IDs matching none of the three keywords are treated as
                // butterfly journal IDs.
                if (_currentPageID.CaseInsensitiveContains("Diary"))
                {
                    pageRenderingInfo = JournalFactory.BuildDiaryPages(_currentPageID, _worldData.MainJournalData.GetToDoItems(), _settings, _dataManager, this, _worldData);
                }
                else if (_currentPageID.CaseInsensitiveContains("Settings"))
                {
                    pageRenderingInfo = JournalFactory.BuildSettingsPage(_settings);
                }
                else if (_currentPageID.CaseInsensitiveContains("Credits"))
                {
                    // Strips the seven-character Credits prefix, so CreditsAudio passes Audio to
                    // the credit page builder.
                    pageRenderingInfo = JournalFactory.BuildCreditPages(_currentPageID.Substring(7), _dataManager, _settings);
                }
                else
                {
                    JournalButterflyData butterflyData = _worldData.MainJournalData.GetJournalButterflyDataByID(_currentPageID);
                    pageRenderingInfo = JournalFactory.BuildButterflyPages(butterflyData, _resourceManager, _worldData.MainCameraData, _dataManager, _settings);
                }
            }

            if (pageRenderingInfo != null && pageRenderingInfo.Count > 0)
            {
                //page number idea: get page number for next, double it then -1 and thats the left hand page
                currentPageNumber = ((currentPageNumber - 1) * 2) + 1;
                _journalModel.RenderPage(pageRenderingInfo[0], true, currentPageNumber);
                if (pageRenderingInfo.Count > 1)
                {
                    _journalModel.RenderPage(pageRenderingInfo[1], false, ++currentPageNumber);
                }
            }
        }
        #endregion
        #region Reset
        /// <summary>
        /// Called from the model's OnCoverClosed and when settings or credits are closed; targets
        /// today's index page, for example DiaryIndex4 on day 4, and sets _newDiscovery so the next
        /// showing flips to it.
        /// </summary>
        public void ResetBook()
        {
            _currentPageID = "DiaryIndex" + _worldData.CurrentDay;
            _currentPageNumber = _worldData.MainJournalData.GetJournalPageNumberByID(_currentPageID);
            _journalModel.InitialiseBookmarks();
            _newDiscovery = true;
        }

        /// <summary>
        /// The base IDs added here, DiaryIntro, DiaryIndex, DiaryCapybara and DiaryEndOfDay, are
        /// the prefixes that ResetBookToIntro, ResetBook and SetEndOfDaySequence combine with the
        /// day number.
        /// </summary>
        public void AddNewDayEntries(int day)
        {
            _worldData.MainJournalData.AddDiaryEntry("DiaryIntro", day);
            _worldData.MainJournalData.AddDiaryEntry("DiaryIndex", day);
            _worldData.MainJournalData.AddDiaryEntry("DiaryCapybara", day);
            _worldData.MainJournalData.AddButterflyBlankPages(day, _dataManager);
            _worldData.MainJournalData.AddDiaryEntry("DiaryEndOfDay", day);
        }

        /// <summary>
        /// Same as ResetBook but targets today's intro page; PostDeserialise calls it last so the
        /// page lookup sees the sanitised diary data.
        /// </summary>
        public void ResetBookToIntro()
        {
            _currentPageID = "DiaryIntro" + _worldData.CurrentDay;
            _currentPageNumber = _worldData.MainJournalData.GetJournalPageNumberByID(_currentPageID);
            _journalModel.InitialiseBookmarks();
            _newDiscovery = true;
        }
        #endregion
        #region Controls
        /// <summary>
        /// swipeLeft true moves forward and false moves back. Nothing happens until InitialSwipe is
        /// set or while another tool is current. A displayed photo selection takes every swipe
        /// first. Returns true when a page move or special-case action took the swipe.
        /// </summary>
        private bool HorizontalSwipe(bool swipeLeft)
        {
            if (!InitialSwipe)
            {
                return false;
            }

            if (_toolManager.CurrentTool != UITool.Book)
            {
                return false;
            }

            if (_journalPhotoSelectionUI.PhotosBeingDisplayed)
            {
                _journalPhotoSelectionUI.SwapOutPhotos(swipeLeft);
                return true;
            }

            // On settings only a backward swipe acts, closing the book and resetting to the index;
            // a forward swipe is still reported as handled.
            if (_currentPageID.CaseInsensitiveContains("Settings"))
            {
                if (!swipeLeft)
                {
                    _journalModel.FlipPage(false, triggerEvent: true);
                    ResetBook();
                }
                return true;
            }

            if (_currentPageID.CaseInsensitiveContains("Credits"))
            {
                HandleCreditsSwipe(swipeLeft);
                return true;
            }

            // Refreshed from the current page ID because other methods change _currentPageID
            // without updating the number.
            _currentPageNumber = _worldData.MainJournalData.GetJournalPageNumberByID(_currentPageID);

            #region Right swipe
            if (swipeLeft)
            {
                // With only the cover open, a forward swipe just flips the cover without changing
                // the page ID.
                if (_journalModel.BookState == BookAnimationState.CoverOpen)
                {
                    _journalModel.FlipPage(swipeLeft);
                    return true;
                }

                string nextJournalID = _worldData.MainJournalData.GetNextPageJournalID(_currentPageNumber);
                if (!string.IsNullOrEmpty(nextJournalID))
                {
                    // The new ID is set before ChangePage flips, so RenderPages draws the next
                    // page when the flip ends.
                    _currentPageID = nextJournalID;
                    ChangePage(_currentPageNumber + 1);
                    return true;
                }
            }
            #endregion
            #region Left swipe
            else
            {
                // With no previous page, an open journal is flipped closed instead; that path
                // still returns false.
                string previousJournalID = _worldData.MainJournalData.GetPreviousPageJournalID(_currentPageNumber);
                if (!string.IsNullOrEmpty(previousJournalID))
                {
                    _currentPageID = previousJournalID;
                    ChangePage(_currentPageNumber - 1);
                    return true;
                }
                else if (_journalModel.BookState == BookAnimationState.JournalOpen)
                {
                    _journalModel.FlipPage(false, triggerEvent: true);
                }
            }
            #endregion
            return false;
        }

        /// <summary>
        /// Credits run Runaway, Audio, Google going forward. A backward swipe on Runaway closes the
        /// book and resets to the index. A forward swipe on Google and any other credits ID do
        /// nothing.
        /// </summary>
        private void HandleCreditsSwipe(bool swipeLeft)
        {
            #region Runaway images credits
            if (_currentPageID == "CreditsRunaway")
            {
                if (swipeLeft)
                {
                    _currentPageID = "CreditsAudio";
                    _journalModel.FlipPage(true);
                    return;
                }
                else
                {
                    //deactivate credits
                    _journalModel.FlipPage(false, triggerEvent: true);
                    // ResetBook runs here because closing credits has to return the book to
                    // today's index page.
                    ResetBook();
                }
            }
            #endregion
            #region Wwise audio credits
            else if (_currentPageID == "CreditsAudio")
            {
                // Each move sets the next credits ID before flipping, so the render at flip end
                // uses it.
                if (swipeLeft)
                {
                    _currentPageID = "CreditsGoogle";
                    _journalModel.FlipPage(true);
                    return;
                }
                else
                {
                    _currentPageID = "CreditsRunaway";
                    _journalModel.FlipPage(false);
                    return;
                }
            }
            #endregion
            #region Google cardboard credits
            else if (_currentPageID == "CreditsGoogle")
            {
                // Google is the last credits page, so only a backward move to Audio is handled.
                if (!swipeLeft)
                {
                    _currentPageID = "CreditsAudio";
                    _journalModel.FlipPage(false);
                    return;
                }
            }
            #endregion
        }

        private void HighlightBook(bool enabled)
        {
            _toolManager.HighlightTool(UITool.Book, enabled);
        }

        /// <summary>
        /// Direction is compared before the number is overwritten; for example going from 4 to 5
        /// flips forward.
        /// </summary>
        private void ChangePage(int pageNumber = 1)
        {
            bool direction = _currentPageNumber < pageNumber;
            _currentPageNumber = pageNumber;
            _journalModel.FlipPage(direction);
        }
        #endregion
        #region Overrides
        /// <summary>
        /// Places the pointer's rotation centre 0.1 below and 0.25 behind the player, turned with
        /// the player's rotation.
        /// </summary>
        public override Vector3 GetRotationCentrePoint()
        {
            return _player.transform.position + _player.transform.rotation * _pointerOffsetVector;
        }

        public override float GetRaycastDistance()
        {
            return 2f;
        }

        public override LayerMask GetRaycastMask()
        {
            // Raycasts hit only the BookRaycast layer, up to the 2 unit distance above.
            return 1 << LayerMask.NameToLayer("BookRaycast");
        }

        /// <summary>
        /// Touch start only records the origin for swipe measurement; releasing the pad returns
        /// false.
        /// </summary>
        public override bool OnTouch(bool isTouching, Vector2 position)
        {
            if (isTouching)
            {
                _startTouchPos = position;
                return true;
            }
            return false;
        }

        public bool CanSwipe { get; set; } = false;

        /// <summary>
        /// Measures horizontal travel from the touch start. For example, a start x of 0.2 and a
        /// current x of 0.7 give 0.5, above 0.45, so it moves back a page, while a travel of -0.5
        /// moves forward. CanSwipe re-arms 0.1 seconds after the last handled swipe. Returns true
        /// only on the update that handled a swipe.
        /// </summary>
        public override bool OnTouchPosition(Vector2 position)
        {
            _handleSwipe = false;
            _currentTouchPos = position;
            _deltaTouchChange = _currentTouchPos - _startTouchPos;

            if (!CanSwipe && (Time.time - _waitStartTime) > _swipeInterval)
            {
                CanSwipe = true;
            }

            if (_deltaTouchChange.x > _swipeLimit) //swipe to right
            {
                if (CanSwipe)
                {
                    _handleSwipe = true;
                    HorizontalSwipe(false);
                    CanSwipe = false;
                    _waitStartTime = Time.time;
                }
            }
            else if (_deltaTouchChange.x < -_swipeLimit && CanSwipe) //swipe to left
            {
                _handleSwipe = true;
                HorizontalSwipe(true);
                CanSwipe = false;
                _waitStartTime = Time.time;
            }

            if (_handleSwipe)
            {
                _startTouchPos = _currentTouchPos;
            }
            return _handleSwipe;
        }

        /// <summary>
        /// Returning true consumes the press. Animating photos block it. A displayed photo
        /// selection first tries to go back, and if that fails the photos return to the deck and
        /// the tooltips are restored. An active reset screen also blocks it. Otherwise OnBookClosed
        /// is raised.
        /// </summary>
        public override bool AppButtonChanged(bool isDown)
        {
            if (isDown)
            {
                if (_journalPhotoSelectionUI.PhotosAnimating)
                {
                    return true;
                }
                else if (_journalPhotoSelectionUI.PhotosBeingDisplayed)
                {
                    if (!_journalPhotoSelectionUI.GoBack())
                    {
                        _journalPhotoSelectionUI.ResetPhotos(false); //if we dont want to replace a image, put them back in the deck
                        SetTooltips();
                    }
                    return true;
                }
                else if (_resetGame.gameObject.activeSelf)
                {
                    return true; //block internal ui
                }

                if(OnBookClosed != null)
                {
                    OnBookClosed.Invoke();
                }
            }
            return false;  //return to tool selection
        }
        #endregion

        /// <summary>
        /// The photo selection UI is reset before the photo name is stored for the diary ID.
        /// </summary>
        public void AddDiaryPhoto(string ID, string photoName)
        {
            _journalPhotoSelectionUI.ResetPhotos(true);
            _worldData.MainJournalData.AddDiaryPhoto(ID, photoName);
        }

        /// <summary>
        /// Refreshes the photo selection data after deletion so the removed photo no longer shows.
        /// </summary>
        public void DeletePhoto(string photoName)
        {
            _worldData.DeletePhoto(photoName);
            _journalPhotoSelectionUI.SetJournalPhotoData(true);
        }

        /// <summary>
        /// Produces one entry per to-do text item for that day and time of day, looked up by ID in
        /// the journal data; without world or journal data the list comes back empty.
        /// </summary>
        public List<JournalToDoItemData> GetToDoItems(int day, bool isDaytime)
        {
            List<JournalToDoItemTextData> toDoItems = _dataManager.GetToDoItemTextForDay(day, isDaytime);
            List<JournalToDoItemData> toDoData = new List<JournalToDoItemData>();
            for (int i = 0; i < toDoItems.Count; i++)
            {
                if(_worldData != null && _worldData.MainJournalData != null)
                {
                    toDoData.Add(_worldData.MainJournalData.GetToDoItem(toDoItems[i].ID));
                }
            }
            return toDoData;
        }
    }
}
