/*
 * Runs the end-of-day scene as a quest node. Activation opens the tent and starts a coroutine on
 * the player that waits on flags set by event handlers. A tent click fades the screen while the
 * player is moved out of view, and then the journal is forced open with tool switching locked
 * until a photo is chosen and the book is closed. On day 5 the exit scene loads. On other days a
 * prompt canvas appears in front of the journal and a touchpad click ends the day. CheckCompleted
 * reports the flag the coroutine sets at its end, and OnComplete removes all four event
 * subscriptions.
 */
#region usings
using Flutter.Managers;
using Flutter.Enums;
using System.Collections;
using UnityEngine;
using Flutter.Objects.Custom;
using Flutter.UI;
using Flutter.Objects;
using Firebase.Analytics;
#endregion

namespace Flutter.Quest
{
    public class QuestEndOfDaySequence : QuestNode
    {
        #region fields

        private TentObject _tentObject;
        private FadeToBlack _screenFade;
        private PlayerRoot _player;
        private JournalManager _journalManager;
        private PointerManager _pointerManager;
        private Camera _camera;
        /// <summary>
        /// Set only at the end of EndOfDaySequence, in either the day-5 branch or the prompt
        /// branch, and read by CheckCompleted.
        /// </summary>
        private bool _sequenceCompleted = false;
        
        /// <summary>
        /// Flags set by the event handlers and polled by the coroutine's WaitUntil steps.
        /// ResetMainSequence clears them each time the node is activated.
        /// </summary>
        private bool _tentClicked = false;
        private bool _photoSelected = false;
        private bool _bookClosed = false;
        private bool _touchbuttonClicked = false;
        private ToolManager _toolManager;
        private EndOfDayCanvas _endOfDayCanvas;
        private JournalModel _journalModel;
        /// <summary>
        /// Pose saved just before the player is moved away. It is restored only by
        /// MovePlayerAndBlackoutScene(false).
        /// </summary>
        private Vector3 _playerStartingPosition;
        private Quaternion _playerStartingRotation;
        private AudioManager _audioManager;
        private SceneChanger _sceneChanger;
        #endregion

        #region public API

        public QuestEndOfDaySequence(string id, int day, TentObject tentObject, FadeToBlack screenFade, 
            PlayerRoot player, JournalManager journalManager, PointerManager pointerManager, 
            ToolManager toolManager, EndOfDayCanvas endOfDayCanvas, JournalModel journalModel, AudioManager audioManager, 
            Camera camera, SceneChanger sceneChanger) : base(id, day)
        {
            _tentObject = tentObject;
            _screenFade = screenFade;
            _player = player;
            _journalManager = journalManager;
            _pointerManager = pointerManager;
            _toolManager = toolManager;
            _camera = camera;
            _endOfDayCanvas = endOfDayCanvas;
            _journalModel = journalModel;
            _audioManager = audioManager;
            _sceneChanger = sceneChanger;
        }

        public override void OnActive()
        {
            _tentObject.OpenTentDoor(true);
            // Clears the flags before the handlers are subscribed and the coroutine starts, so
            // flags left over from an earlier activation cannot let a WaitUntil pass at once.
            ResetMainSequence();

            _journalManager.AddDiaryPage("DiaryEndOfDay", Day);

            // Only the tent and photo events are subscribed here. The book-closed and touchpad
            // handlers are added later by the coroutine, at the step that waits for them, so
            // earlier book closes or clicks are not counted.
            _tentObject.OnTentClicked += HandleOnTentClicked;
            _journalManager.OnPhotoSelected += HandleOnPhotoSelected;

            // Kept hidden until DisplayEndOfDayPrompt shows and positions it.
            _endOfDayCanvas.gameObject.SetActive(false);

            // The coroutine runs on the PlayerRoot component, so it lives as long as that object's
            // coroutines do.
            _player.StartCoroutine(EndOfDaySequence());

            base.OnActive();
        }

        private void HandleOnPhotoSelected()
        {
            _photoSelected = true;
        }

        private void HandleOnTentClicked()
        {
            _audioManager.PlayOneShot("event:/SFX/World Sounds/OpenTentDoor", _tentObject.transform.position);

            string diaryName = "DiaryEndOfDay" + Day.ToString();
            // The entry name adds the day number, so Day 3 gives "DiaryEndOfDay3". Both discovery
            // flags are combined into one state value.
            _journalManager.AddDiaryState(diaryName, DiaryEntryState.FirstPageDiscovered | DiaryEntryState.SecondPageDiscovered,Vector3.zero);

            _tentClicked = true;
        }

        private void HandleOnBookClosed()
        {
            _bookClosed = true;
        }

        public override void OnComplete()
        {
            _tentObject.OnTentClicked -= HandleOnTentClicked;
            _journalManager.OnPhotoSelected -= HandleOnPhotoSelected;
            _journalManager.OnBookClosed -= HandleOnBookClosed;
            _pointerManager.OnTouchpadClick -= HandleOnTouchpadClick;
            

            base.OnComplete();
        }

        public override void OnCompleteDeserialise()
        {
            base.OnCompleteDeserialise();
        }

        IEnumerator EndOfDaySequence()
        {

            yield return new WaitUntil(() => _tentClicked);
            Debug.Log("ENDOFDAY: Tent Clicked");

            // The yield waits for the whole fade coroutine, including the callback that moves the
            // player away, before the journal setup below runs.
            yield return _player.StartCoroutine(_screenFade.EnumerateFadeForAction(true, true, () => { MovePlayerAndBlackoutScene(true); }));


            FirebaseAnalytics.LogEvent("CompleteDay", "Day", Day);
            // The journal enters end-of-day mode, the Book tool is forced, and user tool changes
            // are locked, so the player stays on the journal until a photo is selected.
            _journalManager.SetEndOfDaySequence(true);
            _toolManager.SetCurrentTool(UITool.Book, false);
            _toolManager.EnableUserToolChanges(false);
            Debug.Log("ENDOFDAY: Blacked out and returned on journal");

            Debug.Log("ENDOFDAY: Finished waiting for Book Closed and Photo Select - current status is: " + (_bookClosed && _photoSelected).ToString()); 
            yield return new WaitUntil(() => _photoSelected);
            // Tool changes are allowed again between photo selection and closing the book.
            _toolManager.EnableUserToolChanges(true);

            // Subscribed only now, so a book close before this point leaves _bookClosed false.
            _journalManager.OnBookClosed += HandleOnBookClosed;
            yield return new WaitUntil(() => _bookClosed);

            // Tool changes are locked again for the rest of the sequence.
            _toolManager.EnableUserToolChanges(false);

            // On day 5 the sequence ends by loading the exit scene. There is no second fade or
            // prompt, and the journal stays in end-of-day mode.
            if (Day == 5)
            {
                _sequenceCompleted = true;
                _sceneChanger.LoadExitScene();
            }
            else
            {
                yield return _player.StartCoroutine(_screenFade.EnumerateFadeForAction(true, true, () => { DisplayEndOfDayPrompt(); }));

                Debug.Log("ENDOFDAY: Added event subscription to on click");
                // The click handler is attached only once the prompt is visible, so earlier
                // touchpad clicks cannot end the day.
                _pointerManager.OnTouchpadClick += HandleOnTouchpadClick;

                yield return new WaitUntil(() => _touchbuttonClicked);

                // This undoes the lock and the journal mode that were set after the tent click,
                // before the node is marked complete.
                _toolManager.EnableUserToolChanges(true);

                Debug.Log("ENDOFDAY: Touch Button Clicked");
                _endOfDayCanvas.gameObject.SetActive(false);
                _journalManager.SetEndOfDaySequence(false);

                _sequenceCompleted = true;

            }

        }

        void DisplayEndOfDayPrompt()
        {
            if (_endOfDayCanvas != null)
            {
                _endOfDayCanvas.gameObject.SetActive(true);
                _endOfDayCanvas.transform.rotation = _journalModel.transform.rotation;
                // The rotation is copied first because this line reads the canvas's forward
                // vector. The canvas then sits 0.25 units behind the journal along the journal's
                // own forward direction.
                _endOfDayCanvas.transform.position = _journalModel.transform.position + _endOfDayCanvas.transform.forward * (-0.25f);
            }
            else
            {
                Debug.LogError("End of Day Canvas is invalid in end of day Quest Sequence.");
            }
        }

        private bool HandleOnTouchpadClick()
        {
            _touchbuttonClicked = true;
            // Always returns true to the pointer manager after setting the flag.
            return true;
        }

        public override bool CheckCompleted()
        {
            return _sequenceCompleted;
        }

        private void MovePlayerAndBlackoutScene(bool moveToTent)
        {
            if (moveToTent)
            {
                _playerStartingPosition = _player.transform.position;
                _playerStartingRotation = _player.transform.rotation;
                // Keeps the saved pose, then puts the player 5000 units below the origin with x
                // and z set to 0, out of view during the blackout.
                _player.transform.position = new Vector3(0, -5000, 0);
            }
            else
            {
                // Restores the pose stored by a previous call with true. Without such a call, the
                // stored fields still hold their default values.
                _player.transform.SetPositionAndRotation(_playerStartingPosition, _playerStartingRotation);
            }
        }

        private void ResetMainSequence()
        {
            _sequenceCompleted = false;
            _tentClicked = false;
            _photoSelected = false;
            _bookClosed = false;
            _touchbuttonClicked = false;
        }
        #endregion
    }
}
