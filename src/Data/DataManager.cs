/*
 * Loads game data from JSON text assets in the Resources Data folder into typed lists, and answers
 * lookups on them by ID, journal ID, day or section. Each list starts empty in the constructor, is
 * filled once by LoadDataBlobs, and is read by the Get methods, which scan it with LINQ and return
 * the first match or null. Butterfly data is chosen by time of day. SetTimeOfDay loads everything
 * first if needed, then passes each existing butterfly entry its counterpart for the new time
 * through UpdateValues, keeping the same list and objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Flutter.Characters.Butterfly;
using Flutter.Enums;
using Flutter.Extensions;
using UnityEngine;
using System.Linq;

namespace Flutter.Data
{
    public class DataManager
    {
        /// <summary>
        /// Starts at the enum's default value. LoadDataBlobs loads butterflies for that value, and
        /// SetTimeOfDay compares against it to decide whether to update.
        /// </summary>
        private TimeOfDay _timeOfDay;
        private bool _dataLoaded;
        public IList<ButterflyData> ButterflyTypes { get; private set; }
        public IList<JournalToDoItemTextData> ToDoItemTextData { get; private set; }
        public IList<JournalDiaryTextData> DiaryTextData { get; private set; }
        public IList<CustomImagePositioningData> CustomImagePositionData { get; private set; }
        public IList<HintTextData> HintTextSerialData { get; private set; }
        public IList<CreditData> CreditTextData { get; private set; }

        /// <summary>
        /// The lists start empty so that lookups made before LoadDataBlobs return null or empty
        /// results rather than throwing.
        /// </summary>
        public DataManager()
        {
            ButterflyTypes = new List<ButterflyData>();
            ToDoItemTextData = new List<JournalToDoItemTextData>();
            DiaryTextData = new List<JournalDiaryTextData>();
            CustomImagePositionData = new List<CustomImagePositioningData>();
            HintTextSerialData = new List<HintTextData>();
            CreditTextData = new List<CreditData>();
        }

        public void LoadDataBlobs()
        {
            if (_dataLoaded == false)
            {
                // The flag is set before loading, so the body runs once per instance however often
                // this is called.
                _dataLoaded = true;
                ButterflyTypes = GetButterfliesAtTimeOfDay(_timeOfDay);
                ToDoItemTextData = LoadDataBlob<JournalToDoItemTextData>("ToDoItemList");
                DiaryTextData = LoadDataBlob<JournalDiaryTextData>("DiaryItemList");
                CustomImagePositionData = LoadDataBlob<CustomImagePositioningData>("CustomImagePositionList");
                HintTextSerialData = LoadDataBlob<HintTextData>("HintTextList");
                CreditTextData = LoadDataBlob<CreditData>("CreditTextList");
            }
        }

        public HintTextData GetHintTextByID(string hintID)
        {
            if (string.IsNullOrEmpty(hintID))
            {
                Debug.LogError("No string provided to get HintTextData");
                return null;
            }
            // Matches with ordinal string equality; with duplicate IDs the first entry in the blob
            // wins.
            return HintTextSerialData.FirstOrDefault(i => i.ID == hintID);
        }

        private IList<ButterflyData> GetButterfliesAtTimeOfDay(TimeOfDay timeOfDay)
        {
            try
            {
                // Blob names carry the enum's name, so Evening reads "ButterfliesList-Evening". A
                // missing or empty blob comes back as an empty list and falls through to the Day
                // list.
                var butterflies = LoadDataBlob<ButterflyData>($"ButterfliesList-{timeOfDay.ToString()}");
                return butterflies.Any() ? butterflies : LoadDataBlob<ButterflyData>("ButterfliesList-Day");
            }
            catch
            {
                // Any exception here also falls back to the Day list.
                return LoadDataBlob<ButterflyData>("ButterfliesList-Day");
            }
        }

        private static IList<T> LoadDataBlob<T>(string blobName)
        {
            try
            {
                // A missing asset makes the as-cast give null, so reading its text throws and
                // lands in the catch below.
                TextAsset textData = Resources.Load(Path.Combine("Data", blobName)) as TextAsset;
                return JsonHelper.FromJson<T>(textData.text);
            }
            catch (Exception e)
            {
                // Every failure in the try is logged and turned into an empty list, so callers get
                // no exception from a missing or unreadable blob.
                Debug.LogWarningFormat("Error loading {0} data blob:", blobName);
                Debug.LogFormat("{0}", e.Message);
                return new List<T>();
            }
            
        }

        public void SetTimeOfDay(TimeOfDay newTimeOfDay)
        {
            // Loading first makes sure ButterflyTypes holds the entries for the old time before
            // they are updated.
            LoadDataBlobs();
            if (_timeOfDay != newTimeOfDay)
            {
                Debug.LogFormat("Updating butterfly behaviors from {0} to {1}", _timeOfDay, newTimeOfDay);
                IList<ButterflyData> newBehaviorList = GetButterfliesAtTimeOfDay(newTimeOfDay);
                foreach (var dirtyButterfly in ButterflyTypes)
                {
                    // Each current entry is matched by ID in the new list. An ID absent there
                    // yields null, which is passed to UpdateValues as is.
                    dirtyButterfly.UpdateValues(newBehaviorList.FirstOrDefault(i => i.ID == dirtyButterfly.ID));
                }
                // The new time is stored only after the update, so a repeat call with the same
                // value does nothing.
                _timeOfDay = newTimeOfDay;
            }
        }

        public ButterflyData GetButterflyByID(string id)
        {
            return ButterflyTypes.FirstOrDefault(i => i.ID == id);
        }

        public ButterflyData GetButterflyByJournalID(string id)
        {
            return ButterflyTypes.FirstOrDefault(i => i.JournalID == id);
        }

        public JournalToDoItemTextData GetToDoItemTextData(string id)
        {
            JournalToDoItemTextData data = ToDoItemTextData.FirstOrDefault(i => i.ID == id);
            if (data == null)
                return null;

            return data;
        }

        public JournalDiaryTextData GetJournalDiaryTextData(string id)
        {
            JournalDiaryTextData data = DiaryTextData.FirstOrDefault(i => i.ID == id);
            if (data == null)
                return null;

            return data;
        }

        /// <summary>
        /// Returns a new list on each call. daytime defaults to true, so night entries need daytime
        /// passed as false.
        /// </summary>
        public List<JournalToDoItemTextData> GetToDoItemTextForDay(int day, bool daytime = true)
        {
            return ToDoItemTextData.Where(i => i.Day == day && i.Daytime == daytime).ToList();
        }

        public Rect GetCustomImagePositionData(string imageID)
        {
            // Matches on JournalID, not ID.
            var data = CustomImagePositionData.FirstOrDefault(i => i.JournalID == imageID);
            if(data != null)
                return data.DimensionData;

            Debug.LogWarningFormat("Missing entry data for {0} - check the CustomeImagePositionList", imageID);
            // A missing entry logs a warning and gives a zero Rect, with position and size all 0.
            return new Rect();
        }

        public List<CreditData> GetCreditsBySection(string section)
        {
            return CreditTextData.Where(i => i.Section== section).ToList();
        }
    }
}
