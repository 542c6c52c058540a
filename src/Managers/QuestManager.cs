/*
 * Keeps the registered quest nodes and mirrors their started and complete flags into WorldData's
 * quest status entries, so progress can be saved and restored. Tick polls about once a second, and
 * a started, incomplete quest whose CheckCompleted returns true goes through CompleteQuest. That
 * call starts any waiting quests whose prerequisites are now met, writes every quest's flags back
 * and calls SaveState. After loading, PostDeserialise copies stored status onto the matching nodes
 * with saving paused, then re-evaluates prerequisites. Nodes and stored entries are always matched
 * by their ID string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.AI;
using Flutter.Data;
using Flutter.Objects;
using UnityEngine;
using Zenject;
using Flutter.Enums;
using Flutter.Quest;
using Random = UnityEngine.Random;

namespace Flutter.Managers
{
    public class QuestManager : ITickable
    {
        public WorldData _worldData;

        /// <summary>
        /// Tick adds frame time to _thisUpdate, and _lastUpdate is the total at the last quest
        /// check; comparing the two throttles CheckActiveQuests.
        /// </summary>
        private float _lastUpdate;
        private float _thisUpdate;

        /// <summary>
        /// Lookups by ID are linear scans of this list.
        /// </summary>
        private IList<QuestNode> _quests = new List<QuestNode>();
        
        public QuestManager()
        {
           
        }

        [Inject]
        public void Initialise(WorldData worldData)
        {
            _worldData = worldData; 
        }

        /// <summary>
        /// Quests whose Day is before the given day become both started and complete, and all
        /// others are cleared. For day 3, a Day 2 quest is done while Day 3 and Day 4 quests are
        /// reset. Each quest is then passed to AddQuestStatus with saving paused.
        /// </summary>
        public void ResetToDay(int day)
        {
            _worldData.PauseSaving(true);
            foreach (var quest in _quests)
            {
                var isDone = quest.Day < day;
                quest.IsComplete = isDone;
                quest.IsStarted = isDone;
                _worldData.AddQuestStatus(quest);
            }
            _worldData.ResetToDay(day);
        }

        /// <summary>
        /// Returns null, with a warning, when no registered quest has the ID.
        /// </summary>
        public QuestNode FindQuest(string questId)
        {
            var result = _quests.FirstOrDefault(i => i.ID == questId);
            if (result == null)
            {
                Debug.LogWarningFormat("Unable to find questID:{0}", questId);
            }
            return result;
        }

        
        public QuestNode AddQuest(QuestNode questNode)
        {
            // When the node is already registered, the else branch returns the first registered
            // quest with the same ID rather than adding it again.
            if (_quests.Contains(questNode) == false)
            {
                _quests.Add(questNode);
                // OnInit runs once per registration, before the node's status is recorded in
                // WorldData.
                questNode.OnInit();
                _worldData.AddQuestStatus(questNode);
                return questNode;
            } else
            {
                Debug.LogErrorFormat("Duplicate Quest ID {0}", questNode.ID);
                return _quests.First(i => i.ID == questNode.ID);
            }    
        }

        public void RemoveQuest(QuestNode questNode)
        {
            if (_quests.Contains(questNode))
            {
                _quests.Remove(questNode);
            }
        }

        /// <summary>
        /// Copies stored flags onto registered quests with the same ID and ignores entries with no
        /// match. Unlike PostDeserialise, it calls no OnActive or OnComplete callbacks.
        /// </summary>
        public void UpdateQuestStatus()
        {
            List<QuestNode> verificationList = _worldData.QuestStatusEntries;
            foreach (var status in verificationList)
            {
                QuestNode matchedQuest = _quests.FirstOrDefault(i => i.ID == status.ID);
                if (matchedQuest != null)
                {
                    matchedQuest.IsStarted = status.IsStarted;
                    matchedQuest.IsComplete = status.IsComplete;
                }
               
            }
        }

        /// <summary>
        /// Returns false and logs an error when no registered quest has the ID.
        /// </summary>
        public bool CompleteQuest(string questID)
        {
            var quest = _quests.FirstOrDefault(i => i.ID == questID);
            if (quest != null)
            {
                return CompleteQuest(quest);
            } else
            {
                Debug.LogErrorFormat("Quest with ID {0} - Not Found", questID);
                return false;
            }
        }
       
        /// <summary>
        /// Always returns true. It marks the stored entry complete, or adds a new entry when none
        /// has this ID.
        /// </summary>
        public bool CompleteQuest(QuestNode questNode)
        {
            Debug.LogFormat("Completing {0}", questNode);
            questNode.OnComplete();
            questNode.IsComplete = true;

            QuestNode completedQuest = _worldData.QuestStatusEntries.FirstOrDefault(i => i.ID == questNode.ID);

            if (completedQuest != null)
            {
                completedQuest.IsComplete = true;
            }
            else
            {
                _worldData.AddQuestStatus(questNode);
            }
            // This must follow setting IsComplete so that quests depending on this one see it as
            // complete. SaveQuestState then also stores the flags of the quests just started.
            UpdateActiveQuests();
            SaveQuestState();
            return true;
        }


        private void UpdateActiveQuests()
        {
            foreach (var quest in _quests)
            {
                if (quest.IsComplete == false && quest.IsStarted == false)
                {
                    // All on an empty prerequisite list is true and Any is false. So a quest with
                    // no prerequisites starts here only when RequireAllPrerequisitesToStart is
                    // set.
                    bool start = (quest.RequireAllPrerequisitesToStart) ? quest.PreRequistes.All(i => i.IsComplete)
                                     : quest.PreRequistes.Any(i => i.IsComplete);
                    if (start)
                    {
                        Debug.LogFormat("Activating Quest {0}", quest);
                        quest.IsStarted = true;
                        quest.OnActive();
                    }
                }
            }
        }
        

        public void Tick()
        {
            _thisUpdate += Time.deltaTime;
            // At 0.016 s per frame, the check runs after about 63 frames, and the gap is then
            // measured from the new total.
            if (_thisUpdate - _lastUpdate > 1f)
            {
                _lastUpdate = _thisUpdate;
                CheckActiveQuests();
            }
        }

        private void CheckActiveQuests()
        {
            foreach (var quest in _quests)
            {
                // CompleteQuest can start later quests in this same list, and they are checked
                // further along in this pass.
                if (quest.IsStarted && quest.IsComplete == false && quest.CheckCompleted())
                {
                    CompleteQuest(quest);
                }
            }
        }

        //GO THROUGH ALL QUESTS AND ENSURE THAT THER ARE NO NULL STRINGS IN ANY OF THE IDS
        public bool QuestIDVerificationCheck()
        {
            // A true result means a quest with a null or empty ID was found; the scan stops at the
            // first one.
            foreach (var quest in _quests)
            {
                if (string.IsNullOrEmpty(quest.ID))
                {
                    Debug.LogErrorFormat("Bad Quest found with no ID.  Type={0}", quest.GetType().ToString());
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Complete status takes precedence over started. Restored complete quests get
        /// OnCompleteDeserialise rather than OnComplete, and started ones get OnActive.
        /// </summary>
        public void PostDeserialise()
        {
            _worldData.PauseSaving(true);
            foreach (var activeQuest in _quests)
            {
                var status = _worldData.QuestStatusEntries.FirstOrDefault(i => i.ID == activeQuest.ID);
                if (status != null)
                {
                    if (status.IsComplete)
                    {
                        activeQuest.IsComplete = true;
                        activeQuest.OnCompleteDeserialise();
                    }
                    else if (status.IsStarted)
                    {
                        activeQuest.IsStarted = true;
                        activeQuest.OnActive();
                    }
                }
            }
            // Saving resumes before UpdateActiveQuests, so quests it starts run with saving
            // enabled.
            _worldData.PauseSaving(false);
            UpdateActiveQuests();
        }

        /// <summary>
        /// Writes each quest's flags into its existing entry, or adds an entry, before SaveState
        /// persists them.
        /// </summary>
        public void SaveQuestState()
        {
            foreach (var activeQuest in _quests)
            {
                var status = _worldData.QuestStatusEntries.FirstOrDefault(i => i.ID == activeQuest.ID);
                if (status == null)
                {
                    _worldData.AddQuestStatus(activeQuest);
                }
                else
                {
                    //skip adding a quest status and just repurpose the data
                    status.IsStarted = activeQuest.IsStarted;
                    status.IsComplete = activeQuest.IsComplete;
                }
            }
            _worldData.SaveState();
        }

    }
}
