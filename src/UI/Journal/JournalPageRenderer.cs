/*
 * Lays a JournalPageRenderingInfo out on a journal page by reusing pooled Image and Text children,
 * and clones more when the pool runs out. RenderPage resets the page through EnableEntries(false),
 * which destroys the previous bookmarks and clickable fields and frees every pooled entry. A
 * coroutine then claims one pooled entry per populated item, sizes and places it from the item's
 * rect, and attaches bookmarks or clickable fields from the injected factories. Clicking a
 * clickable field fades its hidden text or image in, clicks the page's other fields and records
 * butterfly or diary state with JournalManager. IsRendering stays true from RenderPage until the
 * coroutine ends or the object is disabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;
using FMOD.Studio;
using Flutter.Data;
using Flutter.Enums;
using Flutter.Extensions;
using Flutter.Interaction;
using Flutter.Managers;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Flutter.UI.Journal
{
// ReSharper disable once CheckNamespace
//--------------JOURNAL PAGE RENDERER----------------
    public class JournalPageRenderer : MonoBehaviour
    {
        #region Floats and Ints
        #endregion Floats and Ints

        #region Bools
        
        /// <summary>
        /// Unity stops a disabled object's coroutines, so OnDisable clears this too; otherwise a
        /// render cut short would leave it true.
        /// </summary>
        public bool IsRendering { get; private set; }

        /// <summary>
        /// Set while a fill-in method calls OnTargetClick on the other clickable fields, so a
        /// nested fill-in call made during that loop skips the loop instead of recursing. Each call
        /// resets it to false at the end.
        /// </summary>
        private bool clickOccured;

        #endregion Bools

        #region Strings
        #endregion Strings

        #region Vectors and Rects
        #endregion Vectors and Rects

        #region GameObjects
        #endregion GameObjects

        #region References

        private Flutter.Managers.ResourceManager _resourceManager;

        private GlobalSettings _settings;

        private Flutter.Managers.AudioManager _audioManager;

        private Bookmark.Factory _bookmarkFactory;

        private ClickableJournalField.Factory _clickTextFactory;

        private Flutter.Managers.JournalManager _journalManager;

        /// <summary>
        /// Zenject calls this at injection. Besides storing the services, it builds the entry pools
        /// from the Image and Text components found under this transform. The page number text is
        /// taken out of the text pool so it is never handed out or blanked, and all entries start
        /// disabled and empty.
        /// </summary>
        [Inject]
        public void Initialise(
            Flutter.Managers.ResourceManager resourceManager,
            GlobalSettings settings,
            Flutter.Managers.AudioManager audioManager,
            Bookmark.Factory bookmarkFactory,
            ClickableJournalField.Factory clickTextFactory,
            Flutter.Managers.JournalManager journalManager)
        {
            _resourceManager = resourceManager;
            _settings = settings;
            _audioManager = audioManager;
            _bookmarkFactory = bookmarkFactory;
            _clickTextFactory = clickTextFactory;
            _journalManager = journalManager;
            
            _pageImageItems.AddRange(transform.GetComponentsInChildren<Image>());
            _pageTextItems.AddRange(transform.GetComponentsInChildren<Text>());
            _pageNumber = transform.SearchForNamedChild<Text>("PageNumber");
            _pageTextItems.Remove(_pageNumber);
            EnableEntries(false);
        }

        #endregion References

        #region Monobehaviours

        public void Start()
        {
            
        }

        #endregion Monobehaviours

        #region Lists and Arrays

        /// <summary>
        /// An image entry is free when its enabled flag is false, and element 0 is the template
        /// cloned when every entry is in use.
        /// </summary>
        private List<Image> _pageImageItems = new List<Image>();

        /// <summary>
        /// Text entries follow the same rule: disabled means free, and element 0 is the clone
        /// template.
        /// </summary>
        private List<Text> _pageTextItems = new List<Text>();

        /// <summary>
        /// These hold the bookmarks and clickable fields built for the current page; EnableEntries
        /// destroys and empties both before each render.
        /// </summary>
        private List<Bookmark> _bookmarks = new List<Bookmark>();
        private List<ClickableJournalField> _clickableJournalFields = new List<ClickableJournalField>();
        #endregion Lists and Arrays

        #region Misc
        private readonly Color _clearWhiteColor = new Color(1, 1, 1, 0);

        private Text _pageNumber;

        #endregion Misc

        //--------------JOURNAL PAGE RENDERER FUNCTIONS----------------

        #region Monobehaviour Functions

        public void OnDisable()
        {
            IsRendering = false;
        }

        #endregion Monobehaviour Functions

        /// <summary>
        /// The object is activated first because StartCoroutine needs an active GameObject.
        /// IsRendering is set before the coroutine starts, so callers see it at once.
        /// </summary>
        public void RenderPage(JournalPageRenderingInfo pageData, int pageNumber)
        {
            gameObject.SetActive(true);
            EnableEntries(false);
            IsRendering = true;
            StartCoroutine(RenderPageItems(pageData, pageNumber));
        }

        /// <summary>
        /// Reads every list of pageData with the same index i, so it relies on them being parallel.
        /// An item with both text and an image gets one text entry and one image entry at the same
        /// rect.
        /// </summary>
        private IEnumerator RenderPageItems(JournalPageRenderingInfo pageData, int pageNumber)
        {
            EnableEntries(false);
            for (int i = 0; i < pageData.LocationsAndDimensions.Count; i++)
            {
                // Items with neither text nor an image are skipped; AddJournalPageItem never adds
                // these, but the lists are public.
                if (string.IsNullOrEmpty(pageData.ImageFileIDs[i]) && pageData.TextEntries[i] == null)
                {
                    continue;
                }

                if (pageData.TextEntries[i] != null)
                {
                    // Takes the first free pooled text, cloning a new one if all are in use.
                    var textEntry = GetFirstDisabledTextEntry();
                    textEntry.enabled = true;
                    textEntry.rectTransform.sizeDelta = pageData.LocationsAndDimensions[i].size;
                    // The rect's position becomes the local x and y; z is always 20.
                    textEntry.rectTransform.localPosition = new Vector3(pageData.LocationsAndDimensions[i].position.x,
                        pageData.LocationsAndDimensions[i].position.y, 20f);
                    textEntry.alignment = pageData.TextEntries[i].TextAlignment;
                    textEntry.color = pageData.TextEntries[i].TextColor;
                    textEntry.text = pageData.TextEntries[i].TextString;
                    textEntry.fontSize = pageData.TextEntries[i].FontSize;
                    textEntry.lineSpacing = pageData.TextEntries[i].LineSpacing;
                    textEntry.resizeTextForBestFit = pageData.TextEntries[i].BestFit;
                   
                    // Clickable text is set to clear below and stays hidden until a click fades it
                    // in through FadeInText.
                    if (pageData.ClickableFieldEnabled[i])
                    {
                        // Copied to a local because the for loop's i is a single variable shared
                        // by all iterations; a callback reading TextEntries[i] later would see its
                        // final value.
                        var firstText = pageData.TextEntries[i].IsFirstText;

                        // Declared before Create so the callback can pass its own field: the
                        // lambda reads the variable when clicked, after Create has assigned it.
                        ClickableJournalField ctf = null;
                        // Pages whose ID matches "Diary" under CaseInsensitiveContains record
                        // diary state on click; any other page records butterfly state.
                        if (pageData.ID.CaseInsensitiveContains("Diary", StringComparison.CurrentCultureIgnoreCase))
                        {
                            // The fifth argument is true only for the first clickable field
                            // created on this page.
                            ctf = _clickTextFactory.Create(pageData.LocationsAndDimensions[i].size,
                                textEntry.transform, () => FillInDiaryTextField(textEntry, pageData.ID, firstText, ctf),
                                false, _clickableJournalFields.Count == 0, null);
                        }
                        else
                        {
                            ctf = _clickTextFactory.Create(pageData.LocationsAndDimensions[i].size,
                                textEntry.transform,
                                () => FillInButterflyTextField(textEntry, pageData.ID, firstText, ctf),
                                false, _clickableJournalFields.Count == 0, null);
                        }
                       
                        textEntry.color = Color.clear;
                        _clickableJournalFields.Add(ctf);
                    }
                }

                if (!string.IsNullOrEmpty(pageData.ImageFileIDs[i]))
                {
                    var imageEntry = GetFirstDisabledImageEntry();
                    imageEntry.enabled = true;
                    imageEntry.rectTransform.sizeDelta = pageData.LocationsAndDimensions[i].size;
                    imageEntry.rectTransform.localPosition = new Vector3(pageData.LocationsAndDimensions[i].position.x,
                        pageData.LocationsAndDimensions[i].position.y, 20f);
                    imageEntry.color = pageData.CustomImageColor[i];

                    // Settings pages take a different bookmark path from all other pages.
                    if (pageData.BookmarkEnabled[i])
                    {
                        // On Settings pages the bookmark gets a null ID and true as its last
                        // argument.
                        if (pageData.ID.CaseInsensitiveContains("Settings", StringComparison.CurrentCultureIgnoreCase))
                        {
                            var b = _bookmarkFactory.Create(imageEntry.rectTransform.sizeDelta, imageEntry.transform,
                                null, true);
                            _bookmarks.Add(b);
                        }
                        else
                        {
                            // Other pages take the bookmark ID from the image ID up to its first
                            // underscore, e.g. "Monarch_Sketch" gives "Monarch". An ID with no
                            // underscore makes IndexOf return -1, and Substring then throws.
                            var underscoreIndex = pageData.ImageFileIDs[i].IndexOf('_');
                            var bookmarkId = pageData.ImageFileIDs[i].Substring(0, underscoreIndex);
                            var bookmark =
                                _bookmarkFactory.Create(imageEntry.rectTransform.sizeDelta, imageEntry.transform, bookmarkId);

                            _bookmarks.Add(bookmark);
                        }
                    }

                    if (pageData.ClickableFieldEnabled[i])
                    {
                        ClickableJournalField ctf = null;
                        // Images whose ID matches "HintSketch" stay visible and ask JournalManager
                        // for photo selection when clicked. Other clickable images are made clear
                        // and are faded in by FillInPhotoField.
                        if (pageData.ImageFileIDs[i].CaseInsensitiveContains("HintSketch", StringComparison.CurrentCultureIgnoreCase))
                        {
                            ctf = _clickTextFactory.Create(pageData.LocationsAndDimensions[i].size,
                                imageEntry.transform, () =>
                                {
                                    _journalManager.TriggerPhotoSelection();
                                }, 
                                true, _clickableJournalFields.Count == 0, null);
                        }
                        else
                        {
                            ctf = _clickTextFactory.Create(pageData.LocationsAndDimensions[i].size,
                                imageEntry.transform, () => FillInPhotoField(imageEntry, pageData.ID, ctf),
                                false, _clickableJournalFields.Count == 0, null);
                            imageEntry.color = Color.clear;
                        }
                       
                        _clickableJournalFields.Add(ctf);
                    }

                    // The sprite is looked up after the bookmark and clickable field exist. If it
                    // is missing, only the Image component is disabled, and those child objects
                    // stay.
                    imageEntry.sprite = _resourceManager.GetJournalSprite(pageData.ImageFileIDs[i]);

                    if (imageEntry.sprite == null)
                    {
                        imageEntry.enabled = false;
                        // An ID of a single space yields no sprite and logs no message.
                        if (pageData.ImageFileIDs[i] != " ")
                        {
                            Debug.LogFormat("Sprite Missing with ID {0}", pageData.ImageFileIDs[i]);
                        }
                    }
                }
            }

            _pageNumber.text = pageNumber.ToString();
            // Waits for RenderActivePageItems, which yields once and clears IsRendering; it is
            // cleared again right after.
            yield return StartCoroutine(RenderActivePageItems(pageData));

            IsRendering = false;
        }

        /// <summary>
        /// Click callback for text on non-Diary pages. It fades the text in and clicks every other
        /// clickable field, walking backwards by index. It then records IdentifyingDataRecorded for
        /// the first text or LocationDataRecorded otherwise, and clears the butterfly's new-data
        /// state.
        /// </summary>
        private void FillInButterflyTextField(Text textEntry, string ID, bool firstText, ClickableJournalField cjf)
        {
            StartCoroutine(FadeInText(textEntry));
            
            if (!clickOccured)
            {
                clickOccured = true;
            
                for (int i = _clickableJournalFields.Count - 1; i >= 0; i--)
                {
                    if (_clickableJournalFields[i] != cjf)
                    {
                        _clickableJournalFields[i].OnTargetClick();
                    } 
                }
            }
            clickOccured = false;
            
            
            _journalManager.AddButterflyJournalState(ID, firstText
                ? ButterflyDocumentationState.IdentifyingDataRecorded
                : ButterflyDocumentationState.LocationDataRecorded);
            _journalManager.ClearButterflyNewDataState(ID);
        }

        /// <summary>
        /// Click callback for text on Diary pages. It does the same fade and click-through as the
        /// butterfly callback, then records WordsEntered for the first text or InstructionsEntered
        /// otherwise, passing Vector3.zero as the position.
        /// </summary>
        private void FillInDiaryTextField(Text textEntry, string ID, bool firstText, ClickableJournalField cjf)
        {
            StartCoroutine(FadeInText(textEntry));
            
            if (!clickOccured)
            {
                clickOccured = true;
            
                for (int i = _clickableJournalFields.Count - 1; i >= 0; i--)
                {
                    if (_clickableJournalFields[i] != cjf)
                    {
                        _clickableJournalFields[i].OnTargetClick();
                    } 
                }
            }
            clickOccured = false;

            _journalManager.AddDiaryState(ID,
                firstText ? DiaryEntryState.WordsEntered : DiaryEntryState.InstructionsEntered, Vector3.zero);
        }

        /// <summary>
        /// Click callback for non-hint images. It clicks the other fields first, then fades the
        /// image from clear to white. Diary pages record PhotoEntered; other pages record
        /// InspectRecorded and clear the new-data state.
        /// </summary>
        private void FillInPhotoField(Image imageEntry, string ID, ClickableJournalField cjf)
        {
            if (!clickOccured)
            {
                clickOccured = true;
            
                for (int i = _clickableJournalFields.Count - 1; i >= 0; i--)
                {
                    if (_clickableJournalFields[i] != cjf)
                    {
                        _clickableJournalFields[i].OnTargetClick();
                    } 
                }
            }
            clickOccured = false;
            
            StartCoroutine(FadeInSprite(imageEntry));
            if (ID.CaseInsensitiveContains("Diary", StringComparison.CurrentCultureIgnoreCase))
            {
                _journalManager.AddDiaryState(ID, DiaryEntryState.PhotoEntered, Vector3.zero);
            }
            else
            {
                _journalManager.AddButterflyJournalState(ID, ButterflyDocumentationState.InspectRecorded);
                _journalManager.ClearButterflyNewDataState(ID);
            }
        }

        /// <summary>
        /// Raises the text from transparent to the settings' ink colour in 0.05 steps, one every
        /// 0.05 s. Color.Lerp clamps t at 1, so the final steps past 1 just hold full ink. The
        /// scribble sound stops after the loop plus another 1.1 s wait, roughly 2.2 s after the
        /// fade starts.
        /// </summary>
        private IEnumerator FadeInText(Text textEntry)
        {
            var clearTextColor = _settings.JournalInkColor;
            clearTextColor.a = 0f;
            var audioEvent =
                _audioManager.PlayEvent("event:/SFX/Book Sounds/JournalScribble", transform.position);

            float t = 0;

            while (t <= 1.1)
            {
                textEntry.color = Color.Lerp(clearTextColor, _settings.JournalInkColor, t);
                t += 0.05f;
                yield return new WaitForSeconds(0.05f);
            }

            yield return new WaitForSeconds(1.1f);
            _audioManager.StopIfPlaying(audioEvent);
        }

        /// <summary>
        /// Returns the first disabled pooled image, or a fresh clone when every entry is enabled.
        /// It returns null as soon as it meets a null slot, which includes a destroyed Image, since
        /// Unity compares those equal to null.
        /// </summary>
        private Image GetFirstDisabledImageEntry()
        {
            for (int i = 0; i < _pageImageItems.Count; i++)
            {
                if (_pageImageItems[i] == null)
                {
                    return null;
                }

                if (!_pageImageItems[i].enabled)
                {
                    return _pageImageItems[i];
                }
            }

            return GenerateNewImageField();
        }

        /// <summary>
        /// Clones pool entry 0, so the pool must hold at least one image. Bookmark and
        /// clickable-field objects that the factories parented under that entry are destroyed on
        /// the clone, so the new entry starts bare. The clone is parented here, reset to unit
        /// scale, turned 180 degrees about Y and named by its pool index, e.g. "Image5" when five
        /// already exist.
        /// </summary>
        private Image GenerateNewImageField()
        {
            var newImage = Instantiate(_pageImageItems[0]);
            foreach (var b in newImage.GetComponentsInChildren<Bookmark>(true))
            {
                Destroy(b.gameObject);
            }
            foreach (var c in newImage.GetComponentsInChildren<ClickableJournalField>(true))
            {
                Destroy(c.gameObject);
            }
            newImage.transform.SetParent(transform);
            newImage.transform.localScale = Vector3.one;
            newImage.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
            newImage.name = "Image" + _pageImageItems.Count;
            _pageImageItems.Add(newImage);
            return newImage;
        }

        /// <summary>
        /// Returns the first disabled pooled text, or a clone when every entry is in use.
        /// </summary>
        private Text GetFirstDisabledTextEntry()
        {
            for (int i = 0; i < _pageTextItems.Count; i++)
            {
                if (!_pageTextItems[i].enabled)
                {
                    return _pageTextItems[i];
                }
            }

            return GenerateNewTextField();
        }

        /// <summary>
        /// Clones pool entry 0, so at least one text must exist besides the page number. It is
        /// given the same parenting, scale and 180-degree turn as image clones and is named "Text"
        /// plus its index.
        /// </summary>
        private Text GenerateNewTextField()
        {
            var newText = Instantiate(_pageTextItems[0]);
            newText.transform.SetParent(transform);
            newText.transform.localScale = Vector3.one;
            newText.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
            newText.name = "Text" + _pageTextItems.Count;
            _pageTextItems.Add(newText);
            return newText;
        }

        /// <summary>
        /// Yields once with a zero wait, then clears IsRendering.
        /// </summary>
        private IEnumerator RenderActivePageItems(JournalPageRenderingInfo pageData)
        {
            yield return new WaitForSeconds(0.0f);

            IsRendering = false;
        }

        /// <summary>
        /// Fades from clear to plain white whatever CustomImageColor the item had. The fade takes
        /// about 1.1 s and is followed by a further 1.1 s wait.
        /// </summary>
        private IEnumerator FadeInSprite(Image image)
        {
            float t = 0;

            while (t <= 1.1)
            {
                image.color = Color.Lerp(Color.clear, Color.white, t);
                t += 0.05f;
                yield return new WaitForSeconds(0.05f);
            }

            yield return new WaitForSeconds(1.1f);
        }

        /// <summary>
        /// Returns the page to an empty state. It destroys all bookmarks and clickable fields from
        /// the last render, then clears every pooled sprite and text and sets each entry's enabled
        /// flag to enable. The GetFirstDisabled methods hand out disabled entries, so passing false
        /// frees the whole pool; this class only ever passes false.
        /// </summary>
        private void EnableEntries(bool enable)
        {
            // Walking backwards means removing each element never shifts an index still to be
            // visited.
            for (int i = _bookmarks.Count - 1; i >= 0; i--)
            {
                var b = _bookmarks[i];
                _bookmarks.Remove(b);
                Destroy(b.gameObject);
            }

            for (int i = _clickableJournalFields.Count - 1; i >= 0; i--)
            {
                var cjf = _clickableJournalFields[i];
                _clickableJournalFields.Remove(cjf);
                Destroy(cjf.gameObject);
            }
            _clickableJournalFields.Clear();
            
            for (int i = 0; i < _pageImageItems.Count; i++)
            {
                _pageImageItems[i].sprite = null;
                _pageImageItems[i].enabled = enable;
            }

            for (int i = 0; i < _pageTextItems.Count; i++)
            {
                _pageTextItems[i].text = null;
                _pageTextItems[i].enabled = enable;
            }
        }
    }
}
