/*
 * Holds the journal's saved progress: documentation flags for each butterfly, diary entry states
 * with their attached photos, to-do completion, and a layout list that gives each entry a page
 * number and the day it was added. Each adder finds an existing record by ID with a linear search.
 * When a record is first seen, it appends a JournalLayoutData whose page number is the current
 * layout count plus one, so pages are numbered in the order entries first appear. Page navigation
 * walks that layout list by page number, and ClearEntriesToDay removes everything whose layout day
 * is at or after a given day. Small serializable types for diary text, layout, to-do items and
 * to-do text are declared alongside it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Flutter.Enums;
using UnityEngine;
using Object = System.Object;
using Random = UnityEngine.Random;

namespace  Flutter.Data
{
    /// <summary>
    /// Data relating to your most recent playthrough - states of lock/photo/inspect any capybara.
    /// Details of entries in the journal and so on.
    /// </summary>
    [Serializable]
    public class JournalData
    {
        #region Private Members

        /// <summary>
        /// File name only; SavePath combines it with Application.persistentDataPath.
        /// </summary>
        private const string SAVE_FILE_NAME = "JournalData.json";

        #endregion

        #region Inspector Variables

        /// <summary>
        /// Completion flags keyed by to-do ID; lookups return the first item with a matching ID.
        /// </summary>
        [SerializeField]
        public List<JournalToDoItemData> JournalToDoItems = new List<JournalToDoItemData>();

        /// <summary>
        /// One record per butterfly journal ID; DiscoveryPosition is set from this list's count
        /// plus one when a record is first added.
        /// </summary>
        [SerializeField]
        private List<JournalButterflyData> _journalButterflyData = new List<JournalButterflyData>();

        /// <summary>
        /// Private, but SerializeField makes JsonUtility include it.
        /// </summary>
        [SerializeField]
        private List<string> DiaryDayIDs = new List<string>();

        /// <summary>
        /// Diary records, several of which are looked up by IDs of the form "Diary" + subsection
        /// name + day; as a public field it is serialized without an attribute.
        /// </summary>
        public List<JournalDiaryData> DiaryData = new List<JournalDiaryData>();

        /// <summary>
        /// Page map shared by diary and butterfly entries: PageNumber starts at 1 and is assigned
        /// as count + 1 on insert, and Day is what ClearEntriesToDay filters on.
        /// </summary>
        [SerializeField]
        public List<JournalLayoutData> JournalLayoutEntryData = new List<JournalLayoutData>();

        #endregion

        private string SavePath { get { return Path.Combine(Application.persistentDataPath, SAVE_FILE_NAME); } }


        /// <summary>
        /// Lacks SerializeField, so JsonUtility skips this private list; in this class it only
        /// grows through AddJournalEntry.
        /// </summary>
        private List<JournalPageRenderingInfo> _journalPageRenderingInfo =
            new List<JournalPageRenderingInfo>();

        /// <summary>
        /// Registers a layout page for a diary entry whose ID is id with the day appended, e.g.
        /// "DiaryIndex" and 2 give "DiaryIndex2". Repeating the same pair adds nothing, and no
        /// JournalDiaryData record is created here.
        /// </summary>
        public void AddDiaryEntry(string id, int day)
        {
            var fullString = id + day;
            var res = JournalLayoutEntryData.FirstOrDefault(i => i.ID == fullString);
            if (res == null)
            {
                // With three pages already laid out, this entry becomes page 4.
                var layoutData = new JournalLayoutData()
                {
                    ID = fullString,
                    PageNumber = JournalLayoutEntryData.Count + 1,
                    Day = day
                };
                JournalLayoutEntryData.Add(layoutData);
            }
        }

        /// <summary>
        /// Creates or updates one butterfly's documentation flags and returns the stored record. A
        /// new record keeps the flags exactly as passed, without NewData added, and also gets a
        /// layout page if its ID has none yet.
        /// </summary>
        public JournalButterflyData AddButterflyJournalState(string butterflyJournalId,
            ButterflyDocumentationState newState, int day)
        {
            var currentState = _journalButterflyData.FirstOrDefault(i => i.JournalButterflyID == butterflyJournalId);
            if (currentState != null)
            {
                // Exact equality, not a mask test: only the full set of six recorded flags takes
                // this branch, and it replaces the state outright, dropping NewData and any other
                // flag.
                if (newState == (ButterflyDocumentationState.Discovered |
                    ButterflyDocumentationState.Photographed |
                    ButterflyDocumentationState.Inspected | 
                    ButterflyDocumentationState.FactRecorded | 
                    ButterflyDocumentationState.PhotoRecorded | 
                    ButterflyDocumentationState.InspectRecorded))
                {
                    currentState.DocumentationState = newState;
                }
                else
                {
                    // E.g. a record holding Discovered that receives Photographed ends as
                    // Discovered | Photographed | NewData; flags are never removed on this path.
                    currentState.DocumentationState |= newState | ButterflyDocumentationState.NewData;
                }
            }
            else
            {
                // The position is the count before adding plus one, so the first butterfly gets 1.
                var newJournalData = new JournalButterflyData(butterflyJournalId, _journalButterflyData.Count + 1, newState);
                // Butterfly pages share the layout list with diary pages and are keyed by the
                // butterfly ID itself.
                var intermData = JournalLayoutEntryData.FirstOrDefault(i => i.ID == newJournalData.JournalButterflyID);
                if (intermData == null)
                {
                    var layoutData = new JournalLayoutData()
                    {
                        ID = newJournalData.JournalButterflyID,
                        PageNumber = JournalLayoutEntryData.Count + 1,
                        Day = day
                    };
                    JournalLayoutEntryData.Add(layoutData);
                }
                _journalButterflyData.Add(newJournalData);
                return newJournalData;
            }

            return currentState;
        }

        /// <summary>
        /// A missing record reports DiaryEntryState.Invalid rather than null.
        /// </summary>
        public DiaryEntryState GetDiaryEntryState(string iD)
        {
            var res = DiaryData.FirstOrDefault(i => i.ID == iD);
            return res != null ? res.EntryState : DiaryEntryState.Invalid;
        }

        /// <summary>
        /// Builds the ID from the enum name, e.g. Capybara on day 3 gives "DiaryCapybara3".
        /// </summary>
        public DiaryEntryState GetDiaryEntryState(int currentDay, DiarySubsection diarySubsection)
        {
            var res = DiaryData.FirstOrDefault(i => i.ID == "Diary" + diarySubsection + currentDay);
            return res != null ? res.EntryState : DiaryEntryState.Invalid;
        }

        /// <summary>
        /// Returns null when no record matches.
        /// </summary>
        public JournalDiaryData GetDiaryData(string ID)
        {
            var res = DiaryData.FirstOrDefault(i => i.ID == ID);
            return res;
        }

        /// <summary>
        /// Only touches diary records that already exist; an unknown ID is ignored, so this never
        /// creates a JournalDiaryData. The state is OR-ed in, and the entry gets a layout page on
        /// the given day the first time any state is added.
        /// </summary>
        public void AddDiaryEntryState(string ID, DiaryEntryState diaryEntryState, int day)
        {
            var rec = DiaryData.FirstOrDefault(i => i.ID == ID);
            if (rec != null)
            {
                rec.EntryState |= diaryEntryState;
                var intermData = JournalLayoutEntryData.FirstOrDefault(i => i.ID == rec.ID);
                if (intermData == null)
                {
                    var layoutData = new JournalLayoutData()
                    {
                        ID = rec.ID,
                        PageNumber = JournalLayoutEntryData.Count + 1,
                        Day = day
                    };
                    JournalLayoutEntryData.Add(layoutData);
                }
            }
        }

        /// <summary>
        /// Clears NewData only once the entry is complete enough: Discovered and FactRecorded must
        /// both be set, and if Inspected is set, InspectRecorded must be too. Photographed and
        /// PhotoRecorded play no part in the test.
        /// </summary>
        public void ClearButterflyNewDataState(string butterflyID)
        {

            var res = _journalButterflyData.FirstOrDefault(i => i.JournalButterflyID == butterflyID);
            if (res != null)
            {
                if ((res.DocumentationState & ButterflyDocumentationState.NewData) == ButterflyDocumentationState.NewData)
                {
                    var criticalsCheck = (res.DocumentationState & ButterflyDocumentationState.Discovered) == ButterflyDocumentationState.Discovered 
                        && (res.DocumentationState & ButterflyDocumentationState.FactRecorded) == ButterflyDocumentationState.FactRecorded;

                    var inspectCheck = (res.DocumentationState & ButterflyDocumentationState.Inspected) == ButterflyDocumentationState.Inspected;
                    // Acts as an implication, true when not inspected and otherwise only if the
                    // inspection is recorded. E.g. Discovered | FactRecorded | Inspected | NewData
                    // keeps NewData; adding InspectRecorded lets it clear.
                    inspectCheck = !inspectCheck || (res.DocumentationState & ButterflyDocumentationState.InspectRecorded) ==
                                   ButterflyDocumentationState.InspectRecorded;
                    if (criticalsCheck && inspectCheck)
                    {
                        res.DocumentationState &= ~ButterflyDocumentationState.NewData;
                    }
                }
            }
            else
            {
                // A missing record is logged as an error, not created.
                Debug.LogErrorFormat("Butterfly with ID {0} not found in JournalData - check it isn't being initialised incorrectly", butterflyID);
            }
        }

        /// <summary>
        /// Returns the live list, not a copy; WorldData.ResetButterflyDataToDay removes records
        /// through it.
        /// </summary>
        public List<JournalButterflyData> GetButterflyData()
        {
            return _journalButterflyData;
        }

        /// <summary>
        /// The int takes the day's place in the diary ID, so Index with 2 looks up "DiaryIndex2".
        /// Only a null PhotoID is replaced, so an empty string counts as already set, unlike the
        /// string overload. PhotoEntered is OR-ed in even when the name was not stored.
        /// </summary>
        public void AddDiaryPhoto(int currentPageNumber, DiarySubsection section, string photoName)
        {
            var res = DiaryData.FirstOrDefault(i => i.ID == "Diary" + section + currentPageNumber);
            if (res != null)
            {
                if (res.PhotoID == null)
                {
                    res.PhotoID = photoName;
                }

                res.EntryState |= DiaryEntryState.PhotoEntered;
            }
        }

        /// <summary>
        /// The first photo for an entry is kept: the name is stored only when PhotoID is null or
        /// empty. PhotoEntered is set on every call for an existing record, and unknown IDs are
        /// ignored.
        /// </summary>
        public void AddDiaryPhoto(string ID, string photoName)
        {
            var res = DiaryData.FirstOrDefault(i => i.ID == ID);
            if (res != null)
            {
                if (string.IsNullOrEmpty(res.PhotoID))
                {
                    res.PhotoID = photoName;
                }

                res.EntryState |= DiaryEntryState.PhotoEntered;
            }
        }

        public void AddJournalEntry(JournalPageRenderingInfo pageData)
        {
            _journalPageRenderingInfo.Add(pageData);
        }

        /// <summary>
        /// Returns the ID of the first layout entry on the following page, or null when no entry
        /// has that page number.
        /// </summary>
        public string GetNextPageJournalID(int currentPageNumber)
        {
            var res = JournalLayoutEntryData.FirstOrDefault(i => i.PageNumber == currentPageNumber + 1);
            return res != null ? res.ID : null;
        }

        /// <summary>
        /// Works like GetNextPageJournalID in the other direction; for page 1 it looks for page 0
        /// and so yields null.
        /// </summary>
        public string GetPreviousPageJournalID(int currentPageNumber)
        {
            var res = JournalLayoutEntryData.FirstOrDefault(i => i.PageNumber == currentPageNumber - 1);
            return res != null ? res.ID : null;
        }

        /// <summary>
        /// Same lookup as GetJournalButterflyDataByID; both return null for an unknown ID.
        /// </summary>
        public JournalButterflyData GetButterflyData(string ID)
        {
            return _journalButterflyData.FirstOrDefault(i => i.JournalButterflyID == ID);
        }

        public JournalButterflyData GetJournalButterflyDataByDiscoveryPosition(int DiscoveryPosition)
        {
            return _journalButterflyData.FirstOrDefault(i => i.DiscoveryPosition == DiscoveryPosition);
        }

        public JournalButterflyData GetJournalButterflyDataByID(string ID)
        {
            return _journalButterflyData.FirstOrDefault(i => i.JournalButterflyID == ID);
        }

        /// <summary>
        /// Returns the live list; WorldData.ResetToDoItemsToDay changes completion flags on it
        /// directly.
        /// </summary>
        public List<JournalToDoItemData> GetToDoItems()
        {
            return JournalToDoItems;
        }

        /// <summary>
        /// Returns true only when this call switches the item from incomplete to complete. An
        /// already complete item returns false, and so does an unknown ID, which is also logged.
        /// </summary>
        public bool SetToDoItemCompletion(string ID)
        {
            var res = JournalToDoItems.FirstOrDefault(i => i.ID == ID);
            if (res != null)
            {
                if (res.IsComplete != true)
                {
                    res.IsComplete = true;
                    return true;
                }
            }
            else
            {
                Debug.Log("No JournalToDoItemData Found with ID: " + ID);
            }

            return false;
        }

        /// <summary>
        /// Falls back to page 1 when the ID has no layout entry, so a missing ID looks the same as
        /// the first page.
        /// </summary>
        public int GetJournalPageNumberByID(string currentPageID)
        {
            var res = JournalLayoutEntryData.FirstOrDefault(i => i.ID == currentPageID);
            return res != null ? res.PageNumber : 1;
        }

        /// <summary>
        /// Removes every layout entry with Day &gt;= day together with its record: layout IDs
        /// containing "Diary" remove diary records, and all others remove butterfly records.
        /// Records without a layout entry stay, and the remaining page numbers are not renumbered.
        /// </summary>
        public void ClearEntriesToDay(int day)
        {
            var removalEntries = JournalLayoutEntryData.Where(journalData => journalData.Day >= day).ToArray();
            for (int i = removalEntries.Length - 1; i >= 0; i--)
            {
                if (removalEntries[i].ID.Contains("Diary"))
                {
                    // List.Remove with a null argument returns false, so a layout entry with no
                    // matching record removes nothing.
                    DiaryData.Remove(DiaryData.FirstOrDefault(j => j.ID == removalEntries[i].ID));
                }
                else
                {
                    _journalButterflyData.Remove(_journalButterflyData.FirstOrDefault(j => j.JournalButterflyID == removalEntries[i].ID));
                }
            }

            // The loop worked on an array snapshot, so this removal does not disturb it.
            JournalLayoutEntryData.RemoveAll(journalData => journalData.Day >= day);

            Debug.Log("Removed journal entries to day " + day);
        }

        /// <summary>
        /// For each butterfly that the day's diary text ("DiaryIndex" + day) lists, creates an
        /// Undiscovered record with a layout page on this day. Butterflies already recorded count
        /// as updates in AddButterflyJournalState and get NewData set. A null dataManager or
        /// missing text does nothing.
        /// </summary>
        public void AddButterflyBlankPages(int day, DataManager dataManager)
        {
            if (dataManager != null)
            {
                var res = dataManager.GetJournalDiaryTextData(string.Format("DiaryIndex{0}", day));
                if (res != null)
                {
                    for (int i = 0; i < res.ButterfliesForEntry.Count; i++)
                    {
                        AddButterflyJournalState(res.ButterfliesForEntry[i], ButterflyDocumentationState.Undiscovered, day);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when no item has this ID.
        /// </summary>
        public JournalToDoItemData GetToDoItem(string iD)
        {
            return JournalToDoItems.FirstOrDefault(i => i.ID == iD);
        }
    }

    /// <summary>
    /// Stored state of one diary entry: its subsection, the attached photo name and the entry-state
    /// flags reached.
    /// </summary>
    [Serializable]
    public class JournalDiaryData
    {
        #region Public Members

        public string ID;
        public string PhotoID;
        public DiarySubsection Section;
        public DiaryEntryState EntryState;

        public JournalDiaryData()
        {
            
        }

        /// <summary>
        /// Infers the subsection from substrings of the ID, checked in the order Index, Capybara,
        /// EndOfDay; an ID matching none leaves Section at its default.
        /// </summary>
        public JournalDiaryData(string iD)
        {
            ID = iD;
            if (iD.Contains("Index"))
            {
                Section = DiarySubsection.Index;
            }
            else if (iD.Contains("Capybara"))
            {
                Section = DiarySubsection.Capybara;
            }
            else if (iD.Contains("EndOfDay"))
            {
                Section = DiarySubsection.EndOfDay;
            }
        }

        public JournalDiaryData(string id, DiarySubsection section, string photoID, DiaryEntryState state)
        {
            ID = id;
            PhotoID = photoID;
            Section = section;
            EntryState = state;
        }

        #endregion
    }

    /// <summary>
    /// Authored text for one diary day; ButterfliesForEntry lists the butterfly IDs that
    /// AddButterflyBlankPages seeds for that day.
    /// </summary>
    [Serializable]
    public class JournalDiaryTextData
    {
        #region Public Members

        public string ID;
        public string MainEntryText;
        public string SecondaryEntryText;
        public string DayInfo;
        public List<string> ButterfliesForEntry = new List<string>();

        #endregion

        public JournalDiaryTextData()
        {
        }

        /// <summary>
        /// SecondaryEntryText is not set here, and the butterflies list is stored by reference, not
        /// copied.
        /// </summary>
        public JournalDiaryTextData(string diaryID, string diaryText, string dayInfo, List<string> butterflies)
        {
            ID = diaryID;
            MainEntryText = diaryText;
            DayInfo = dayInfo;
            ButterfliesForEntry = butterflies;
        }
    }

    /// <summary>
    /// One page slot in the journal; Day is the day the entry was first added and is used for
    /// rollback.
    /// </summary>
    [Serializable]
    public class JournalLayoutData
    {
        #region Public Members

        public int PageNumber;
        public string ID;
        public int Day;

        #endregion
    }

    [Serializable]
    public class JournalToDoItemData
    {
        #region Public Members


        public string ID;
        public bool IsComplete;

        /// <summary>
        /// Items start incomplete.
        /// </summary>
        public JournalToDoItemData(string toDoID)
        {
            ID = toDoID;
            IsComplete = false;
        }

        #endregion
    }

    /// <summary>
    /// Static description of a to-do; WorldData.ResetToDoItemsToDay uses Day and CanComplete to
    /// decide which items count as done before a given day.
    /// </summary>
    [Serializable]
    public class JournalToDoItemTextData
    {
        #region Public Members

        public string ID;
        public string TaskDescription;
        public int Day;
        public bool Daytime;
        public bool CanComplete;

        #endregion
    }
}
