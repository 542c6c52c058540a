/*
 * Drives the 3D journal that the player raises from and lowers to their belt, with a book state
 * that moves from CoverClosed through CoverOpen to JournalOpen. RaiseUpBook parents the book to
 * the player, refills the photo pocket and opens the outer case. FlipPage opens the inner journal,
 * turns pages or closes back to the cover, and ShouldRender(false) closes everything and
 * deactivates the object. Waits on the JournalAnimator poll once per frame. Setting BookState
 * enables the photo pocket and settings button only at CoverOpen and raises OnBookStateChanged,
 * while _isFlipping keeps flip requests from overlapping.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Flutter.Data;
using Flutter.Enums;
using Flutter.Extensions;
using Flutter.Interaction;
using Flutter.Managers;
using Flutter.Objects;
using FMODUnity;
using UnityEngine;
using Zenject;

namespace Flutter.UI
{
    public class JournalModel : ClickableObject
    {
        public delegate void BookStateChanged(BookAnimationState state);

        public delegate void BookClickDelegate();

        public float BookRaiseTimer = 2f;
        public float PageFlipTime = 0.25f;
        public float FadeTextDuration = 1f;
        public float TextTravelSpeed = 25f;

        private JournalPhotoSelectionUI _journalPhotoSelectionUI;
        private PlayerRoot _player;
        private Journal.CapybaraBookmark _capybaraBookmark;
        private Journal.JournalSettingsButton _journalLoadSettings;
        private Journal.JournalAnimator _journalAnimator;
        private Quaternion _startingRotation = Quaternion.identity;
        private bool _isFlipping;
        private AudioManager _audioManager;
        private MeshCollider _meshCollider;

        public BookInstructions BookInstructions { get; private set; }
        public Transform InspectionPoint { get; private set; }

        private Journal.JournalPageRenderer _leftPageRenderer;
        private Journal.JournalPageRenderer _rightPageRenderer;
        private DiaryBookmarkManager _diaryBookmarks;

        /// <summary>
        /// Always false, so the check in LowerBook never returns early.
        /// </summary>
        public bool BookItemsRendering { get { return false; } }

        private BookAnimationState _currentBookState;

        /// <summary>
        /// Set only by the coroutines below; every assignment runs ParseBookState.
        /// </summary>
        public BookAnimationState BookState
        {
            get
            {
                return _currentBookState;
            }
            private set
            {
                _currentBookState = value;
                ParseBookState();
            }
        }

        /// <summary>
        /// The photo pocket's collider and the settings button are usable only while the cover is
        /// open, so neither can be clicked once the inner journal is open or the book is closed.
        /// </summary>
        private void ParseBookState()
        {
            if (_currentBookState == BookAnimationState.CoverOpen)
            {
                _journalPhotoSelectionUI.EnableCollider(true);
                _journalLoadSettings.IsTargetable = true;
            }
            else
            {
                _journalLoadSettings.IsTargetable = false;
                _journalPhotoSelectionUI.EnableCollider(false);
            }


            if (OnBookStateChanged != null)
                OnBookStateChanged(_currentBookState);
        }

        public event FlipPageEnd OnFlipPageEnd;
        public delegate void FlipPageEnd();

        public event ClosedCover OnCoverClosed;
        public delegate void ClosedCover();

        public event BookStateChanged OnBookStateChanged;

        public event BookClickDelegate OnBookClick;

        [Inject]
        public void Initialise(GlobalSettings settings, AudioManager audioManager, PointerUIController pointerUIController, ResourceManager materialManager, PlayerRoot player, JournalPhotoSelectionUI photoSelectionUI, Journal.CapybaraBookmark capybaraBookmark, Journal.JournalSettingsButton journalLoadSettings)
        {
            _player = player;
            _audioManager = audioManager;

            InspectionPoint = transform.Find("InspectionPoint");

            _leftPageRenderer = transform.SearchForNamedChild<Journal.JournalPageRenderer>("LeftPage");
            _rightPageRenderer = transform.SearchForNamedChild<Journal.JournalPageRenderer>("RightPage");

            _diaryBookmarks = transform.SearchForNamedChild<DiaryBookmarkManager>("Journal_Master_Ctrl/Journal_Master/JournalCASECentral_JNT/JournalTurn_RIGHT_JNT/Journal_Central_JNT/DiaryBookmarks");
            _journalAnimator = GetComponent<Journal.JournalAnimator>();
            _meshCollider = GetComponent<MeshCollider>();

            _journalPhotoSelectionUI = photoSelectionUI;
            BookInstructions = transform.SearchForNamedChild<BookInstructions>("BookInstructions");

            _capybaraBookmark = capybaraBookmark;
            _journalLoadSettings = journalLoadSettings;
        }

        /// <summary>
        /// OnBookClick fires only on a click while clicked is false and a handler is attached;
        /// clicked is set only when the event fires, and this class never clears it.
        /// </summary>
        public bool clicked = false;
        public override void OnTargetClick()
        {
            if (!clicked && OnBookClick != null)
            {
                OnBookClick();
                clicked = true;
            }
            base.OnTargetClick();
        }

        public void StartMeshColliderCooldown()
        {
            StartCoroutine(DisableCollisionCooldown());
        }

        /// <summary>
        /// Turns the book's mesh collider off for one second, then back on.
        /// </summary>
        private IEnumerator DisableCollisionCooldown()
        {
            _meshCollider.enabled = false;
            yield return new WaitForSeconds(1f);
            _meshCollider.enabled = true;
        }

        /// <summary>
        /// Hides both page renderers and re-initialises the bookmarks, which also shows the
        /// capybara bookmark.
        /// </summary>
        public void DisablePages()
        {
            _leftPageRenderer.gameObject.SetActive(false);
            _rightPageRenderer.gameObject.SetActive(false);

            InitialiseBookmarks();
        }

        public void RenderPage(JournalPageRenderingInfo pageData, bool left, int pageNumber)
        {
            // Page data is ignored unless the inner journal is open; left selects the left
            // renderer, otherwise the right one is used.
            if (pageData != null && _currentBookState == BookAnimationState.JournalOpen)
            {
                gameObject.SetActive(true);
                if (left)
                {
                    _leftPageRenderer.RenderPage(pageData, pageNumber);
                }
                else
                {
                    _rightPageRenderer.RenderPage(pageData, pageNumber);
                }
            }
        }

        public override UIPointerType PointerType { get { return UIPointerType.Interact; } }

        public void SetPlayerPositionAndCameraRotation(Vector3 position, Quaternion rotation)
        {
        }

        public void ShouldRender(bool renderBook)
        {
            if (renderBook)
            {
                RaiseUpBook();
            }
            else
            {
                LowerBook();
            }
        }

        void LowerBook()
        {
            if (BookItemsRendering)
                return;

            // Stops any raise or flip coroutine first so it cannot set BookState after the close
            // starts; the object is activated because a coroutine cannot start on an inactive
            // object.
            StopAllCoroutines();
            gameObject.SetActive(true);
            StartCoroutine(MoveBookToBelt());
        }

        public void EnableEndOfDayPrompt(bool enable, string customText = null)
        {

        }

        public void FlipPage(bool left, bool triggerEvent = false, bool displayPhotoSelection = false)
        {
            // Calls made while an open, close or flip coroutine runs are dropped. With
            // triggerEvent the pages are hidden and the inner journal closes back to CoverOpen,
            // optionally opening the photo selection. Otherwise an open journal turns a page, and
            // either cover state opens the inner journal.
            if (_isFlipping)
                return;

            if (triggerEvent)
            {
                DisablePages();
                StartCoroutine(CloseInnerJournal(displayPhotoSelection));
                return;
            }

            if (BookState.Equals(BookAnimationState.JournalOpen))
            {
                StartCoroutine(FlipBookPage(left));
            }
            else if (BookState.Equals(BookAnimationState.CoverOpen) || BookState.Equals(BookAnimationState.CoverClosed))
            {
                StartCoroutine(OpenJournalCover());
            }
        }

        /// <summary>
        /// Polls CaseIsOpen each frame after closing the inner journal, then sets CoverOpen, which
        /// re-enables the pocket collider. If asked, it waits 0.5 s and clicks the photo pocket as
        /// the player would.
        /// </summary>
        IEnumerator CloseInnerJournal(bool showPhotoSelection = false)
        {
            _isFlipping = true;
            _journalAnimator.CloseInnerJournal();

            while (!_journalAnimator.CaseIsOpen())
            {
                yield return new WaitForEndOfFrame();
            }

            BookState = BookAnimationState.CoverOpen;
            if (showPhotoSelection)
            {
                yield return new WaitForSeconds(0.5f);
                _journalPhotoSelectionUI.OnTargetClick();
            }

            _isFlipping = false;
        }

        IEnumerator OpenJournalCover()
        {
            _isFlipping = true;

            _journalAnimator.OpenInnerJournal();
            while (!_journalAnimator.JournalIsOpen())
            {
                yield return new WaitForEndOfFrame();
            }

            BookState = BookAnimationState.JournalOpen;

            if (OnFlipPageEnd != null)
                OnFlipPageEnd();

            _isFlipping = false;
        }

        /// <summary>
        /// Waits 0.01 s, plays the page-turn sound and raises OnFlipPageEnd.
        /// </summary>
        IEnumerator FlipBookPage(bool left)
        {
            _isFlipping = true;

            yield return new WaitForSeconds(0.01f);
            _audioManager.PlayOneShot("event:/SFX/Book Sounds/JournalPageTurn", transform.position);

            if (OnFlipPageEnd != null)
                OnFlipPageEnd();

            _isFlipping = false;
        }

        public void RaiseUpBook()
        {
            // The book's parent is moved under the player only when it is not there already, with
            // its local pose zeroed so the book follows the player.
            if (transform.parent.parent != _player.transform)
            {
                transform.parent.SetParent(_player.transform);
                transform.parent.transform.localPosition = Vector3.zero;
                transform.parent.transform.localRotation = Quaternion.Euler(Vector3.zero);
            }

            // The photos are refilled before the book is shown, so the pocket holds the current
            // list.
            _journalPhotoSelectionUI.InitialisePhotoPocket();
            gameObject.SetActive(true);
            StartCoroutine(MoveBookIntoPosition());
        }

        public void InitialiseBookmarks()
        {
            _diaryBookmarks.InitialiseBookmarks();
            _capybaraBookmark.gameObject.SetActive(true);
        }

        IEnumerator MoveBookIntoPosition()
        {
            _journalAnimator.OpenOuterCase();

            // Places the book 0.75 units ahead along the player's camera-forward angle, turned 180
            // degrees about y from that angle.
            transform.localPosition = _player.LocalCameraForwardAngle * Vector3.forward * 0.75f;
            transform.localRotation = _player.LocalCameraForwardAngle * Quaternion.Euler(0f, 180f, 0f);

            yield return new WaitForEndOfFrame();

            _audioManager.PlayOneShot("event:/SFX/Book Sounds/OpenJournal", transform.position);

            // BookState becomes CoverOpen only after the animator reports the case open.
            while (!_journalAnimator.CaseIsOpen())
            {
                yield return new WaitForEndOfFrame();
            }
            BookState = BookAnimationState.CoverOpen;
        }

        /// <summary>
        /// Closes everything, hides the pages and plays the close sound. It waits a single frame
        /// only if the case is not yet reported closed, then resets the animator triggers, sets
        /// CoverClosed, raises OnCoverClosed and deactivates the object.
        /// </summary>
        IEnumerator MoveBookToBelt()
        {
            _journalAnimator.CloseAll();
            DisablePages();
            _audioManager.PlayOneShot("event:/SFX/Book Sounds/CloseJournal", transform.position);
            if (!_journalAnimator.CaseIsClosed())
            {
                yield return new WaitForEndOfFrame();
            }

            _journalAnimator.ResetAllTriggers();
            BookState = BookAnimationState.CoverClosed;

            if (OnCoverClosed != null)
                OnCoverClosed();

            gameObject.SetActive(false);
        }

        /// <summary>
        /// Deactivation, as at the end of MoveBookToBelt, clears _isFlipping so a flip cut off by
        /// StopAllCoroutines or disabling cannot block later flips; it also hides the pocket's page
        /// dots.
        /// </summary>
        private void OnDisable()
        {
            _journalPhotoSelectionUI.DisablePageDots();
            _isFlipping = false;
        }
    }
}
