/*
 * Completes once the journal reports the required documentation states for one butterfly journal
 * id.
 */
using Flutter.Enums;
using Flutter.Managers;
using Flutter.UI;

namespace Flutter.Quest
{
    public class QuestWaitForButterflyDocumentationState : QuestNode
    {
        private string _butterflyID;
        private ButterflyDocumentationState _statesRequired;
        private JournalManager _journalManager;

        public QuestWaitForButterflyDocumentationState(string id, int day, string butterflyJournalID, ButterflyDocumentationState statesRequired, JournalManager journalManager, JournalModel journalModel) : base(id, day)
        {
            _butterflyID = butterflyJournalID;
            _statesRequired = statesRequired;
            _journalManager = journalManager;
        }
        
        public override void OnActive()
        {
            base.OnActive();
        }

        public override void OnComplete()
        {
            base.OnComplete();
        }
        public override bool CheckCompleted()
        {
            // Passes the required flags to the journal unchanged on every check.
            return _journalManager.IsButterflyDocumented(_butterflyID, _statesRequired);
        }
    }
}
