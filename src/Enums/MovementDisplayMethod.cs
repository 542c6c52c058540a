namespace Flutter.Enums
{
    /// <summary>
    /// How the player is moved. A quick move is the warp and an immediate one is instant.
    /// </summary>
    public enum MovementDisplayMethod
    {
        Blink,
        Instant,
        Warp,
        /// <summary>
        /// Aliases share values, so a switch cannot list both Quick and Warp.
        /// </summary>
        Quick = Warp,
        Immediate = Instant
    }
}
