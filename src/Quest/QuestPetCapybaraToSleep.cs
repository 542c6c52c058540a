/*
 * Completes once the capybara AI raises its pet-to-sleep event after activation.
 */
using UnityEngine;
using Flutter.Characters.Capybara;

namespace Flutter.Quest
{
    public class QuestPetCapybaraToSleep : QuestNode
    {
        CapybaraAI _capybaraAI;
        bool _isComplete;

        public QuestPetCapybaraToSleep(string id, int day, CapybaraAI capybaraAI) : base(id, day)
        {
            ID = id;
            _capybaraAI = capybaraAI;
        }

        public override void OnActive()
        {
            _capybaraAI.OnPetToSleep += HandleOnPetToSleep;
            // Reset on each activation, so a previous completion does not carry over.
            _isComplete = false;

            base.OnActive();
        }

        private void HandleOnPetToSleep()
        {
            _isComplete = true;
            // Unsubscribes on the first event, so later events are ignored until OnActive
            // subscribes again.
            _capybaraAI.OnPetToSleep -= HandleOnPetToSleep;
        }

        public override bool CheckCompleted()
        {
            return _isComplete;
        }
    }
}
