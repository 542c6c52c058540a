using System;

namespace Flutter.Enums
{
    /// <summary>
    /// What has been documented of a butterfly. Its identifying data is the fact written on its first page
    /// and its location data is written with the inspection on its second, so those names carry the same values.
    /// </summary>
    [Flags]
    public enum ButterflyDocumentationState
    {
        /// <summary>
        /// Zero sets no flag, so HasFlag(Undiscovered) is always true; test it with == instead.
        /// </summary>
        Undiscovered = 0,
        Discovered = 1 << 0,
        Photographed = 1 << 1,
        Inspected = 1 << 2,
        FactRecorded = 1 << 3,
        IdentifyingDataRecorded = FactRecorded,
        PhotoRecorded = 1 << 4,
        InspectRecorded = 1 << 5,
        LocationDataRecorded = InspectRecorded,
        NewData = 1 << 6
    }
}
