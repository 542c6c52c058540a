/*
 * Areas of the map; PointOfInterestLocation.MapLocation holds one, and Undefined (0) is its
 * default.
 */
namespace Flutter.Enums
{
    public enum MapLocations
    {
        Undefined,
        Camp,
        CavePath,
        CaveEntrance,
        WaterfallPath,
        Waterfall,
        BigTreePath,
        BigTree,
        CapybaraHome
    }
}
