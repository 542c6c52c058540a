/*
 * Holds the saved game state: quest progress, the journal, camera data, capybara stats, pickup
 * flags and the current day. It is persisted as one pretty-printed JSON file in the persistent
 * data folder through JsonUtility. Several mutators forward to JournalData or CameraData and then
 * call SaveState, so the change is written at once unless saving is paused. ResetToDay pauses
 * saving, rewinds pickups, to-do completion and butterfly records to the chosen day, then resumes
 * and saves once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Flutter.Enums;
using Flutter.Quest;
using UnityEngine;
using Object = System.Object;

namespace Flutter.Data
{
    /// <summary>
    /// Data relating to your most recent playthrough - states of lock/photo/inspect any capybara.
    /// Details of entries in the journal and so on.
    /// </summary>
    [Serializable]
    public class WorldData
    {
        /// <summary>
        /// Filled by Zenject field injection and skipped by JsonUtility; ResetToDoItemsToDay needs
        /// it to have been injected.
        /// </summary>
        [Zenject.Inject] DataManager _dataManager;

        #region Public Members

        public List<QuestNode> QuestStatusEntries = new List<QuestNode>();
        public JournalData MainJournalData;
        public CameraData MainCameraData;
        public CapybaraData CapybaraStats = new CapybaraData();
        /// <summary>
        /// Set to true by every real save and returned by LoadState, so a file written by SaveState
        /// loads as valid.
        /// </summary>
        public bool DataValid;
        public bool InspectStickHasBeenPickedUp;
        public bool CameraHasBeenPickedUp;
        public bool BookHasBeenPickedUp = true;

        public WorldData()
        {
            CurrentDay = 1;
        }

        public int CurrentDay;

        #endregion

        private string SavePath { get { return Path.Combine(Application.persistentDataPath, SAVE_FILE_NAME); } }
        private const string SAVE_FILE_NAME = "WorldData.json";

        #region Private Members

        /// <summary>
        /// Not serialized; while true, SaveState writes nothing yet reports success.
        /// </summary>
        private bool _pauseSaves;

        #endregion

        public void PauseSaving(bool isPaused)
        {
            _pauseSaves = isPaused;
        }

        /// <summary>
        /// Serializes this whole object, MainJournalData included, and overwrites the file. A write
        /// failure is logged and returns false, and a paused save returns true without writing.
        /// </summary>
        public bool SaveState()
        {
            if (_pauseSaves == false)
            {
                DataValid = true;
                try
                {
                    string jsonString = JsonUtility.ToJson(this, prettyPrint: true);
                    File.WriteAllText(SavePath, jsonString);
                    Debug.LogFormat("Saved state to {0}", SavePath);

                    return true;
                }
                catch (Exception e)
                {
                    Debug.Log(e.Message);
                    return false;
                }
            }

            return true;
        }

        public bool LoadState()
        {
            try
            {
                if (!File.Exists(SavePath))
                {
                    Debug.LogFormat("ShopProperties data file doesn't exist: {0}", SavePath);
                    return false;
                }

                Debug.LogFormat("Loading saved data from {0}", SavePath);
                var fileData = File.ReadAllText(SavePath);
                
                // Overwrites this instance's serialized fields in place instead of creating a new
                // object, so unserialized references such as _dataManager survive the load.
                JsonUtility.FromJsonOverwrite(fileData, this);

                // A file whose DataValid is false or absent still loads but reports failure.
                return DataValid;
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
                return false;
            }
        }

        public void AddDiaryEntryState(int currentDay, DiarySubsection section, DiaryEntryState diaryEntryState)
        {
            // The ID uses the currentDay argument while the layout day comes from CurrentDay; this
            // call does not save.
            MainJournalData.AddDiaryEntryState("Diary" + section + currentDay, diaryEntryState, CurrentDay);
        }

        /// <summary>
        /// A new quest ID stores a serialisable clone, while a known ID only has IsComplete and
        /// IsStarted copied onto the stored node; saves either way.
        /// </summary>
        public void AddQuestStatus(QuestNode questStatus)
        {
            var res = QuestStatusEntries.FirstOrDefault(i => i.ID == questStatus.ID);
            if (res == null)
            {
                QuestStatusEntries.Add(questStatus.CloneForSerialise());
            }
            else
            {
                res.IsComplete = questStatus.IsComplete;
                res.IsStarted = questStatus.IsStarted;
            }

            SaveState();
        }

        public void AddPhotoToTodaysPhotos(Sprite cameraSprite)
        {
            MainCameraData.AddPhotoToTodaysPhotos(cameraSprite);
            SaveState();
        }

        /// <summary>
        /// Deletes the file, then rebuilds defaults; GenerateDummyState saves, so the file is
        /// written again unless saving is paused.
        /// </summary>
        public void ResetState()
        {
            DeleteState();
            GenerateDummyState();
        }

        public void DeleteState()
        {
            if (File.Exists(SavePath))
            {
                File.Delete(SavePath);
            }
        }

        /// <summary>
        /// BookHasBeenPickedUp starts true, unlike the camera and inspect stick.
        /// </summary>
        public void GenerateDummyState()
        {
            MainJournalData = new JournalData();
            MainCameraData = new CameraData();
            QuestStatusEntries = new List<QuestNode>();
            CapybaraStats = new CapybaraData();
            CameraHasBeenPickedUp = false;
            InspectStickHasBeenPickedUp = false;
            BookHasBeenPickedUp = true;
            CurrentDay = 1;
            SaveState();
        }

        public void DeletePhoto(string photoName)
        {
            MainCameraData.RemovePhoto(photoName);
            SaveState();
        }

        public void AddDiaryPhoto(int currentPageNumber, DiarySubsection section, string photoName)
        {
            MainJournalData.AddDiaryPhoto(currentPageNumber, section, photoName);
            SaveState();
        }

        /// <summary>
        /// With saving paused, the save inside ResetState writes nothing, and the single save at
        /// the end already has CurrentDay set. Day 1 starts from fresh defaults, while later days
        /// mark all three tools as picked up.
        /// </summary>
        public void ResetToDay(int day)
        {
            PauseSaving(true);
            if (day == 1)
            {
                ResetState();                            
            }
            else
            {
                InspectStickHasBeenPickedUp = true;
                BookHasBeenPickedUp = true;
                CameraHasBeenPickedUp = true;
            }
            ResetToDoItemsToDay(day);
            ResetButterflyDataToDay(day);
            CurrentDay = day;
            
            PauseSaving(false);
            SaveState();
        }

        /// <summary>
        /// Every completable to-do from days before the target is marked complete, and every
        /// completable one from the target day on is marked incomplete, e.g. for day 3, day-2 items
        /// complete and day-3 items reset. Items with CanComplete false, or IDs not in the journal,
        /// are left alone.
        /// </summary>
        void ResetToDoItemsToDay(int day)
        {
            var journalToDoItems = MainJournalData.GetToDoItems();

            var allToDoItems = _dataManager.ToDoItemTextData.ToList();
            var toDoItems = allToDoItems.Where(i => i.Day < day && i.CanComplete == true).ToList();

            foreach (var textData in toDoItems)
            {
                var res = journalToDoItems.FirstOrDefault(i => i.ID == textData.ID);
                if (res != null)
                {
                    res.IsComplete = true;
                }
            }

            var itemsAfterday = allToDoItems.Where(i => i.Day >= day && i.CanComplete == true).ToList();
            foreach (var textData in itemsAfterday)
            {
                var res = journalToDoItems.FirstOrDefault(i => i.ID == textData.ID);
                if (res != null)
                {
                    res.IsComplete = false;
                }
            }
            System.GC.Collect();
        }

        /// <summary>
        /// Keeps three discovery positions per elapsed day: for day 3 the cutoff is (3 - 1) * 3 =
        /// 6, so positions 7 and up are removed, and day 1 removes everything above 0. Layout
        /// entries for those butterflies stay.
        /// </summary>
        void ResetButterflyDataToDay(int day)
        {
            var discoveryRemovalPosition = (day - 1)*3;
            var journalButterflyData = MainJournalData.GetButterflyData();
            journalButterflyData.RemoveAll(i => i.DiscoveryPosition > discoveryRemovalPosition);

        }
    }
}
