/*
 * Builds the scene's teleport quads, weather system, god rays and fixed photo subjects.
 * BuildPathing gives each map location a thin trigger quad and puts the PathingManager hierarchy
 * on the Pathways layer. BuildWeather assembles the sun, mushrooms, particle children and ambience
 * emitters, builds six LightingSettings through Lighting, and sets the opening skybox directly on
 * RenderSettings. Cubemaps are loaded by resource path, registered with Engine, and four of them
 * are written into underscore-named WeatherManager fields through SetField once the component
 * exists. Photo subjects are boxes tagged with a CameraSubject through Subject.
 */
using Flutter.Data;
using Flutter.Enums;
using Flutter.Managers;
using Flutter.Objects;
using Flutter.Objects.Custom;
using FMODUnity;
using UnityEngine;

namespace Flutter.Play
{
    /// <summary>MainScene's surroundings: where the player can teleport, the weather and light, and what can be photographed.</summary>
    public static partial class World
    {
        /// <summary>
        /// The layer is looked up once, by name, when the class initialises, and the rainbow and
        /// the waterfall share it; NameToLayer gives -1 if no layer has that name.
        /// </summary>
        private static readonly int WaterLayer = LayerMask.NameToLayer("Water");

        // The teleport targets, one a place (hidden quads on the "Pathways" layer that the teleport arc looks for).
        private static PathingManager BuildPathing()
        {
            var root = Kit.Obj("PathingManager");
            // Arguments after the location are position, then width and depth; the Camp quad is 6
            // × 6, centred at (0, 0, -1.5). The eight quads match the eight map locations in the
            // capybara Points table.
            PathingQuad(root, MapLocations.Camp, 0f, 0f, -1.5f, 6f, 6f);
            PathingQuad(root, MapLocations.WaterfallPath, 10f, 0f, 2f, 6f, 3f);
            PathingQuad(root, MapLocations.Waterfall, 19f, 0f, 3f, 5f, 5f);
            PathingQuad(root, MapLocations.CavePath, -10f, 0f, 2.5f, 6f, 3f);
            PathingQuad(root, MapLocations.CaveEntrance, -17f, 0f, 5f, 4f, 4f);
            PathingQuad(root, MapLocations.BigTreePath, 1.5f, 0.5f, 13f, 3f, 6f);
            PathingQuad(root, MapLocations.BigTree, 3.5f, 1.5f, 21f, 5f, 4f);
            PathingQuad(root, MapLocations.CapybaraHome, 7f, 0f, -8f, 5f, 5f);
            // The layer is set once, after every quad is already under root.
            Parts.SetLayer(root, LayerMask.NameToLayer("Pathways"));
            return root.With<PathingManager>();
        }

        private static void PathingQuad(GameObject root, MapLocations location, float x, float y, float z, float width, float depth)
        {
            // The name comes from the enum value, e.g. PathingQuadCamp.
            var go = root.Child("PathingQuad" + location, x, y, z);
            go.With<BoxCollider>(b =>
            {
                // At only 0.02 thick, the trigger is a flat target the arc can hit without
                // physically blocking anything.
                b.size = new Vector3(width, 0.02f, depth);
                b.isTrigger = true;
            });
            Look(go, "PathingQuad");
            go.With<PathingQuad>(q => q.MapLocation = location);
        }

        // The weather: sun, sky and ambient light for each time of day, glowing mushrooms, fireflies, lightning, sun rays,
        // dust, the rainbow of day 5 and the places that sound (the waterfall, the wind on the hill).
        private static WeatherManager BuildWeather()
        {
            var go = Kit.Obj("WeatherManager");
            var sun = go.Child("Directional Light").With<Light>(l =>
            {
                // This matches DaySettings' DirectionalLightColor (1, 0.95, 0.85), so the sun
                // starts in its daytime colour.
                l.color = new Color(1f, 0.95f, 0.85f);
                l.intensity = 1f;
            });
            sun.transform.localRotation = Quaternion.Euler(50f, -30f, 0f);

            var mushrooms = go.Child("Mushrooms");
            foreach (var at in new[] { new Vector3(-4.5f, 0f, 3f), new Vector3(-5f, 0f, 3.4f), new Vector3(-9f, 0f, 4.5f), new Vector3(-16f, 0f, 7.5f) })
            {
                var mushroom = mushrooms.Child("GlowingMushroom", at.x, at.y, at.z);
                // Emission starts black, so the mushrooms begin dark; sharedMaterial edits the
                // material asset itself rather than a per-renderer copy.
                Look(mushroom, "Mushroom").sharedMaterial.SetColor("_EmissionColor", Color.black);
                Box(mushroom, 0.3f, 0.25f, 0.3f, true);
                Subject(mushroom, CameraSubject.Mushroom);
            }
            // The manager is added after all four mushrooms are its children.
            mushrooms.With<MushroomEmissiveManager>();

            go.Child<ParticleSystem>("Fireflies", null, 0f, 1.5f, 2f);
            go.Child<ParticleSystem>("Lightning", null, 0f, 30f, 20f);
            go.Child<ParticleSystem>("Rays", null, 0f, 8f, 5f);
            go.Child<ParticleSystem>("Dust", null, 0f, 1.5f, 0f);

            var rainbow = go.Child("Rainbow", 26f, 10f, 14f);
            // An additive particle shader with tint alpha 0.4 lays a faint rainbow over the sky.
            Parts.Renderer<MeshRenderer>(rainbow, "Rainbow", "Particles/Additive").sharedMaterial.SetColor("_TintColor", new Color(1f, 1f, 1f, 0.4f));
            Box(rainbow, 20f, 10f, 1f, true);
            Subject(rainbow, CameraSubject.Rainbow);
            // The rainbow goes on the Water layer, like the waterfall photo subject.
            rainbow.layer = WaterLayer;

            var ambience = go.Child("AmbiencePoints");
            ambience.Child<StudioEventEmitter>("Waterfall", e => e.Event = "event:/AMB/AMB_waterfall", 24f, 1f, 6f);
            ambience.Child<StudioEventEmitter>("BigTreeWind", e => e.Event = "event:/AMB/amb_day_wind_deep", 4f, 6f, 22f);

            var skies = new[] { "Day", "Dusk", "Night", "StormDay", "StormNight", "CloudyNight" };
            // Each sky is registered under the same path it is loaded from: six in all, including
            // StormNight and CloudyNight.
            foreach (var sky in skies)
                Engine.RegisterResource("Skybox Textures/" + sky, Resources.Load<Cubemap>("Skybox Textures/" + sky));
            // Day settings are built first so their exposure can seed the skybox below; the same
            // object then becomes DaySettings.
            var day = Lighting(1.3f, new Color(0.55f, 0.7f, 0.9f), new Color(0.5f, 0.6f, 0.45f), new Color(0.3f, 0.3f, 0.2f),
                new Color(0.7f, 0.8f, 0.7f), 20f, 120f, new Color(1f, 0.95f, 0.85f));
            var skybox = Parts.Material("SkyboxBlended", "Skybox/Blended");
            skybox.SetTexture("_Skybox1", Resources.Load<Cubemap>("Skybox Textures/Day"));
            // Blend 0 shows _Skybox1, the Day cubemap, alone at exposure 1.3, so the scene opens
            // on the day sky.
            skybox.SetFloat("_Blend", 0f);
            skybox.SetFloat("_Exposure", day.SkyBoxExposure);
            RenderSettings.skybox = skybox;

            var weather = go.With<WeatherManager>(w =>
            {
                w.SunLight = sun;
                w.LightTransitionTime = 30f;
                w.DaySettings = day;
                // Exposure falls from 1.3 by day through 0.9 at dusk, 0.7 in storm, 0.4 at night
                // and 0.35 for cloudy nights to 0.3 for storm nights. Fog end drops in the same
                // order: 120, 90, 60, 40, 35, 30.
                w.DuskSettings = Lighting(0.9f, new Color(0.8f, 0.5f, 0.4f), new Color(0.6f, 0.4f, 0.35f), new Color(0.2f, 0.15f, 0.15f),
                    new Color(0.7f, 0.5f, 0.45f), 15f, 90f, new Color(1f, 0.6f, 0.4f));
                w.NightSettings = Lighting(0.4f, new Color(0.1f, 0.12f, 0.25f), new Color(0.08f, 0.1f, 0.18f), new Color(0.03f, 0.03f, 0.05f),
                    new Color(0.05f, 0.07f, 0.12f), 5f, 40f, new Color(0.3f, 0.35f, 0.6f));
                w.StormSettings = Lighting(0.7f, new Color(0.4f, 0.45f, 0.5f), new Color(0.35f, 0.4f, 0.4f), new Color(0.15f, 0.15f, 0.15f),
                    new Color(0.45f, 0.5f, 0.5f), 8f, 60f, new Color(0.6f, 0.65f, 0.7f));
                w.StormNightSettings = Lighting(0.3f, new Color(0.08f, 0.08f, 0.12f), new Color(0.06f, 0.06f, 0.1f), new Color(0.02f, 0.02f, 0.03f),
                    new Color(0.05f, 0.05f, 0.08f), 3f, 30f, new Color(0.2f, 0.2f, 0.35f));
                w.CloudyNightSettings = Lighting(0.35f, new Color(0.1f, 0.1f, 0.18f), new Color(0.08f, 0.08f, 0.14f), new Color(0.03f, 0.03f, 0.04f),
                    new Color(0.06f, 0.06f, 0.1f), 4f, 35f, new Color(0.25f, 0.28f, 0.45f));
            });
            // SetField acts on the component that With returned. The storm field gets the StormDay
            // sky, and no StormNight or CloudyNight cubemap is set here.
            SetField(weather, "_dayCubeMap", Resources.Load<Cubemap>("Skybox Textures/Day"));
            SetField(weather, "_duskCubeMap", Resources.Load<Cubemap>("Skybox Textures/Dusk"));
            SetField(weather, "_nightCubeMap", Resources.Load<Cubemap>("Skybox Textures/Night"));
            SetField(weather, "_stormCubeMap", Resources.Load<Cubemap>("Skybox Textures/StormDay"));
            return weather;
        }

        private static LightingSettings Lighting(float exposure, Color sky, Color equator, Color ground, Color fog, float fogStart, float fogEnd, Color sun)
        {
            // Only the arguments vary between presets; the skybox tint is white in each.
            return new LightingSettings
            {
                SkyBoxExposure = exposure,
                SkyBoxTint = Color.white,
                SkyColor = sky,
                EquatorColor = equator,
                GroundColor = ground,
                FogColor = fog,
                FogStartDistance = fogStart,
                FogEndDistance = fogEnd,
                DirectionalLightColor = sun,
            };
        }

        // Sun shafts through the canopy, shown by day.
        private static GodRayParticleManager BuildGodRays()
        {
            var root = Kit.Obj("GodRayParticleManager");
            // Three canopy gaps, each a child with its own ParticleSystem and
            // GodRayParticleObject; the manager is added after them.
            var gaps = new[] { new Vector3(2f, 8f, 4f), new Vector3(12f, 9f, 3f), new Vector3(-10f, 9f, 5f) };
            for (int i = 0; i < gaps.Length; i++)
            {
                var rays = root.Child(Numbered("GodRays", i), gaps[i].x, gaps[i].y, gaps[i].z);
                rays.With<ParticleSystem>();
                rays.With<GodRayParticleObject>();
            }
            return root.With<GodRayParticleManager>();
        }

        // What the to-do list asks to photograph, besides the animals, mushrooms, rainbow, campfire, clothes and passion flower.
        private static void BuildPhotoSubjects()
        {
            // The waterfall at (24, 0, 6) is on the Water layer, 2 short of the WaterfallCliff
            // repulsor at x 26.
            var waterfall = Kit.Obj("Waterfall", null, 24f, 0f, 6f);
            Box(waterfall, 3f, 8f, 1.5f, true);
            Subject(waterfall, CameraSubject.Waterfall);
            waterfall.layer = WaterLayer;

            // This follows the same Box-plus-Subject pattern as the waterfall above, without the
            // layer. The size is the full box extent, so the CapybaraTracks strip at (7, 0, -7),
            // near CapybaraHome1 at (8, 0, -9), is 2 long and 0.05 high.
            PhotoSubject("ColorfulBromeliad", CameraSubject.ColorfulBromeliad, -10f, 0.5f, 4f, new Vector3(0.4f, 0.4f, 0.4f));
            PhotoSubject("PurpleBromeliad", CameraSubject.PurpleBromeliad, 2.8f, 0.8f, 13f, new Vector3(0.4f, 0.4f, 0.4f));
            PhotoSubject("Orchid", CameraSubject.Orchid, 3.5f, 2.5f, 19.5f, new Vector3(0.3f, 0.3f, 0.3f));
            PhotoSubject("CapybaraTracks", CameraSubject.CapybaraTracks, 7f, 0f, -7f, new Vector3(0.4f, 0.05f, 2f));
        }

        private static void PhotoSubject(string name, CameraSubject subject, float x, float y, float z, Vector3 size)
        {
            var go = Kit.Obj(name, null, x, y, z);
            Box(go, size.x, size.y, size.z, true);
            Subject(go, subject);
        }
    }
}
