/*
 * Completes when the player teleports to the chair once the time of day is moving to dusk or
 * later. That also ticks the day's relax objective in the journal.
 */
using Flutter.Data;
using Flutter.Enums;
using Flutter.Managers;
using Flutter.Objects.Custom;


namespace Flutter.Quest
{
    public class QuestSitOnChair : QuestNode
    {
        #region fields

        bool _isChairClicked;

        MoveTarget _chair;
        JournalManager _journalManager;
        WeatherManager _weatherManager;
        #endregion

        #region public API

        public QuestSitOnChair(string id, int day, MoveTarget chair, JournalManager journalManager, WeatherManager weatherManager) : base(id, day)
        {
            _chair = chair;
            _journalManager = journalManager;
            _weatherManager = weatherManager;
        }

        public override bool CheckCompleted()
        {
            return _isChairClicked;
        }

        public override void OnActive()
        {
            base.OnActive();
            // Reset on activation, so only teleports after this point count.
            _isChairClicked = false;
            _chair.OnMoveTargetTeleport += HandleOnMoveTargetTeleport;
        }

        private void HandleOnMoveTargetTeleport()
        {
            // Relies on the TimeOfDay order. Teleports before Dusk are ignored and leave the quest
            // open.
            if (_weatherManager.TransitioningTimeOfDay >= TimeOfDay.Dusk)
            {
                // The objective name includes the day, so Day 2 gives "SitRelaxDay2".
                _journalManager.CompleteToDoObjective(string.Format("SitRelaxDay{0}", Day));
                _isChairClicked = true;
            }
        }



        public override void OnComplete()
        {
            // Unsubscribed only here, so extra teleports before completion may repeat the
            // objective call.
            _chair.OnMoveTargetTeleport -= HandleOnMoveTargetTeleport;
            base.OnComplete();
        }

        #endregion
        
    }
}
