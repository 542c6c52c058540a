using System;
using Flutter.Interaction;

namespace Flutter.Characters
{
    /// <summary>
    /// Hands the player's clicks on an animal to its AI: a click interrupts it, a long press strokes it until released.
    /// </summary>
    public class AnimalClickTarget<T> : ClickableObject where T : AnimalController
    {
        private const double StrokeAfterSeconds = 0.5;

        private T _controller;
        private bool _hasTriedStroking;
        private bool _isStroking;

        private IAnimalAI AI
        {
            get
            {
                if (_controller == null)
                {
                    // Looked up on first use rather than when created, then kept.
                    _controller = GetComponent<T>();
                }

                return _controller.AI;
            }
        }

        public override void OnTargetClick()
        {
            // A click also resets the try, so the next press may stroke again.
            _hasTriedStroking = false;
            AI.RegisterInterrupt();
            base.OnTargetClick();
        }

        public override void OnTargetLongPress(TimeSpan buttonPressTime)
        {
            // One try a press, once it has lasted long enough to be a stroke rather than a click
            if (!_hasTriedStroking && buttonPressTime.TotalSeconds >= StrokeAfterSeconds)
            {
                _hasTriedStroking = true;
                // StartStroking may refuse; only a successful start is remembered, so StopStroking
                // is called only to match one.
                _isStroking = AI.StartStroking();
            }
        }

        public override void OnTargetLongPressEnd(TimeSpan buttonPressTime)
        {
            // Cleared whether or not stroking began, so the next press gets a fresh try.
            _hasTriedStroking = false;
            if (_isStroking)
            {
                _isStroking = false;
                AI.StopStroking();
            }
        }
    }
}
