/*
 * Shows the day's camera photos as a pocket inside the journal that, when clicked with the book
 * tool, fans up to six photos out into a grid and lets the player page through the rest.
 * InitialisePhotoPocket and SetJournalPhotoData copy the world's photo list in reverse order.
 * OnTargetClick starts the fan-out and the background fade, SwapOutPhotos slides one page out and
 * the next in, and ResetPhotos sends the photos back to the pocket. _activePage,
 * _currentIndexPosition and _numberOfActivePages tie the page dots to the slice of photos shown.
 * PhotosAnimating blocks paging and resetting while a coroutine still runs.
 */
using System;
using System.Collections;
using System.Linq;
using Flutter.Enums;
using Flutter.Interaction;
using Flutter.Managers;
using Flutter.Data;
using Zenject;
using Flutter.Extensions;
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable RCS1084 // Use coalesce expression instead of conditional expression.
#pragma warning disable RCS1213 // Remove unused member declaration.
public class JournalPhotoSelectionUI : ClickableObject
{
    /// <summary>
    /// True from the click that fans the photos out until ReturnPhotosToPocket has finished putting
    /// them back.
    /// </summary>
    public bool PhotosBeingDisplayed { get; private set; }
    /// <summary>
    /// Set by each photo coroutine for its whole run; SwapOutPhotos and ResetPhotos do nothing
    /// while it is true.
    /// </summary>
    public bool PhotosAnimating { get; private set; }

    private Collider _collider;

    /// <summary>
    /// Static so it can size the two arrays below in their field initialisers.
    /// </summary>
    private static readonly int _numPhotosPerPage = 6;
    private readonly int _maxPhotos = 60; // should be based of data, but I know what the number should be.

    /// <summary>
    /// Number of slots that the move, nudge and return loops walk. Every assignment sets it to the
    /// page size of six; before InitialisePhotoPocket it is 0, so those loops do nothing.
    /// </summary>
    private int _activePhotoCount;

    private Vector3[] _photoDisplayPositions = new Vector3[_numPhotosPerPage];
    private JournalPhoto[] _photos = new JournalPhoto[_numPhotosPerPage];

    private Image[] _pageDots;
    private int _numPageDots;
    private Sprite _inactivePageSprite;
    private Sprite _activePageSprite;

    private JournalManager _journalManager;

    /// <summary>
    /// Index in _todaysPhotos of the photo in slot 0, always _activePage times the page size, for
    /// example 12 on page 2.
    /// </summary>
    private int _currentIndexPosition;
    private Text _instructionText;

    private Sprite[] _todaysPhotos;
    private ToolManager _toolManager;
    private WorldData _worldData;

    private int _numberOfActivePages;
    private int _activePage;

    private Image _backgroundImage;

    [Inject]
    private void Initialise(ToolManager toolManager, ResourceManager resourceManager, JournalManager journalManager, WorldData worldData)
    {
        _worldData = worldData;
        _toolManager = toolManager;
        var container = transform.Find("HighlightImages");
        _instructionText = transform.SearchForNamedChild<Text>("InstructionText");
        // 60 / 6 gives ten page dots, so the object needs children PageDot0 to PageDot9.
        _numPageDots = _maxPhotos / _numPhotosPerPage;
        // Each slot needs a child Photo0 to Photo5 and a matching Highlight0 to Highlight5 under
        // HighlightImages; a missing child makes Find return null and the GetComponent call throw.
        for (int i = 0; i < _numPhotosPerPage; ++i)
        {
            _photos[i] = transform.Find($"Photo{i}").GetComponent<JournalPhoto>();
            _photos[i].SetHighlightImage(container.Find($"Highlight{i}").GetComponent<Image>());
        }

        var pageDots = transform.Find("PageDots");
        _pageDots = new Image[_numPageDots];
        for (int i = 0; i < _numPageDots; ++i)
        {
            _pageDots[i] = pageDots.Find($"PageDot{i}").GetComponent<Image>();
        }

        _inactivePageSprite = resourceManager.GetJournalSprite("CircleUnselected");
        _activePageSprite = resourceManager.GetJournalSprite("CircleSelected");
        _journalManager = journalManager;
    }


    protected override void Start()
    {
        base.Start();
        // The trigger collider starts off; InitialisePhotoPocket or the journal's EnableCollider
        // call switches it on so the pocket can be clicked.
        _collider = GetComponent<Collider>();
        _collider.isTrigger = true;
        _collider.enabled = false;
        _backgroundImage = transform.SearchForNamedChild<Image>("Background");
        SetupPhotoPositions();
        EnablePhotos(false);
        DisablePageDots();
    }

    public override bool ToolCanInteract(UITool tool)
    {
        return tool.Equals(UITool.Book);
    }

    /// <summary>
    /// Slots 0 to 2 form the top row (y 517.5) and slots 3 to 5 the bottom row (y -363.5), with x
    /// falling by 840 from one column to the next, so slot i always fans to the same grid cell.
    /// </summary>
    void SetupPhotoPositions()
    {
        _photoDisplayPositions[0] = new Vector3(1659.05f, 517.5f, 750f);
        _photoDisplayPositions[1] = new Vector3(819.05f, 517.5f, 750f);
        _photoDisplayPositions[2] = new Vector3(-20.95f, 517.5f, 750f);
        _photoDisplayPositions[3] = new Vector3(1659.05f, -363.5f, 750f);
        _photoDisplayPositions[4] = new Vector3(819.05f, -363.5f, 750f);
        _photoDisplayPositions[5] = new Vector3(-20.95f, -363.5f, 750f);
    }

    public void EnableCollider(bool enable)
    {
        _collider.enabled = enable;
    }

    public void InitialisePhotoPocket()
    {
        // Reverse().ToArray() builds a new array, so the last photo in the world's list shows in
        // slot 0 and the world data keeps its order.
        _todaysPhotos = _worldData.MainCameraData.TodaysPhotos;
        _todaysPhotos = _todaysPhotos.Reverse().ToArray();

        _activePhotoCount = _numPhotosPerPage;
        EnablePhotos(false);
        for (int i = 0; i < _numPhotosPerPage; ++i)
        {
            // Slots beyond the photo count get a null image; with 4 photos, slots 4 and 5 get
            // null.
            _photos[i].SetPhotoImage(i < _todaysPhotos.Length ? _todaysPhotos[i] : null, false);
            _photos[i].MoveToStartPosition();
        }

        _collider.enabled = true;
        DisablePageDots();

        // Both lines round the photo count over six up: with 13 photos, ceil(13/6) = 3 and 13/6 +
        // 1 = 2 + 1 = 3, and with 12 photos both give 2.
        _numberOfActivePages = Mathf.CeilToInt(_todaysPhotos.Length / (float)_numPhotosPerPage);
        var number = (_todaysPhotos.Length / _numPhotosPerPage) + ((_todaysPhotos.Length % _numPhotosPerPage) == 0 ? 0 : 1);
        Debug.LogFormat("ActivePages = {0}, recalc = {1}, {2}", _numberOfActivePages, number, _todaysPhotos.Length);
        _activePage = 0;
        _currentIndexPosition = 0;
    }

    public void SetJournalPhotoData(bool enablePhotos = false)
    {
        // Re-reads the list and refills the six slots from _currentIndexPosition, so photos taken
        // since setup appear while the current page index stays the same.
        _todaysPhotos = _worldData.MainCameraData.TodaysPhotos;
        _todaysPhotos = _todaysPhotos.Reverse().ToArray();

        for (int i = 0; i < _numPhotosPerPage; ++i)
        {
            _photos[i].SetPhotoImage(i + _currentIndexPosition < _todaysPhotos.Length ? _todaysPhotos[i + _currentIndexPosition] : null, enablePhotos);
        }

        _numberOfActivePages = Mathf.CeilToInt(_todaysPhotos.Length / (float)_numPhotosPerPage);
        DisablePageDots();
        if (enablePhotos)
            EnableValidPageDots();
    }

    /// <summary>
    /// left moves forward a page and the other direction moves back, wrapping at both ends; with 3
    /// pages, left from page 2 goes to page 0 and right from page 0 goes to page 2.
    /// </summary>
    public void SwapOutPhotos(bool left)
    {
        if (PhotosAnimating)
            return;

        if (_numberOfActivePages == 1)
            return;

        if (left)
        {
            _activePage++;
            if (_activePage == _numberOfActivePages)
            {
                _activePage = 0;
            }
        }
        else
        {
            _activePage--;
            if (_activePage < 0)
            {
                _activePage = _numberOfActivePages - 1;
            }
        }

        _currentIndexPosition = _activePage * _numPhotosPerPage;

        // The dots switch to the new page at once, before the slide finishes.
        EnableValidPageDots();
        StartCoroutine(SwapPhotosCoroutine(left));
    }

    /// <summary>
    /// Slides the slots out one by one 0.05 s apart, in slot order for left and in reverse order
    /// otherwise. It then waits 0.5 s, fills each slot from the new _currentIndexPosition and
    /// slides it back in the same order; with six slots a swap takes about 1.1 s.
    /// </summary>
    IEnumerator SwapPhotosCoroutine(bool left)
    {
        PhotosAnimating = true;
        if (left)
        {
            for (int i = 0; i < _activePhotoCount; i++)
            {
                _photos[i].MoveOffScreen(left);
                yield return new WaitForSeconds(0.05f);
            }
        }
        else
        {
            for (int i = _activePhotoCount - 1; i >= 0; i--)
            {
                _photos[i].MoveOffScreen(left);
                yield return new WaitForSeconds(0.05f);
            }
        }

        yield return new WaitForSeconds(0.5f);

        _activePhotoCount = _numPhotosPerPage;
        // All six slots are deactivated before any of them gets its new image.
        EnablePhotos(false);
        if (left)
        {
            for (int i = 0; i < _activePhotoCount; i++)
            {
                var photoNum = i + _currentIndexPosition;
                _photos[i].SetPhotoImage(photoNum < _todaysPhotos.Length ? _todaysPhotos[photoNum] : null, false);
                _photos[i].MoveOnScreen(left);
                yield return new WaitForSeconds(0.05f);
            }
        }
        else
        {
            for (int i = _activePhotoCount - 1; i >= 0; i--)
            {
                var photoNum = i + _currentIndexPosition;
                _photos[i].SetPhotoImage(photoNum < _todaysPhotos.Length && photoNum >= 0 ? _todaysPhotos[photoNum] : null, false);
                _photos[i].MoveOnScreen(left);
                yield return new WaitForSeconds(0.05f);
            }
        }

        PhotosAnimating = false;
    }

    /// <summary>
    /// Unfocuses the first focused photo, clears the instruction text and returns true; returns
    /// false when no photo is focused.
    /// </summary>
    public bool GoBack()
    {
        for (int i = 0; i < _numPhotosPerPage; ++i)
        {
            if (_photos[i].IsFocused)
            {
                _photos[i].RemoveFocus();
                _instructionText.text = string.Empty;
                return true;
            }
        }
        return false;
    }

    public void DisablePageDots()
    {
        for (int i = 0; i < _numPageDots; ++i)
        {
            _pageDots[i].enabled = false;
        }
    }

    public void EnablePhotos(bool enable)
    {
        for (int i = 0; i < _numPhotosPerPage; ++i)
        {
            _photos[i].gameObject.SetActive(enable);
        }

        _instructionText.gameObject.SetActive(enable);
    }

    public override void OnTargetClick()
    {
        // With no photos the click is ignored, so the pocket never opens empty.
        if (_todaysPhotos.Length == 0)
            return;

        // The pocket collider stays off while the photos are out; the end of ReturnPhotosToPocket
        // turns it back on.
        _collider.enabled = false;

        _journalManager.MoveBookIntoPhotoSelectionPosition(true);

        // The fade and the fan-out run side by side as separate coroutines.
        StartCoroutine(FadeColor(true));
        StartCoroutine(MovePhotosIntoPosition());


        PhotosBeingDisplayed = true;

        SetTooltips();
        base.OnTargetClick();
    }

    void SetTooltips()
    {
        _toolManager.SetTooltip(GvrTooltip.Location.TouchPadInside, "Inspect Photo");
        _toolManager.SetTooltip(GvrTooltip.Location.TouchPadOutside, "See more photos (Swipe)");
        _toolManager.SetTooltip(GvrTooltip.Location.AppButtonInside, "Put Away");
        _toolManager.SetTooltip(GvrTooltip.Location.AppButtonOutside, string.Empty);
    }

    public void ResetPhotos(bool flipPage = false)
    {
        // Ignored while a fan-out, swap or return is still animating; the fade-out starts together
        // with the return.
        if (PhotosAnimating)
            return;

        StartCoroutine(ReturnPhotosToPocket(flipPage));
        StartCoroutine(FadeColor(false));
    }

    /// <summary>
    /// After a fixed 1.4 s wait it re-enables the pocket collider and clears both flags. Only then,
    /// when flipPage is set, does it ask the journal to flip the page.
    /// </summary>
    IEnumerator ReturnPhotosToPocket(bool flipPage)
    {
        PhotosAnimating = true;

        _instructionText.gameObject.SetActive(false);
        _journalManager.MoveBookIntoPhotoSelectionPosition(false);
        DisablePageDots();

        for (int i = 0; i < _activePhotoCount; ++i)
        {
            _photos[i].ReturnPhotoToPocket();
        }

        yield return new WaitForSeconds(1.4f);

        _instructionText.gameObject.SetActive(false);
        _collider.enabled = true;
        PhotosBeingDisplayed = false;
        PhotosAnimating = false;

        if (flipPage)
        {
            _journalManager.FlipPage();
        }
    }

    private IEnumerator FadeColor(bool fadeIn)
    {
        // The faded state is black at 187/255 alpha, about 73% opaque.
        Color fadedColor = new Color(0f, 0f, 0f, 187f / 255f);

        var frameWait = new WaitForEndOfFrame();

        if (_backgroundImage != null)
            _backgroundImage.enabled = true;

        var startingColor = fadeIn ? Color.clear : fadedColor;
        var targetColor = fadeIn ? fadedColor : Color.clear;

        // t grows by 0.048 each frame, so the loop runs 21 frames (t from 0 to 0.96) before the
        // colour snaps to the target.
        float t = 0f;
        while (t < 1f)
        {
            _backgroundImage.color = Color.Lerp(startingColor, targetColor, t);
            t += 0.048f;
            yield return frameWait;
        }

        _backgroundImage.color = targetColor;
    }

    /// <summary>
    /// Sends each slot to its grid position 0.05 s apart, then waits 1.4 s before showing the page
    /// dots and clearing PhotosAnimating.
    /// </summary>
    IEnumerator MovePhotosIntoPosition()
    {
        PhotosAnimating = true;

        for (int i = 0; i < _activePhotoCount; ++i)
        {
            _photos[i].MovePhotoIntoPosition(_photoDisplayPositions[i]);
            yield return new WaitForSeconds(0.05f);
        }

        yield return new WaitForSeconds(1.4f);

        EnableValidPageDots();
        PhotosAnimating = false;
    }

    /// <summary>
    /// Shows one dot per active page and gives the selected sprite only to the dot at _activePage;
    /// dots past the page count are left untouched.
    /// </summary>
    private void EnableValidPageDots()
    {
        for (int i = 0; i < _numberOfActivePages; ++i)
        {
            _pageDots[i].enabled = true;
            _pageDots[i].sprite = _activePage == i ? _activePageSprite : _inactivePageSprite;
        }
    }

    /// <summary>
    /// Nudges every slot while the pointer is over the pocket; OnTargetExit sends the slots back to
    /// their start positions.
    /// </summary>
    public override void OnTargetEnter()
    {
        for (int i = 0; i < _activePhotoCount; ++i)
        {
            _photos[i].NudgePhoto();
        }
    }

    public override void OnTargetExit()
    {
        base.OnTargetExit();

        for (int i = 0; i < _activePhotoCount; ++i)
        {
            _photos[i].ReturnToStartPosition(false);
        }
    }

    public void SetInstructionText(bool enable, string textString)
    {
        _instructionText.gameObject.SetActive(enable);
        _instructionText.text = textString;
        // Each call also resets the text colour to white.
        _instructionText.color = Color.white;
    }

    /// <summary>
    /// Snaps the slots back, clears the background tint and hides and empties the instruction text,
    /// so the next enable starts from the closed state.
    /// </summary>
    private void OnDisable()
    {
        for (int i = 0; i < _activePhotoCount; ++i)
        {
            _photos[i].ReturnToStartPosition(true);
        }
        _backgroundImage.color = Color.clear;
        _instructionText.gameObject.SetActive(false);
        _instructionText.text = String.Empty;
    }
}
