/*
 * Named spots at the camp, home, big tree, waterfall and quests, held in
 * PointOfInterestLocation.InterestDetail; CampsiteTent, value 0, is the default.
 */
namespace Flutter.Enums
{
    public enum PointsOfInterest
    {
        CampsiteTent,
        CampsiteTentHiding,
        CampsiteTentBaby1,
        CampsiteTentBaby2,
        CampsiteLantern,
        CampsiteCavePath,
        CampsiteBigTreePath,
        CapybaraHome1,
        CapybaraNest,
        CapybaraBaby1Start,
        CapybaraBaby2Start,
        BigTreeOverlook,
        BigTreeRest,
        WaterfallPuddle,
        QuestDay1Sleeping,
        QuestDay1Runaway,
        QuestDay4Runaway
    }
}
