/*
 * Marks itself complete as soon as it is activated, after the base activation runs.
 */
using System;
using UnityEngine;

namespace Flutter.Quest
{
    /// <summary>
    /// Do on activation action, then complete immediately.
    /// </summary>
    public class QuestPerformAndComplete : QuestNode
    {
        #region fields
        bool _isComplete;
        #endregion

        #region public API
        public QuestPerformAndComplete(string id, int day, Action onActivateAction) : base(id, day)
        {
            // The second constructor leaves OnActivateAction unset.
            OnActivateAction = onActivateAction;
        }

        public QuestPerformAndComplete(string id, int day) : base(id, day)
        { }

        public override void OnActive()
        {
            base.OnActive();
            // Set after base.OnActive, so the first completion check after activation returns
            // true.
            _isComplete = true;
        }

        public override bool CheckCompleted()
        {
            return _isComplete;
        }
        #endregion

        
    }
}
