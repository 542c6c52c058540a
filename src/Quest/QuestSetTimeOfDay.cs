/*
 * Starts the time-of-day change when activated, and jumps straight to the target when a completed
 * node is restored.
 */
using Flutter.Data;
using Flutter.Enums;
using Flutter.Managers;

namespace Flutter.Quest
{
    /// <summary>
    /// Changes the time of day on activation. Complete when the requested time of day is reached.
    /// </summary>
    public class QuestSetTimeOfDay : QuestNode
    {
        #region fields
        WeatherManager _weatherManager;
        TimeOfDay _timeOfDay;
        #endregion

        #region public API

        public QuestSetTimeOfDay(string id, int day, WeatherManager weatherManager, TimeOfDay timeOfDay) : base(id, day)
        {
            _weatherManager = weatherManager;
            _timeOfDay = timeOfDay;
        }

        public override void OnActive()
        {
            // The live path passes false as the second argument. The restore path below passes
            // true.
            _weatherManager.ChangeTimeOfDay(_timeOfDay, false);

            base.OnActive();
        }

        public override bool CheckCompleted()
        {
            // Polled: the node completes whenever the weather manager reports the target as its
            // current time of day.
            return _weatherManager.CurrentTimeOfDay == _timeOfDay;
        }

        public override void OnCompleteDeserialise()
        {
            _weatherManager.ChangeTimeOfDay(_timeOfDay, true);

            base.OnCompleteDeserialise();
        }
        #endregion
        
    }
}
