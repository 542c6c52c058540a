/*
 * Completes once today's photo list holds at least one photo.
 */
using Flutter.Data;
using Flutter.Managers;

namespace Flutter.Quest
{
    public class QuestWaitForPhoto : QuestNode
    {
        private WorldData _worldData;
        private JournalManager _journalManager;

        public QuestWaitForPhoto(string id, int day, WorldData worldData, JournalManager journalManager) : base(id, day)
        {
            _worldData = worldData;
            _journalManager = journalManager;
        }

        public override bool CheckCompleted()
        {
            // A photo taken earlier today, before activation, already satisfies this.
            return _worldData.MainCameraData.TodaysPhotos.Length > 0;
        }

        public override void OnComplete()
        {
            base.OnComplete();
        }
    }
}
