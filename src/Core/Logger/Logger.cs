namespace Flutter.Core.Logger
{
    /// <summary>
    /// Named by the quests' using lines; they log through Debug.
    /// </summary>
    public static class Logger
    {
    }
}
