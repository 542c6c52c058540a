/*
 * Keeps the capybara babies locked or unlocked. On injection it finds the CapybaraBabies child of
 * the capybara root, collects the baby controllers under it, and starts them locked.
 * UnlockCapybaraBabies sets the flag on every collected controller, and on unlock also places the
 * root's two babies asleep at their start points.
 */
using Flutter.Characters;
using Flutter.Characters.Capybara;
using Flutter.Enums;
using Flutter.Extensions;
using UnityEngine;
using Zenject;

namespace Flutter.Managers
{
    public class CharacterManager
    {
        private CapybaraRoot _capybaraRoot;
        private Transform _capybaraBabyRoot;
        private CapybaraController[] _capybaraBabyControllers;

        private bool _capybaraBabiesUnlocked;

        [Inject]
        private void Initialise(CapybaraRoot capybaraRoot)
        {
            _capybaraRoot = capybaraRoot;
            GatherComponents();
            UnlockCapybaraBabies(false);
        }

        private void GatherComponents()
        {
            _capybaraBabyRoot = _capybaraRoot.transform.SearchForNamedChild("CapybaraBabies");
            // Passing true includes inactive children, so babies whose objects are disabled at
            // start are still found.
            _capybaraBabyControllers = _capybaraBabyRoot.GetComponentsInChildren<CapybaraController>(true);
        }

        public bool AreCapybaraBabiesUnlocked => _capybaraBabiesUnlocked;

        public void UnlockCapybaraBabies(bool isUnlocked)
        {
            _capybaraBabiesUnlocked = isUnlocked;
            foreach (var capybaraController in _capybaraBabyControllers)
            {
                capybaraController.IsUnlocked = isUnlocked;
            }

            // Only unlocking moves the babies: both are placed at their start points, asleep, with
            // interaction off. Locking just clears the flags.
            if(isUnlocked)
            {
                _capybaraRoot.Baby1.WarpToPointOfInterest(PointsOfInterest.CapybaraBaby1Start);
                _capybaraRoot.Baby2.WarpToPointOfInterest(PointsOfInterest.CapybaraBaby2Start);
                _capybaraRoot.Baby1.EnableInteraction(false);
                _capybaraRoot.Baby2.EnableInteraction(false);
                _capybaraRoot.Baby1.AI.SetSleeping(true);
                _capybaraRoot.Baby2.AI.SetSleeping(true);
            }
        }
    }
}
