/*
 * Abstract base for animal characters. Each frame, Update passes a one-shot InterruptAI request on
 * to the AI's Interrupt flag and then ticks the AI with the frame time, so a subclass must assign
 * AI before the first Update. IsUnlocked shows or hides the whole GameObject.
 */
using UnityEngine;

namespace Flutter.Characters
{
    public abstract class AnimalController : Flutter.Interaction.ViewObservableObject
    {
        public bool InterruptAI;

        public abstract AnimalTypes CharacterType { get; }

        private bool _isUnlocked = true;

        protected AnimalController() : base()
        {
        }

        public IAnimalAI AI { get; protected set; }

        protected void Update()
        {
            if (InterruptAI == true)
            {
                // Update should have been called after check for new INTERACTION
                AI.Interrupt = true;
                InterruptAI = false;
            }

            AI.Tick(Time.deltaTime);
        }

        public bool IsUnlocked 
        { 
            get { return _isUnlocked; }
            set { UpdateUnlockStatus(value); }
        }

        /// <summary>
        /// Only a real change touches the GameObject; an inactive GameObject gets no Update calls,
        /// so the AI stops ticking until it is unlocked again.
        /// </summary>
        private void UpdateUnlockStatus(bool isUnlocked)
        {
            if (_isUnlocked != isUnlocked)
            {
                _isUnlocked = isUnlocked;
                gameObject.SetActive(_isUnlocked);
            }
        }

        public enum AnimalTypes
        {
            Butterfly,
            Capybara,
            CapybaraBaby,
            Toucan,
            ToucanBaby,
            Unknown
        }
    }
}
