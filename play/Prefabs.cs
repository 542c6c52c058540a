using Flutter.Characters.Butterfly;
using Flutter.Interaction;
using Flutter.Objects.Custom;
using Flutter.UI;
using Flutter.UI.Journal;
using UnityEngine;

namespace Flutter.Play
{
    /// <summary>
    /// The prefabs that MainInstaller's factories clone and the feedback effects loaded from Resources. They are assets:
    /// built once (inside Engine.AssetScope), in no scene, kept across scene loads.
    /// </summary>
    public static class Prefabs
    {
        public static ButterflyController Butterfly { get; private set; }
        public static GodRay GodRay { get; private set; }
        public static HintText HintText { get; private set; }
        public static GameObject HalfOrange { get; private set; }
        public static Bookmark Bookmark { get; private set; }
        public static ClickableJournalField ClickableJournalField { get; private set; }
        public static FeedbackEffect FeedbackEffect { get; private set; }

        /// <summary>Builds the prefabs and registers the Resources ones (ResourceManager loads "FeedbackEffects").</summary>
        public static void RegisterResources()
        {
            using (Engine.AssetScope())
            {
                Butterfly = BuildButterfly();
                GodRay = BuildGodRay();
                HintText = BuildHintText();
                HalfOrange = BuildHalfOrange();
                Bookmark = BuildJournalClickable<Bookmark>("Bookmark");
                ClickableJournalField = BuildJournalClickable<ClickableJournalField>("ClickableJournalField");
                FeedbackEffect = BuildFeedbackEffect("FeedbackEffect");
                foreach (var name in new[] { "Friendship_feedback", "Journal_feedback", "Newspecies_feedback" })
                    Engine.RegisterResource("FeedbackEffects/" + name, BuildFeedbackEffect(name).gameObject);
            }
        }

        // A butterfly: physics body, click target and the animated rig with every wing shape and body (the controller
        // keeps the ones its species has).
        private static ButterflyController BuildButterfly()
        {
            var go = Kit.Obj("Butterfly");
            go.With<Rigidbody>(r => r.useGravity = false);
            go.With<SphereCollider>(c => c.radius = 0.05f);
            var controller = go.With<ButterflyController>();
            go.With<ButterflyClickTarget>();

            var rig = go.Child("Butterfly_Moth_Animation");
            rig.With<Animator>(ButterflyAnimations);
            var wings = rig.Child("Buttlerfies_Rig:GEO").Child("Buttlerfies_Rig:Wings");
            foreach (var wing in new[] { "Buttlerfies_Rig:LeafWing", "Buttlerfies_Rig:SwallowTailWings", "Buttlerfies_Rig:LongWing", "Buttlerfies_Rig:MorphoWings" })
                Parts.Renderer<SkinnedMeshRenderer>(wings.Child(wing), "ButterflyWings");
            var body = rig.Child("Buttlerfies_Rig:ButterFly_Central_Ctrl").Child("Buttlerfies_Rig:nurbsCircle1").Child("Buttlerfies_Rig:ButterFly_Central_JNT");
            foreach (var part in new[] { "Butterfly_HighPoly_Body_LOD0", "Butterfly_LowPoly_Body_LOD1", "Moth_HighPoly_Body_LOD0", "Moth_LowPoly_Body_LOD1" })
                Parts.Renderer<MeshRenderer>(body.Child("Buttlerfies_Rig:" + part), "ButterflyBody");
            return controller;
        }

        // Flight and idles; ButterflyPostureHandler waits until each trigger it sets has been taken.
        private static void ButterflyAnimations(Animator animator)
        {
            animator.SetStateTable("Fly",
                ("*", "Fly", "Fly"),
                ("*", "Glide", "Glide"),
                ("*", "Idle", "Idle"),
                ("*", "IdleWink", "Idle Wink"),
                ("*", "IdleFidget", "Idle Fidget"),
                ("*", "IdleFan", "Idle Fan"),
                ("*", "IdleFanGentle", "Idle Fan Gentle"),
                ("Idle Wink", null, "Idle"),
                ("Idle Fidget", null, "Idle"),
                ("Idle Fan", null, "Idle"),
                ("Idle Fan Gentle", null, "Idle"));
        }

        // A beam of light over something to click; its cylinder is the first child.
        private static GodRay BuildGodRay()
        {
            var go = Kit.Obj("GodRay");
            Parts.Renderer<MeshRenderer>(go.Child("GodRayCylinder", 0f, 2.5f, 0f), "GodRay", "Particles/Additive");
            return go.With<GodRay>();
        }

        // A floating label: a speech bubble with a text.
        private static HintText BuildHintText()
        {
            var go = Kit.Obj("HintText");
            var canvas = Parts.Canvas(go, "TextCanvas", 0.002f);
            Parts.Image(canvas, "Image");
            Parts.Text(canvas, "Text");
            return go.With<HintText>();
        }

        // Half of a sliced orange: it falls and can be picked up (and fed to the capybara).
        private static GameObject BuildHalfOrange()
        {
            var go = Kit.Obj("HalfOrange");
            go.With<Rigidbody>();
            go.With<SphereCollider>(c => c.radius = 0.04f);
            Parts.Renderer<MeshRenderer>(go, "Orange");
            go.With<HalfOrange>();
            go.With<DragableObject>();
            return go;
        }

        // A clickable spot on a journal page (a butterfly bookmark or a field to fill in) with its glow; sized by the
        // factory to the page element it is put on.
        private static T BuildJournalClickable<T>(string name) where T : Component
        {
            var go = Kit.Obj(name);
            go.AddComponent<RectTransform>();
            go.With<BoxCollider>();
            go.Child<ParticleSystem>("InBookParticle");
            var component = go.With<T>();
            Parts.SetLayer(go, Parts.BookRaycastLayer);
            return component;
        }

        private static FeedbackEffect BuildFeedbackEffect(string name)
        {
            var go = Kit.Obj(name);
            go.With<ParticleSystem>();
            return go.With<FeedbackEffect>();
        }
    }
}
