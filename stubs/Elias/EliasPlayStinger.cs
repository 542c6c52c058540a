// Stand-in for Elias: the "play stinger" action, turned into an event for a player. Written from what the game's scripts call.
public class EliasPlayStinger
{
    public string name;
    public int level;

    public EliasEvent CreatePlayerStingerEvent(EliasPlayer elias)
    {
        return new EliasEvent("stinger " + name + " (level " + level + ")");
    }
}
