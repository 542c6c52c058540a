using Flutter.UI;
using Flutter.Utilities;
using UnityEngine;

namespace Flutter.Play
{
    /// <summary>
    /// The start screen: the player with the head camera and the controller, "Click to start" in front of them (shown
    /// once the scene has loaded) and the SceneChangeHelper that takes the player on to MainScene on a touchpad click.
    /// </summary>
    public static class EntryScene
    {
        public static void Build()
        {
            var global = Parts.GlobalSettings();
            var player = Parts.Player(0f, 0f, out _);
            Parts.Controller(player);
            var installer = Kit.Obj("SceneContext").With<StartSceneInstaller>(i => i.PlayerRootInstance = player);
            Parts.Context(global, installer);
            Parts.Elias();
            BuildClickToStart();
            Kit.Obj("SceneChangeHelper").With<SceneChangeHelper>();
        }

        private static void BuildClickToStart()
        {
            var canvas = Parts.Canvas(null, "StartCanvas", 0.002f, 0f, 1.8f, 2f);
            Parts.Text(canvas, "ClickToStart", "Click to start").gameObject.With<ClickToStart>();
            // The controller pictures, faded in after a moment
            var instructions = canvas.Child("Instructions");
            Parts.Text(Parts.Image(instructions, "LeftController", -300f, -250f).gameObject, "Text", "Left hand");
            Parts.Text(Parts.Image(instructions, "RightController", 300f, -250f).gameObject, "Text", "Right hand");
            instructions.With<FadeInInstructions>(f => f.FadeDelay = 2f);
        }
    }
}
