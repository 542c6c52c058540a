/*
 * Completes after the butterfly manager reports an inspection starting and then ending.
 */
using Flutter.Enums;
using Flutter.Managers;

namespace Flutter.Quest
{
    public class QuestWaitForButterflyInspection : QuestNode
    {
        private ButterflyManager _butterflyManager;
        private JournalManager _journalManager;
        private bool _butterflyBeingInspected;

        public QuestWaitForButterflyInspection(string id, int day, ButterflyManager butterflyManager, JournalManager journalManager) : base(id, day)
        {
            _butterflyManager = butterflyManager;
            _journalManager = journalManager;
        }

        /// <summary>
        /// Worked case: the flag starts false. A check that sees the manager report true sets the
        /// flag and returns false. A later check that sees false returns true. An inspection
        /// already running at the first check counts as the start.
        /// </summary>
        public override bool CheckCompleted()
        {
            // wait for a toggle being inspected on off
            if (_butterflyManager.IsButterflyBeingInspected != _butterflyBeingInspected)
            {
                // wait for next false
                if (!_butterflyBeingInspected)
                {
                    _butterflyBeingInspected = true;
                }
                else
                {
                    return true;
                }
            }

            return false;
        }

        public override void OnComplete()
        {
            base.OnComplete();
        }
    }
}
