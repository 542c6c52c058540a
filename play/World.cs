using System;
using System.Reflection;
using Flutter.Characters.Butterfly;
using Flutter.Utilities;
using Flutter.Enums;
using UnityEngine;

namespace Flutter.Play
{
    /// <summary>
    /// MainScene's world: the camp around the origin, the paths (waterfall to the east, cave to the west, the big tree to
    /// the north, the capybaras' home to the south-east), the characters, the weather and the quests' objects, with the
    /// names, components and inspector fields that the game's scripts look up. The player starts at (0, 0, -3) facing north.
    /// Split by part: WorldCharacters, WorldCamp, WorldQuests, WorldEnvironment.
    /// </summary>
    public static partial class World
    {
        public static void Build(MainInstaller installer)
        {
            // First in the scene, as in the game's hierarchy: the scene context injects roots in order, and the quest
            // factory (injected with GameManager) reads the capybara's AI, made when the capybara is injected.
            installer.CapybaraRootInstance = BuildCapybara();
            installer.CapybaraRootInstance.transform.SetSiblingIndex(0);
            installer.ToucanRootInstance = BuildToucan();
            installer.ButterfliesRootNode = Kit.Obj("ButterfliesRoot").With<ButterfliesRoot>();
            installer.AttractionObjectsRootInstance = BuildAttractions();
            BuildButterflyBounds();

            installer.PathingManagerInstance = BuildPathing();
            installer.WeatherManagerInstance = BuildWeather();
            installer.GodRayParticleManagerInstance = BuildGodRays();
            BuildPhotoSubjects();

            // The ground (its top at y = 0): what falls comes to rest on it.
            Box(Kit.Obj("Ground", null, 0f, -1f, 0f), 400f, 1f, 400f).gameObject
                .With<Flutter.Objects.SoundCollisionObject>(s => s.ObjectMaterial = ObjectMaterial.Ground);

            var settings = installer.SceneSettingsInstance;
            if (settings == null)
            {
                settings = Kit.Obj("SceneSettings").With<SceneSettings>();
                installer.SceneSettingsInstance = settings;
            }
            var quests = Kit.Obj("QuestsRootNode");
            settings.QuestsRootNode = quests.transform;
            settings.MissionFireplaceBuilder = BuildFireplace();
            BuildFirePit();

            BuildDayScreens(quests);
            BuildCampsite(quests, installer);
            BuildTutorial(quests, settings);
            BuildDay2(quests);
            BuildDay3(quests);
            BuildDay4(quests);
            BuildDay5(quests);
        }

        // The end-of-day prompt (shown in front of the journal) and where the player wakes on the later days: at the tent
        // door, facing the fire.
        private static void BuildDayScreens(GameObject quests)
        {
            var screen = Parts.Canvas(quests, "EndOfDayScreen", 0.001f, 0f, 1.5f, 0f);
            Parts.Text(screen, "Header", "End of Day");
            screen.With<Flutter.UI.EndOfDayCanvas>();
            screen.SetActive(false);
            Place(quests, "PostDayOneStartPoint", -2.5f, 0f, 2.8f, 125f);
        }

        // ---- Helpers ----

        /// <summary>A new child at a position, turned about the vertical axis (degrees).</summary>
        private static GameObject Place(GameObject parent, string name, float x, float y, float z, float yaw = 0f)
        {
            var go = parent.Child(name, x, y, z);
            go.transform.localRotation = Quaternion.Euler(0f, yaw, 0f);
            return go;
        }

        private static BoxCollider Box(GameObject go, float x, float y, float z, bool trigger = false)
        {
            // Standing on its base: the box's centre is half its height up.
            return go.With<BoxCollider>(b =>
            {
                b.size = new Vector3(x, y, z);
                b.center = new Vector3(0f, y * 0.5f, 0f);
                b.isTrigger = trigger;
            });
        }

        private static MeshRenderer Look(GameObject go, string material)
        {
            return Parts.Renderer<MeshRenderer>(go, material);
        }

        /// <summary>A Rigidbody at rest (nothing here to rest on, so no gravity until it is picked up).</summary>
        private static Rigidbody Body(GameObject go, float mass = 1f, bool kinematic = false)
        {
            return go.With<Rigidbody>(r =>
            {
                r.mass = mass;
                r.useGravity = false;
                r.isKinematic = kinematic;
            });
        }

        /// <summary>A photo subject: what the camera's box casts find (triggers count).</summary>
        private static CameraTarget Subject(GameObject go, CameraSubject subject)
        {
            return go.With<CameraTarget>(t => t.Subject = subject);
        }

        /// <summary>An inspector field that the script keeps private ([SerializeField]), as the editor sets it.</summary>
        private static void SetField(object target, string field, object value)
        {
            var info = target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            if (info == null)
                throw new MissingFieldException(target.GetType().Name, field);
            info.SetValue(target, value);
        }

        /// <summary>
        /// A small plant-like mesh: a stem up to `height` with leaves spread around it. Deformable plants bend its
        /// vertices; mesh colliders take its bounds.
        /// </summary>
        private static Mesh PlantMesh(string name, float height, float spread)
        {
            const int leaves = 6;
            var vertices = new Vector3[2 + leaves * 2];
            var normals = new Vector3[vertices.Length];
            var triangles = new int[leaves * 6];
            vertices[0] = Vector3.zero;
            vertices[1] = new Vector3(0f, height, 0f);
            for (int i = 0; i < leaves; i++)
            {
                float angle = i * Mathf.PI * 2f / leaves;
                var direction = new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle));
                vertices[2 + i] = direction * spread * 0.3f + Vector3.up * height * 0.4f;
                vertices[2 + leaves + i] = direction * spread + Vector3.up * height * 0.8f;
                int next = (i + 1) % leaves;
                triangles[i * 6] = 0;
                triangles[i * 6 + 1] = 2 + i;
                triangles[i * 6 + 2] = 2 + next;
                triangles[i * 6 + 3] = 2 + i;
                triangles[i * 6 + 4] = 2 + leaves + i;
                triangles[i * 6 + 5] = 1;
            }
            for (int i = 0; i < vertices.Length; i++)
                normals[i] = (vertices[i] + Vector3.up).normalized;
            var mesh = new Mesh { name = name };
            mesh.vertices = vertices;
            mesh.normals = normals;
            mesh.triangles = triangles;
            return mesh;
        }
    }
}
