/*
 * Thin wrapper over Firebase Analytics that logs a start event under the standard login name, any
 * named event, and drag-and-drop pairs.
 */
using Firebase.Analytics;

namespace Flutter.Managers
{
    public class AnalyticsManager 
    {
        
        public AnalyticsManager()
        {

        }

        public void LogStartEvent()
        {
            FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventLogin); 
        }

        public void LogEvent(string eventName )
        {
            FirebaseAnalytics.LogEvent(eventName);
        }

        /// <summary>
        /// Logs one ItemDragDropped event carrying both object names as DragObject and DropObject
        /// parameters.
        /// </summary>
        public void LogItemDroppedOnTargetEvent(string draggedObject, string droppedObject)
        {
            Parameter[] parameterList = {
                new Parameter ("DragObject", draggedObject),
                new Parameter ("DropObject", droppedObject)
            };

            FirebaseAnalytics.LogEvent("ItemDragDropped", parameterList);
        }
    }
}
