using System;
using Flutter.Debugging;
using Flutter.Enums;
using Flutter.Managers;
using Flutter.Objects;
using Flutter.UI;
using Flutter.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace Flutter.Play
{
    /// <summary>
    /// The game's scene: the scene context with the global and main installers, the player with the head camera and the
    /// hand controller, the tools' objects, the debug signs, the journal (JournalScene) and the prefabs; the camp, the
    /// characters and the quest objects come from World. The player starts at the edge of the camp, facing its middle.
    /// </summary>
    public static class MainScene
    {
        public static void Build()
        {
            var global = Parts.GlobalSettings();
            var installer = Kit.Obj("SceneContext").With<MainInstaller>();
            Parts.Context(global, installer);
            Parts.Elias();

            installer.GameManagerInstance = BuildGameManager();
            var player = BuildPlayer();
            installer.PlayerRootInstance = player;
            BuildCamera(player);
            installer.HintUIInstance = BuildHintUI(player);
            installer.DebuggingRootInstance = BuildDebugging();
            installer.PointerObjectInstance = BuildPointer();
            installer.TorchObjectInstance = BuildTorch();
            installer.TeleportUIObjectInstance = BuildTeleportUI();
            installer.InspectStickObjectInstance = BuildInspectStick();
            JournalScene.Build(installer);
            SetPrefabs(installer);

            World.Build(installer);
        }

        // GameManager, and where the player stands at the start of the first day.
        private static GameManager BuildGameManager()
        {
            var go = Kit.Obj("GameManager");
            var start = go.Child("InitialMovePoint", 0f, 0f, -3f);
            return go.With<GameManager>(g => g.InitialMovePoint = start.transform);
        }

        private static PlayerRoot BuildPlayer()
        {
            var player = Parts.Player(0f, -3f, out _);
            var go = player.gameObject;
            go.Child<Light>("PlayerLight", l => l.intensity = 0f, 0f, 0.5f, 0f);
            go.Child<ParticleSystem>("Rain_particles", null, 0f, 3f, 0f);
            BuildController(player);
            BuildRadialUI(go);

            var startOfDay = Parts.Canvas(go, "StartOfDayScreen", 0.001f, 0f, 0f, 0.75f);
            Parts.Text(startOfDay, "Header");
            startOfDay.SetActive(false);
            return player;
        }

        // The hand controller with the tooltips around its buttons.
        private static void BuildController(PlayerRoot player)
        {
            var visual = Parts.Controller(player);
            var canvas = Parts.Canvas(visual, "Canvas", 0.0002f);
            foreach (GvrTooltip.Location location in Enum.GetValues(typeof(GvrTooltip.Location)))
            {
                var tooltip = Parts.Ui<GvrTooltip>(canvas, location.ToString(), t => t.location = location);
                Parts.Text(tooltip.gameObject, "Text");
            }
        }

        // The tool belt, shown by the App button: an icon for each tool it can hold.
        private static void BuildRadialUI(GameObject player)
        {
            var go = player.Child("RadialUI", 0f, -0.4f, 0.5f);
            var icons = new[] { (UITool.Book, "20_Book"), (UITool.Camera, "10_Camera"), (UITool.InspectStick, "05_EquipStick"), (UITool.Torch, "") };
            foreach (var (tool, icon) in icons)
            {
                var image = Parts.Image(go, tool.ToString());
                image.sprite = icon == "" ? null : Resources.Load<Sprite>("Icons/ContextIcons/" + icon);
                image.rectTransform.sizeDelta = new Vector2(0.05f, 0.05f);
            }
            go.With<RadialUIObject>(r => r.IconRadius = 0.1f);
            go.SetActive(false);
        }

        // The head camera's children: the photo camera's view finder and the camera that takes the photos.
        private static void BuildCamera(PlayerRoot player)
        {
            var head = player.GetComponentInChildren<Camera>().gameObject;
            var ui = Parts.Canvas(head, "CameraUI", 0.0005f, 0f, 0f, 0.5f);
            Parts.Ui<Image>(ui, "TargetReticle", i => i.rectTransform.sizeDelta = new Vector2(400f, 400f));
            Parts.Ui<Image>(ui, "MainReticle", i => i.rectTransform.sizeDelta = new Vector2(600f, 600f));
            Parts.Ui<Image>(ui, "Outline", i => i.rectTransform.sizeDelta = new Vector2(620f, 620f));
            Parts.Ui<Image>(ui, "Background", i => i.color = new Color(0f, 0f, 0f, 0f));
            Parts.Text(ui, "TopText", "", 0f, 350f);
            Parts.Text(ui, "BottomText", "", 0f, -350f);
            Parts.Image(ui, "BlankPolaroid");
            var popIn = Parts.Image(ui, "MainPopIn").gameObject;
            Parts.Text(popIn, "TopText", "New species added to your journal!", 0f, 350f);
            Parts.Text(popIn, "BottomText", "", 0f, -350f);
            popIn.With<PopInPhoto>();
            BuildPhotoChoice(ui);
            ui.With<CameraUI>();

            var screenshot = head.Child("ScreenshotCamera");
            screenshot.With<Camera>(c => c.fieldOfView = 45f);
            screenshot.With<PictureCapture>();
        }

        // Photographing a known butterfly again: keep the old photo or take the new one.
        private static void BuildPhotoChoice(GameObject cameraUI)
        {
            var go = cameraUI.Child("PhotoSelectionUI");
            go.AddComponent<RectTransform>();
            Parts.Image(go, "ExistingPhoto", -400f);
            Parts.Image(go, "NewPhoto", 400f);
            Parts.Image(go, "ReplacePhotoPolaroid", 400f);
            Parts.Text(go, "ExistingPhotoText", "Keep the journal's photo", -400f, -350f);
            Parts.Text(go, "NewPhotoText", "Use the new photo", 400f, -350f);
            Parts.Text(go, "KeepPhotoText", "Point at the photo to keep and click", 0f, 400f);
            Parts.Text(go, "CompletionText", "", 0f, 400f);
            go.With<PhotoSelectionUI>();
        }

        // The hint panel: it waits in front of the player (or moves onto the journal) and fades after a while.
        private static HintUI BuildHintUI(PlayerRoot player)
        {
            var go = Parts.Canvas(player.gameObject, "HintUI", 0.004f, 0f, 0f, 1.1f);
            foreach (var name in new[] { "Background", "ControllerImage", "HintIcon", "TriangleTab" })
                Parts.Image(go, name);
            foreach (var name in new[] { "HintText", "DiscoveryHeader", "DiscoveryText" })
                Parts.Text(go, name);
            return go.With<HintUI>(h => h.SecondsBeforeFading = 8f);
        }

        // The debug signs behind the starting point, shown and hidden with the D key.
        private static DebuggingRoot BuildDebugging()
        {
            var go = Kit.Obj("DebuggingRoot");
            var signs = go.Child("Signposts", 0f, 0f, -6f);
            Sign<ChangeRaycastDistance>(signs, "ChangeRaycastDistance", -3f);
            Sign<ChangeControllerSign>(signs, "ChangeControllerSign", -2f);
            Sign<ChangePointerCursor>(signs, "ChangePointerCursor", -1f);
            Sign<CurrentDaySign>(signs, "CurrentDaySign", 0f);
            for (int day = 1; day <= 5; day++)
            {
                int d = day;
                Sign<ChangeCurrentDay>(signs, "ChangeCurrentDay" + day, day - 3f, 1f, c => c.Day = d).GetComponentInChildren<Text>().text = "Go to day " + day;
            }
            Sign<ChangeScene>(signs, "ChangeScene", 1f, 0f, c => c.SceneName = "EntryScene").GetComponentInChildren<Text>().text = "Back to the start";
            Sign<ResetButton>(signs, "ResetButton", 2f).GetComponentInChildren<Text>().text = "End the game";
            return go.With<DebuggingRoot>();
        }

        private static T Sign<T>(GameObject signs, string name, float x, float row = 0f, Action<T> set = null) where T : Component
        {
            var sign = Parts.Clickable(signs, name, new Vector3(0.8f, 0.5f, 0.05f), set, x, 1.5f + row * 0.7f, 0f);
            sign.gameObject.With<SignPost>();
            Parts.Text(sign.gameObject, "Text", "", 0f, 0f, -0.03f).transform.localScale = Vector3.one * 0.002f;
            return sign;
        }

        // The pointer's cursor (the icon of what is pointed at and its highlight) and its laser line.
        private static PointerObject BuildPointer()
        {
            var go = Kit.Obj("PointerObject");
            Parts.Renderer<SpriteRenderer>(go.Child("PointerSprite"), "PointerSprite", "Sprites/Default");
            Parts.Renderer<SpriteRenderer>(go.Child("HighlightSprite"), "HighlightSprite", "Sprites/Default");
            Parts.Renderer<LineRenderer>(go.Child("PointerLine"), "PointerLine", "Sprites/Default");
            return go.With<PointerObject>(p => p.NoToolSprite = Resources.Load<Sprite>("Icons/ContextIcons/00_NoTool"));
        }

        private static TorchObject BuildTorch()
        {
            var go = Kit.Obj("TorchObject");
            go.Child<Light>("Light", l => l.intensity = 1.5f);
            go.SetActive(false);
            return go.With<TorchObject>();
        }

        // The teleport arc and the marker where the player would land.
        private static TeleportUIObject BuildTeleportUI()
        {
            var go = Kit.Obj("TeleportUIObject");
            var target = go.Child("Target");
            Parts.Renderer<MeshRenderer>(target, "TeleportMarker");
            var arc = Parts.Renderer<LineRenderer>(go.Child("Arc"), "TeleportArc", "Sprites/Default");
            go.SetActive(false);
            return go.With<TeleportUIObject>(t =>
            {
                t.Target = target.transform;
                t.Arc = arc;
            });
        }

        // The perch stick: held out from the controller, a butterfly sits at its tip.
        private static InspectStickObject BuildInspectStick()
        {
            var go = Kit.Obj("InspectStickObject");
            go.Child("Stick").Child("InspectionPoint", 0f, 0f, 0.6f);
            return go.With<InspectStickObject>(s =>
            {
                s.PositionOffset = new Vector3(0f, 0f, 0.05f);
                s.RotationOffset = Vector3.zero;
            });
        }

        private static void SetPrefabs(MainInstaller installer)
        {
            installer.ButterflyPrefab = Prefabs.Butterfly;
            installer.GodRayPrefab = Prefabs.GodRay;
            installer.HintTextPrefab = Prefabs.HintText;
            installer.HalfOrangePrefab = Prefabs.HalfOrange;
            installer.BookmarkPrefab = Prefabs.Bookmark;
            installer.ClickableJournalPrefab = Prefabs.ClickableJournalField;
            installer.FeedbackEffectPrefab = Prefabs.FeedbackEffect;
        }
    }
}
