/*
 * Holds the items of one journal page as parallel lists, one element per item in each list.
 * JournalPageRenderer reads them by a shared index to place text, images, bookmarks and clickable
 * fields.
 */
using System.Collections.Generic;
using Flutter.Enums;
using UnityEngine;

namespace Flutter.Data
{
    public class JournalPageRenderingInfo
    {
        public int PageNumber;
        public string ID;
        /// <summary>
        /// AddJournalPageItem adds exactly one element to each of these seven lists per accepted
        /// call, which keeps them aligned by index.
        /// </summary>
        public List<bool> BookmarkEnabled;
        public List<bool> ClickableFieldEnabled;
        public List<Rect> LocationsAndDimensions;
        public List<CustomTextEntry> TextEntries;
        public List<string> ImageFileIDs;
        public List<Color> CustomImageColor;
        public List<ItemEntryState> ItemEntryStates;

        public JournalPageRenderingInfo()
        {
            LocationsAndDimensions = new List<Rect>();
            TextEntries = new List<CustomTextEntry>();
            ImageFileIDs = new List<string>();
            BookmarkEnabled = new List<bool>();
            ClickableFieldEnabled = new List<bool>();
            CustomImageColor = new List<Color>();
            ItemEntryStates = new List<ItemEntryState>();
        }

        public void AddJournalPageItem(Rect locationDimensionRect, string imageFileID = null,
            ItemEntryState stateOfEntry = ItemEntryState.DrawnInBook,  CustomTextEntry textEntry = null,
            bool enableBookmark = false, Color? customImageColor = null, bool enableClick = false, int? connectedIndex = null)
        {
            // An item needs either a text entry or a non-empty image ID; otherwise it is logged
            // and nothing is added, so no list grows.
            if (textEntry == null && string.IsNullOrEmpty(imageFileID))
            {
                Debug.Log("Neither Text Entry or Image Data has been set");
                return;
            }

            LocationsAndDimensions.Add(locationDimensionRect);
            TextEntries.Add(textEntry);
            BookmarkEnabled.Add(enableBookmark);
            ClickableFieldEnabled.Add(enableClick);
            ImageFileIDs.Add(imageFileID);
            // A null colour becomes white, which leaves the sprite's own colours untinted by
            // default.
            CustomImageColor.Add(customImageColor == null ? Color.white : customImageColor.Value);
            ItemEntryStates.Add(stateOfEntry);
        }
    }
}
