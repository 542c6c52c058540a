using UnityEngine;

namespace Flutter.Play
{
    /// <summary>The game's scenes and the assets that Unity would load, registered with the engine stand-in.</summary>
    public static class Scenes
    {
        public static void Register()
        {
            Engine.RegisterScene("EntryScene", EntryScene.Build);
            Engine.RegisterScene("MainScene", MainScene.Build);
            Engine.RegisterScene("ExitScene", ExitScene.Build);
            Prefabs.RegisterResources();
        }
    }
}
