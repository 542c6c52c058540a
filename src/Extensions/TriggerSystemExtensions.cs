/*
 * Adds a callback to an EventTrigger for one event type by appending a new entry. Calling it twice
 * with the same type adds two entries, so both callbacks fire.
 */
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Flutter.Extensions
{
    public static class TriggerSystemExtensions
    {
        public static void AddTrigger(this EventTrigger eventTriggers, EventTriggerType triggerType,
            UnityAction<BaseEventData> action)
        {
            var triggerEntry = new EventTrigger.Entry() {eventID = triggerType};
            triggerEntry.callback.AddListener(action);
            eventTriggers.triggers.Add(triggerEntry);
        }
    }
}
