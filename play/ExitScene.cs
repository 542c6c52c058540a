using UnityEngine;

namespace Flutter.Play
{
    /// <summary>
    /// The goodbye after the last day (or the debug ResetButton): the player, the head camera with its fade, and a
    /// farewell in front of them. Nothing here plays on; the program ends on `quit` or the end of input.
    /// </summary>
    public static class ExitScene
    {
        public static void Build()
        {
            var global = Parts.GlobalSettings();
            var player = Parts.Player(0f, 0f, out _);
            var installer = Kit.Obj("SceneContext").With<StartSceneInstaller>(i => i.PlayerRootInstance = player);
            Parts.Context(global, installer);
            Parts.Elias();
            BuildGoodbye();
        }

        private static void BuildGoodbye()
        {
            var canvas = Parts.Canvas(null, "GoodbyeCanvas", 0.002f, 0f, 1.8f, 2f);
            Parts.Text(canvas, "Goodbye", "Thank you for playing Flutter");
        }
    }
}
