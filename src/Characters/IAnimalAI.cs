namespace Flutter.Characters
{
    /// <summary>
    /// The AI of an animal that its controller ticks and that its click target hands the player's clicks to.
    /// </summary>
    public interface IAnimalAI
    {
        bool Interrupt { get; set; }

        /// <summary>
        /// Called by the animal's controller on each tick with the elapsed time.
        /// </summary>
        void Tick(float deltaTime);

        bool RegisterInterrupt();

        bool StartStroking();

        bool StopStroking();
    }
}
