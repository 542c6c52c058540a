// Stand-in for Elias (the adaptive music engine): the player component on the scene's "Elias…" object. No music: it logs what
// it is asked. Written from what the game's scripts call.
using UnityEngine;

public class EliasPlayer : MonoBehaviour
{
    /// <summary>The engine handle events are made for (here the player itself).</summary>
    public EliasPlayer Elias => this;

    public bool RunActionPreset(string presetName, bool allowRequiredThemeMismatch)
    {
        Debug.Log("Elias: RunActionPreset " + presetName + (allowRequiredThemeMismatch ? " (theme mismatch allowed)" : ""));
        return true;
    }

    public bool QueueEvent(EliasEvent eliasEvent)
    {
        Debug.Log("Elias: QueueEvent " + eliasEvent.Description);
        return true;
    }
}

/// <summary>An event made for an Elias player, to be queued on it.</summary>
public class EliasEvent
{
    public string Description { get; }

    internal EliasEvent(string description)
    {
        Description = description;
    }
}
