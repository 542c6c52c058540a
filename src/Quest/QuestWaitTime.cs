/*
 * Completes once a set number of seconds has passed since activation.
 */
using System;

namespace Flutter.Quest
{
    public class QuestWaitTime : QuestNode
    {
        private float _waitTime;
        private DateTime _questStarted;

        public QuestWaitTime(string id, int day, float waitTimeSeconds, Action onComplete = null) : base(id, day)
        {
            _waitTime = waitTimeSeconds;
            OnCompleteAction = onComplete;
        }

        public override void OnActive()
        {
            _questStarted = DateTime.Now;
            base.OnActive();
        }

        public override bool CheckCompleted()
        {
            // Uses wall-clock time, not Unity's game time, and the comparison is strict. With a
            // wait of 2, the quest completes once more than 2 seconds have passed.
            return (DateTime.Now - _questStarted).TotalSeconds > _waitTime;
        }
    }
}
