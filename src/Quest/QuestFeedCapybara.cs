/*
 * Makes the capybara hungry at a set spot when the node activates, and counts the quest complete
 * once its AI reports that it is eating.
 */
using UnityEngine;
using UnityEngine.AI;
using Flutter.Characters.Capybara;

namespace Flutter.Quest
{
    public class QuestFeedCapybara : QuestNode
    {
        Transform _capybaraPosition;
        CapybaraRoot _capybaraRoot;
        CapybaraController _capybara;

        public QuestFeedCapybara(string id, int day, Transform capybaraPosition, CapybaraRoot capybaraRoot) : base(id, day)
        {
            ID = id;
            _capybaraPosition = capybaraPosition;
            _capybaraRoot = capybaraRoot;
            _capybara = _capybaraRoot.Capybara;
        }

        public override bool CheckCompleted()
        {
            // Polled state: completion follows the AI's IsEating flag, so this returns false again
            // if the capybara stops eating before the check.
            return _capybara.AI.IsEating;
        }

        public override void OnActive()
        {
            // With no target transform, neither the warp nor SetHungry runs.
            if (_capybaraPosition != null)
            {
                _capybara.AI.WarpToPosition(_capybaraPosition);
                _capybara.AI.SetHungry();
            }
            
            base.OnActive();
        }
    }
}
