using System;
using Flutter.Objects;
using Flutter.UI;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Flutter.Play
{
    /// <summary>
    /// Parts that several scenes share (the global settings, the player with the head camera, the music player) and
    /// small helpers for UI elements, clickable objects, materials and layers.
    /// </summary>
    public static class Parts
    {
        public static readonly int BookRaycastLayer = LayerMask.NameToLayer("BookRaycast");

        /// <summary>The project-wide settings with their installer (Zenject's project context, installed first).</summary>
        public static GlobalInstaller GlobalSettings()
        {
            var go = Kit.Obj("GlobalSettings");
            go.With<GlobalSettings>();
            return go.With<GlobalInstaller>();
        }

        /// <summary>The scene context: the global installer goes into the parent container, the scene's into its own.</summary>
        public static SceneContext Context(MonoInstaller global, MonoInstaller scene)
        {
            var context = scene.gameObject.With<SceneContext>();
            context.ParentInstallers.Add(global);
            context.Installers.Add(scene);
            return context;
        }

        /// <summary>The music player: a root object whose name holds "Elias" (the installers look for it so).</summary>
        public static EliasPlayer Elias()
        {
            return Kit.Obj("EliasPlayer").With<EliasPlayer>();
        }

        /// <summary>The player at head height with the head camera (tagged MainCamera, with the screen fade).</summary>
        public static PlayerRoot Player(float x, float z, out Camera camera)
        {
            var go = Kit.Obj("PlayerRoot", null, x, 1.8f, z);
            var player = go.With<PlayerRoot>(p => p.WarpTime = 0.1f);
            var head = go.Child("Main Camera");
            head.tag = "MainCamera";
            camera = head.With<Camera>(c => c.fieldOfView = 60f);
            // The full-view image that the fade draws black, clear until it fades.
            var view = Canvas(head, "FadeCanvas", 0.001f, 0f, 0f, 0.31f);
            var image = Ui<Image>(view, "FadeImage", i => i.color = Color.clear);
            head.With<FadeToBlack>(f => f.FadeImage = image);
            return player;
        }

        /// <summary>The hand controller: its tracking and arm model, and its visible model.</summary>
        public static GameObject Controller(PlayerRoot player)
        {
            var pointer = player.gameObject.Child("GvrControllerPointer", 0.2f, -0.5f, 0.3f);
            pointer.With<GvrTrackedController>();
            pointer.With<GvrArmModel>();
            return pointer.Child<GvrControllerVisual>("ControllerVisual").gameObject;
        }

        /// <summary>A UI element (on a RectTransform) holding one graphic.</summary>
        public static T Ui<T>(GameObject parent, string name, Action<T> set = null, float x = 0, float y = 0, float z = 0)
            where T : Component
        {
            var go = parent.Child(name, x, y, z);
            go.AddComponent<RectTransform>();
            return go.With(set);
        }

        public static Text Text(GameObject parent, string name, string text = "", float x = 0, float y = 0, float z = 0)
        {
            return Ui<Text>(parent, name, t => t.text = text, x, y, z);
        }

        public static Image Image(GameObject parent, string name, float x = 0, float y = 0, float z = 0)
        {
            return Ui<Image>(parent, name, null, x, y, z);
        }

        /// <summary>A world-space canvas: UI units are pixels, scaled down to metres.</summary>
        public static GameObject Canvas(GameObject parent, string name, float scale, float x = 0, float y = 0, float z = 0)
        {
            var go = parent == null ? Kit.Obj(name, null, x, y, z) : parent.Child(name, x, y, z);
            go.AddComponent<RectTransform>();
            go.With<Canvas>();
            go.transform.localScale = Vector3.one * scale;
            return go;
        }

        /// <summary>A clickable object: its box collider (of the given size) first, then the component.</summary>
        public static T Clickable<T>(GameObject parent, string name, Vector3 size, Action<T> set = null,
            float x = 0, float y = 0, float z = 0) where T : Component
        {
            var go = parent.Child(name, x, y, z);
            go.With<BoxCollider>(b => b.size = size);
            return go.With(set);
        }

        public static Material Material(string name, string shader)
        {
            return new Material(Shader.Find(shader)) { name = name };
        }

        /// <summary>A renderer with its own material (the code reads and tints `material`).</summary>
        public static T Renderer<T>(GameObject go, string material, string shader = "Standard") where T : Renderer
        {
            return go.With<T>(r => r.sharedMaterial = Material(material, shader));
        }

        public static void SetLayer(GameObject go, int layer)
        {
            go.layer = layer;
            foreach (Transform child in go.transform)
                SetLayer(child.gameObject, layer);
        }
    }
}
