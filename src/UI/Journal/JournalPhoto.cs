/*
 * Drives one photo in the journal's photo selection. It animates the photo with iTween between a
 * pocket position recorded by MoveToStartPosition and a display position. A two-click focus cycle
 * either adds the photo to the current end-of-day diary page or deletes it. MoveToStartPosition
 * must run before the move methods, because they offset from _startingPosition. _scaleFactor is
 * shared by the display, hover, pocket and slide animations, and _usingPlaceholderPhoto from
 * SetPhotoImage keeps the collider off when there is no real photo.
 */
using System.Collections;
using Flutter.Data;
using Flutter.Enums;
using Flutter.Interaction;
using Flutter.Managers;
using Flutter.Objects.Custom;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenject;

[UsedImplicitly]
public class JournalPhoto : ClickableObject
{
    /// <summary>
    /// True when SetPhotoImage received a null sprite and shows the placeholder; the move
    /// coroutines never enable the collider for such a photo.
    /// </summary>
    private bool _usingPlaceholderPhoto;

    private Vector3 _startingPosition;
    private Image _photo;

    private Collider _collider;

    // ReSharper disable once FieldCanBeMadeReadOnly.Local
    private bool _photosBeingDisplayed;

    private Quaternion _startingRotation;

    private Sprite _placeholderSprite;

    /// <summary>
    /// The scale the photo rests at: 1.167 on display and 1 in the pocket. Hover exit, RemoveFocus
    /// and MoveOnScreen return to it.
    /// </summary>
    private float _scaleFactor;

    private Vector3 _displayPosition;
    private Image _highlightImage;
    private DeleteJournalPhotoButton _deleteButton;

    private JournalManager _journalManager;
    private WorldData _worldData;
    private JournalPhotoSelectionUI _journalPhotoSelectionUI;

    [Inject]
    public void Initialise(
        ResourceManager resourceManager, 
        JournalManager journalManager,
       WorldData worldData,
        JournalPhotoSelectionUI journalPhotoSelectionUI)
    {
        // Fetched once at injection; ReturnToStartPosition compares the current sprite against it.
        _placeholderSprite = resourceManager.GetJournalSprite("PhotoPlaceholder");
        _journalManager = journalManager;
        _worldData = worldData;
        _journalPhotoSelectionUI = journalPhotoSelectionUI;
    }

  #region Properties

    public bool IsFocused { get; private set; }

  #endregion

    private void Awake()
    {
        _photo = GetComponent<Image>();
        _collider = GetComponent<Collider>();
        _startingRotation = Quaternion.identity;
    }

    protected override void Start()
    {
        base.Start();
        _deleteButton = transform.Find("Delete").GetComponent<DeleteJournalPhotoButton>();
        _deleteButton.OnDeletePhoto += DeleteCurrentPhoto;
    }

    /// <summary>
    /// The sprite's name is the key passed to JournalManager to identify the photo.
    /// </summary>
    private void DeleteCurrentPhoto()
    {
        _journalManager.DeletePhoto(_photo.sprite.name);
    }

    /// <summary>
    /// The first click focuses the photo. A click while focused unfocuses it and acts: at end of
    /// day the photo is added to the page named "DiaryEndOfDay" plus the current day, e.g.
    /// "DiaryEndOfDay3" on day 3, and the journal turns to that page; otherwise the photo is
    /// deleted. The instruction text is shown only while focused.
    /// </summary>
    public override void OnTargetClick()
    {
        if (IsFocused)
        {
            IsFocused = !IsFocused;
            if (_journalManager.IsEndOfDay)
            {
                _journalManager.AddDiaryPhoto("DiaryEndOfDay" + _worldData.CurrentDay, _photo.sprite.name);
                _journalManager.PhotoSelected = true;
                _journalManager.ChangePageTo("DiaryEndOfDay" + _worldData.CurrentDay); 
            }
            else
            {
                DeleteCurrentPhoto();
            }
        }
        else
        {
            IsFocused = !IsFocused;
        }

        if (IsFocused)
        {
            if (_journalManager.IsEndOfDay)
            {
                _journalPhotoSelectionUI.SetInstructionText(true, "Click one more time to add to journal");
            }
            else
            {
                _journalPhotoSelectionUI.SetInstructionText(true, "Click one more time to delete photo");
            }
        }
        else
        {
            if (_journalManager.IsEndOfDay)
            {
                _journalPhotoSelectionUI.SetInstructionText(false, string.Empty);
            }
            else
            {
                _journalPhotoSelectionUI.SetInstructionText(false, string.Empty);
            }
        }
    }

    /// <summary>
    /// Drops focus and resets the scale that hovering enlarged.
    /// </summary>
    public void RemoveFocus()
    {
        transform.localScale = new Vector3(_scaleFactor, _scaleFactor, _scaleFactor);
        IsFocused = false;
    }

    public void SetHighlightImage(Image image)
    {
        _highlightImage = image;
    }

    /// <summary>
    /// Shows a camera pointer at end of day, when a click adds the photo, and a trash pointer
    /// otherwise.
    /// </summary>
    public override UIPointerType PointerType
    {
        get
        {
            if (_journalManager.IsEndOfDay)
            {
               return UIPointerType.Camera;
            }
            return UIPointerType.Trash;
        }
    }

    public override bool ToolCanInteract(UITool tool) { return tool == UITool.Book; }

    /// <summary>
    /// The collider is fetched again, then disabled; the highlight is hidden and focus dropped, so
    /// a re-enabled photo starts unfocused and unclickable until a move coroutine turns the
    /// collider back on.
    /// </summary>
    private void OnDisable()
    {
        _collider = GetComponent<Collider>();
        _collider.enabled = false;
        if (_highlightImage != null)
        {
            _highlightImage.enabled = false;
        }
        IsFocused = false;
    }

    /// <summary>
    /// Lifts the photo 800 units above its pocket over 0.25 s. It then moves it to the display
    /// position, turns it to 180 degrees about Y and scales it to 1.167, all over 0.75 s. Each wait
    /// runs 0.01 s longer than its tween, and the image and collider are enabled only after
    /// arrival.
    /// </summary>
    public IEnumerator MoveIntoDisplayPositionCoroutine(Vector3 displayPosition)
    {
        _displayPosition = displayPosition;

        iTween.MoveTo(gameObject, iTween.Hash("position",
            new Vector3(_startingPosition.x, _startingPosition.y + 800f, _startingPosition.z), "islocal", true, "time",
            0.25f));
        yield return new WaitForSeconds(0.26f);
        iTween.MoveTo(gameObject, iTween.Hash("position", _displayPosition, "islocal", true, "time", 0.75f, "easetype",
            iTween.EaseType.easeInOutCubic));
        iTween.RotateTo(gameObject,
            iTween.Hash("rotation", new Vector3(0, 180, 0), "islocal", true, "time", 0.75f, "easetype",
                iTween.EaseType.easeInOutSine));

        _scaleFactor = 1.167f;
        iTween.ScaleTo(gameObject, new Vector3(_scaleFactor, _scaleFactor, _scaleFactor), 0.75f);
        yield return new WaitForSeconds(0.76f);
        _photo.enabled = true;
        _collider.enabled = !_usingPlaceholderPhoto;
    }

    public override void OnTargetEnter()
    {
        iTween.ScaleTo(gameObject, new Vector3(1.3f, 1.3f, 1.3f), 0.25f);
    }

    /// <summary>
    /// A focused photo keeps its 1.3 hover scale, so it stays enlarged while awaiting the
    /// confirming click.
    /// </summary>
    public override void OnTargetExit()
    {
        if (!IsFocused)
        {
            iTween.ScaleTo(gameObject, new Vector3(_scaleFactor, _scaleFactor, _scaleFactor), 0.25f);
        }
    }

    /// <summary>
    /// The collider is disabled first so the photo can't be clicked on the way back, and the scale
    /// is set to 1 for the pocket.
    /// </summary>
    public void ReturnPhotoToPocket()
    {
        _collider.enabled = false;
        _scaleFactor = 1f;
        _photo.enabled = !_usingPlaceholderPhoto;
        StartCoroutine(ReturnPhotoToPocketCoroutine());
    }

    /// <summary>
    /// Reverses the display move: it lifts the photo to 800 above the pocket while restoring
    /// rotation and scale, then drops it into the pocket after a 0.25 s delay.
    /// </summary>
    public IEnumerator ReturnPhotoToPocketCoroutine()
    {
        _deleteButton.EnableDelete(false);
        iTween.MoveTo(gameObject, iTween.Hash("position",
            new Vector3(_startingPosition.x, _startingPosition.y + 800f, _startingPosition.z), "islocal", true, "time",
            0.75f));
        iTween.RotateTo(gameObject,
            iTween.Hash("rotation", _startingRotation.eulerAngles, "islocal", true, "time", 0.75f, "easetype",
                iTween.EaseType.easeInOutSine));
        iTween.ScaleTo(gameObject, new Vector3(_scaleFactor, _scaleFactor, _scaleFactor), 0.75f);
        yield return new WaitForSeconds(0.76f);
        iTween.MoveTo(gameObject,
            iTween.Hash("position", _startingPosition, "islocal", true, "time", 0.25f, "easetype",
                iTween.EaseType.easeInOutCubic, "delay", 0.25f));
        yield return new WaitForSeconds(0.26f);
        _photosBeingDisplayed = false;
    }

    /// <summary>
    /// A null sprite selects the placeholder; forceDisplay shows the image even then.
    /// </summary>
    public void SetPhotoImage(Sprite sprite, bool forceDisplay = false)
    {
        gameObject.SetActive(true);
        _usingPlaceholderPhoto = sprite == null;
        _photo.sprite = _usingPlaceholderPhoto ? _placeholderSprite : sprite;
        _photo.enabled = forceDisplay ? true : !_usingPlaceholderPhoto;
    }

    public void MovePhotoIntoPosition(Vector3 displayPosition)
    {
        // While this flag is set, NudgePhoto and the tween in ReturnToStartPosition do nothing;
        // ReturnPhotoToPocketCoroutine clears it at its end.
        _photosBeingDisplayed = true;
        StartCoroutine(MoveIntoDisplayPositionCoroutine(displayPosition));
    }

    /// <summary>
    /// Runs only on an active, enabled object, because StartCoroutine fails otherwise.
    /// StopAllCoroutines cancels any move in progress, so two coroutines never drive the photo at
    /// once.
    /// </summary>
    public void MoveOffScreen(bool left, float time = 0.25f)
    {
        if (isActiveAndEnabled)
        {
            StopAllCoroutines();
            _photo.enabled = !_usingPlaceholderPhoto;
            StartCoroutine(MoveOffScreenCoroutine(left, time));
        }
    }

    private IEnumerator MoveOffScreenCoroutine(bool left, float time)
    {
        // With left true the photo goes 5000 units toward +x of the display position. The scale
        // target is zero, reached over five times the move time.
        iTween.MoveTo(gameObject, iTween.Hash("position",
            new Vector3(_displayPosition.x + (left ? 5000 : -5000), _displayPosition.y, _displayPosition.z), "islocal",
            true, "time", time, "easetype", iTween.EaseType.easeInCubic));
        iTween.ScaleTo(gameObject, Vector3.zero * 0.5f, time * 5);
        yield return new WaitForSeconds(time + 0.1f);
    }

    public void MoveOnScreen(bool left, float time = 0.25f)
    {
        if (isActiveAndEnabled)
        {
            StopAllCoroutines();
            StartCoroutine(MoveOnScreenCoroutine(left, time));
        }
    }

    private IEnumerator MoveOnScreenCoroutine(bool left, float time)
    {
        // Starts 5000 units on the opposite side from where MoveOffScreen sends it for the same
        // left value. It then slides in to the display position and scales back to _scaleFactor.
        transform.localPosition = new Vector3(_displayPosition.x - (left ? 5000 : -5000), _displayPosition.y,
            _displayPosition.z);
        iTween.MoveTo(gameObject, iTween.Hash("position", _displayPosition, "islocal", true, "time", time, "easetype",
            iTween.EaseType.easeInCubic));
        iTween.ScaleTo(gameObject,
            iTween.Hash("scale", new Vector3(_scaleFactor, _scaleFactor, _scaleFactor), "time", time, "easetype",
                iTween.EaseType.easeInCubic));
        yield return new WaitForSeconds(time);
        _photo.enabled = true;
        _collider.enabled = !_usingPlaceholderPhoto;
    }

    /// <summary>
    /// Raises the photo 50 units above its pocket, unless the photos are being displayed.
    /// </summary>
    public void NudgePhoto()
    {
        if (_photosBeingDisplayed)
        {
            return;
        }

        iTween.MoveTo(gameObject, iTween.Hash("position",
            new Vector3(_startingPosition.x, _startingPosition.y + 50f, _startingPosition.z), "islocal", true, "time",
            0.25f));
    }

    /// <summary>
    /// With immediate set, it stops tweens and snaps to the pocket pose at scale 1, showing the
    /// image unless it holds the placeholder. The tween back to the pocket still runs only when the
    /// photos aren't on display.
    /// </summary>
    public void ReturnToStartPosition(bool immediate = false)
    {
        if (immediate)
        {
            iTween.Stop(gameObject);
            transform.localPosition = _startingPosition;
            transform.localRotation = _startingRotation;
            transform.localScale = Vector3.one;
            _photo.enabled = _photo.sprite != _placeholderSprite;
        }

        if (_photosBeingDisplayed)
        {
            return;
        }

        iTween.MoveTo(gameObject, iTween.Hash("position", _startingPosition, "islocal", true, "time", 0.25f));
    }

    /// <summary>
    /// Records the current local position as the pocket. The rotation is set to 180 degrees about Y
    /// only while it is still the identity set in Awake, so later calls leave it unchanged.
    /// </summary>
    public void MoveToStartPosition()
    {
        _startingPosition = transform.localPosition;
        if (_startingRotation == Quaternion.identity)
        {
            _startingRotation = Quaternion.Euler(_startingRotation.eulerAngles.x, 180, 0);
            transform.localRotation = _startingRotation;
        }
    }

    private IEnumerator WaitTillDisplayed()
    {
        _photosBeingDisplayed = true;
        yield return new WaitForSeconds(1);
        _photosBeingDisplayed = false;
    }

    public void Deselect()
    {
        IsFocused = false;
    }
}
