namespace Flutter.Enums
{
    /// <summary>
    /// Day, Dusk and Night follow each other (WeatherManager cycles them by ++); -1 stands for "not set yet".
    /// StormDay is a daytime: it sorts before Dusk, as the checks ">= Dusk" (Evening, Sundown) mean evening or night.
    /// </summary>
    public enum TimeOfDay
    {
        StormDay = -2,
        Day = 0,
        Dusk = 1,
        Evening = Dusk,
        Sundown = Dusk,
        Night = 2,
        /// <summary>
        /// StormNight and CloudyNight lie above Night, so a "&gt;= Dusk" check also counts them as
        /// evening or night.
        /// </summary>
        StormNight = 4,
        CloudyNight = 5
    }
}
