/*
 * Completes when every to-do item returned by the journal for this day and period is done.
 */
using System.Collections.Generic;
using UnityEngine;
using Flutter.Data;
using Flutter.Managers;
using Flutter.Enums;

namespace Flutter.Quest
{
    public class QuestToDoItemsCompleted : QuestNode
    {
        #region fields
        JournalManager _journalManager;
        List<JournalToDoItemData> _toDoItems;
        bool _isDay;
        #endregion

        #region public API

        public QuestToDoItemsCompleted(string id, int day, JournalManager journalManager, bool isDay) : base(id, day)
        {
            _journalManager = journalManager;
            _isDay = isDay;
        }

        public override void OnActive()
        {
            // Fetched once on activation. Items are not fetched again later.
            _toDoItems = _journalManager.GetToDoItems(Day, _isDay);
        }

        public override bool CheckCompleted()
        {
            // Before activation the list is null, so the quest cannot complete.
            if (_toDoItems == null)
                return false;

            // An empty list counts as not complete.
            bool itemsCompleted = _toDoItems.Count > 0;

            for (int i = 0; i < _toDoItems.Count; ++i)
            {
                // Null entries are skipped. For example, [done, null, done] returns true, while
                // [done, open] returns false.
                if (_toDoItems[i] != null && _toDoItems[i].IsComplete == false)
                {
                    itemsCompleted = false;
                }
            }

            return itemsCompleted;
        }
        #endregion
    }
}
