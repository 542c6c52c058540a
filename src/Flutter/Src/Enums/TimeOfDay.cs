namespace Flutter.Enums
{
    /// <summary>
    /// Day, Dusk and Night follow each other (WeatherManager cycles them by ++); -1 stands for "not set yet".
    /// </summary>
    public enum TimeOfDay
    {
        Day = 0,
        Dusk = 1,
        Evening = Dusk,
        Sundown = Dusk,
        Night = 2,
        StormDay = 3,
        StormNight = 4,
        CloudyNight = 5
    }
}
