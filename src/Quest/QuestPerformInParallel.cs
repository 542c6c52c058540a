/*
 * Stores the activation and completion actions for the base node and ties its own completion to
 * another quest node.
 */
using System;
using UnityEngine;

namespace Flutter.Quest
{
    /// <summary>
    /// Do on activation action, and complete when the linked quest completes.
    /// </summary>
    public class QuestPerformInParallel : QuestNode
    {
        QuestNode _completeWithQuest;

        public QuestPerformInParallel(string id, int day, Action onActivateAction, Action onCompleteAction, QuestNode completeWithQuest) : base(id, day)
        {
            OnActivateAction = onActivateAction;
            OnCompleteAction = onCompleteAction;
            _completeWithQuest = completeWithQuest;
        }

        public override bool CheckCompleted()
        {
            // Only mirrors the linked node's IsComplete, so this node finishes on the first check
            // after the linked one does.
            return _completeWithQuest.IsComplete;
        }

        
    }
}
