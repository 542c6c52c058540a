/*
 * Builds the quest scene objects under the quests root, one builder per day. Each builder makes a
 * named day root, with named quest roots and marker children under it. Shared helpers make the
 * repeated shapes: LogPath for a fallen trunk across a path, SpawnPoints for numbered markers
 * (returned so callers can add children), FlightPath for ordered points, Deformables for shakeable
 * plants, and BuildOrangeTree for the capybara's food. Only BuildTutorial writes into
 * SceneSettings, storing two quest roots' transforms. Many quest roots sit on spots set up
 * elsewhere in World, such as the Cramers88 quest at the waterfall puddle.
 */
using Flutter.Enums;
using Flutter.Interaction;
using Flutter.Objects;
using Flutter.Objects.Custom;
using Flutter.UI;
using UnityEngine;

namespace Flutter.Play
{
    /// <summary>
    /// The quests' objects under QuestsRootNode, by day (QuestFactory and the quest nodes find them by name): the first
    /// butterfly's flights around the camp, the fallen logs that block the paths, and for each butterfly quest where the
    /// butterfly waits (StartRestingSpot), what wakes it (Deformables, Detachables) and where more of its kind appear
    /// (SpawnPoints; a spawn point with one child flies there).
    /// </summary>
    public static partial class World
    {
        private static void BuildTutorial(GameObject quests, SceneSettings settings)
        {
            var tutorial = quests.Child("QuestTutorial");
            // The log lies at (6.5, 0, 1.5), on the way from the camp toward the WaterfallPath
            // quad at (10, 0, 2).
            LogPath(tutorial, "QuestWaterfallPathRoot", 6.5f, 1.5f, 90f);

            // This is the same spot as the RottingFruit_Nightfighter attraction at (-3.5, 0, 6.5).
            var nightFighter = tutorial.Child("QuestButterflyNightFighterUnlock", -3.5f, 0f, 6.5f);
            nightFighter.Child("StartRestingSpot", 0.3f, 1.8f, 0.5f);
            SpawnPoints(nightFighter, new Vector3(-1.5f, 1.5f, -1f), new Vector3(1.5f, 2f, 1f));

            // The first butterfly lands on the journal, then the camera bag on the table, then the stump by the tent.
            var first = tutorial.Child("QuestFirstButterflyRoot");
            // The transform is stored on settings; the Dido root below is the only other quest
            // root stored this way.
            settings.QuestFirstButterflyRoot = first.transform;
            first.Child("TableAttachPoint", 1.5f, 0.76f, 0.7f);
            first.Child("StumpAttachPoint", -1.2f, 0.45f, 1.6f);
            var camera = Place(first, "Camera", 1.9f, 0.76f, 0.6f, 200f);
            Box(camera, 0.15f, 0.1f, 0.1f);
            camera.With<CameraModel>();
            var stick = Place(first, "InspectStick", 0.8f, 0f, -0.8f);
            Box(stick, 0.15f, 1.2f, 0.15f);
            stick.Child("BeamPosition", 0f, 1.1f, 0f);
            stick.Child("HintPosition", 0f, 1.5f, 0f);
            stick.With<InspectStickSceneObject>();
            var shoes = Place(first, "Shoes", 0f, 0f, -1.4f);
            Box(shoes, 0.35f, 0.15f, 0.3f);
            shoes.Child<ParticleSystem>("Particle System", null, 0f, 0.1f, 0f);
            shoes.With<Boots>();
            // FlightPath0 comes in from (6, 3, 9) and ends at (0.8, 1.4, -1.6), near the
            // InspectStick at (0.8, 0, -0.8).
            FlightPath(first, "FlightPath0", new Vector3(6f, 3f, 9f), new Vector3(4f, 2.5f, 5f), new Vector3(2f, 2f, 1f), new Vector3(0.8f, 1.4f, -1.6f));
            // FlightPath1 ends at (1.5, 1.1, 0.7), 0.34 above TableAttachPoint, and FlightPath2
            // starts from that same point, so the legs join. FlightPath2 then ends at (-1.2, 0.8,
            // 1.6), 0.35 above StumpAttachPoint.
            FlightPath(first, "FlightPath1", new Vector3(0.6f, 1.2f, -2f), new Vector3(1.2f, 1.6f, -0.5f), new Vector3(1.5f, 1.1f, 0.7f));
            FlightPath(first, "FlightPath2", new Vector3(1.5f, 1.1f, 0.7f), new Vector3(0.5f, 1.8f, 3f), new Vector3(-1.2f, 0.8f, 1.6f));
            SpawnPoints(first, new Vector3(4.5f, 1.5f, 6f), new Vector3(-2.5f, 2f, 5.5f));

            // The Dido longwing hides in the plants by the waterfall and flies to the passion flower.
            var dido = tutorial.Child("QuestSecondButterflyRoot", 17f, 0f, 4.5f);
            settings.QuestSecondButterflyRoot = dido.transform;
            Deformables(dido, new Vector3(-1f, 0f, 0f), new Vector3(1f, 0f, -0.5f));
            // The spawn points share the two plants' x and z and stand 1 and 1.2 above them.
            var toFlower = SpawnPoints(dido, new Vector3(-1f, 1f, 0f), new Vector3(1f, 1.2f, -0.5f));
            // With positions local to each parent, FlyTo lands at (17, 1.4, 6): the root's (17, 0,
            // 4.5), plus SpawnPoint0's (-1, 1, 0), plus (1, 0.4, 1.5). That is just above the
            // PassionFlower attraction at (17, 0.8, 6).
            toFlower[0].Child("FlyTo", 1f, 0.4f, 1.5f);
        }

        private static void BuildDay2(GameObject quests)
        {
            var day = quests.Child("QuestDay2Root");
            // The log lies at (-7, 0, 2.5), turned -90°, between the camp and the CavePath quad at
            // (-10, 0, 2.5).
            LogPath(day, "QuestCavePathRoot", -7f, 2.5f, -90f);

            var saffron = day.Child("QuestSaffronPlayboyRoot", -14f, 0f, 5.5f);
            var detachables = saffron.Child("Detachables");
            for (int i = 0; i < 2; i++)
            {
                // The two bromeliads sit at local (0, 1.4, 0) and (0.8, 1.4, 0.3); the spawn
                // points below share their x and z, 0.2 and 0.4 higher.
                var flower = detachables.Child(Numbered("HangingBromeliad", i), i * 0.8f, 1.4f, i * 0.3f);
                Body(flower, 0.3f);
                Box(flower, 0.25f, 0.3f, 0.25f);
                // Like the oranges, they start attached.
                flower.With<DragableObject>(d => d.IsAttached = true);
            }
            SpawnPoints(saffron, new Vector3(0f, 1.6f, 0f), new Vector3(0.8f, 1.8f, 0.3f));

            // The owl root at (-17, 0, 7) lies by the CaveEntrance quad at (-17, 0, 5).
            var owl = day.Child("QuestBrazillianOwlRoot", -17f, 0f, 7f);
            owl.Child("StartRestingSpot", 0f, 1.5f, 0.5f);
            owl.Child("FlyToAfterObservedPoint", 2f, 1.5f, -2f);
            SpawnPoints(owl, new Vector3(1f, 1.2f, -1f));

            // The lantern's start marker is 0.45 up from its root, made in one chained expression.
            day.Child("QuestSecondNightLanternRoot", 1.5f, 0f, -0.5f).Child("LanternStartPosition", 0f, 0.45f, 0f);

            // The root shares its x and z with the LanternGlow attraction at (-0.8, 2, 3.2).
            var pinkBullseye = day.Child("QuestPinkBullseyeRoot", -0.8f, 0f, 3.2f);
            pinkBullseye.Child("StartRestingSpot", 0.15f, 1.85f, 0.1f);
            SpawnPoints(pinkBullseye, new Vector3(1f, 1.8f, -1.5f));
        }

        private static void BuildDay3(GameObject quests)
        {
            var day = quests.Child("QuestDay3Root");

            var queen = day.Child("QuestQueenSwallowtailRoot", 11f, 0f, 5f);
            // FavouriteSpot is a child of StartRestingSpot at zero offset, so it has the same
            // position and moves with it.
            queen.Child("StartRestingSpot", 0f, 1.2f, 0.5f).Child("FavouriteSpot", 0f, 0f, 0f);
            queen.Child("StartMaleRestingSpot", 1f, 1.5f, -0.5f);
            SpawnPoints(queen, new Vector3(-1f, 1.5f, 1f), new Vector3(1.5f, 2f, 0f));

            // This marker stands 1.5 in x and 1 in z from the orange tree root at (-13, 0, 4.5),
            // turned 90°.
            Place(day, "CapybaraHungryAtCave", -14.5f, 0f, 3.5f, 90f);
            // BuildOrangeTree makes its own root with Kit.Obj, so the tree is not placed under
            // this day root.
            BuildOrangeTree();

            var cramers = day.Child("QuestCramers88Root", 19f, 0f, 2f);
            // The resting spot sits only 0.05 up, at (19.3, 0.05, 1.8), next to the
            // WaterfallPuddle attraction at (19.5, 0, 1.5).
            cramers.Child("StartRestingSpot", 0.3f, 0.05f, -0.2f);
            SpawnPoints(cramers, new Vector3(-1f, 1f, 1f), new Vector3(1f, 1.2f, -1f));

            // With yaw 0, this log at (1.5, 0, 10) lies on the way to the BigTreePath quad at
            // (1.5, 0.5, 13).
            LogPath(day, "QuestBigTreePathRoot", 1.5f, 10f, 0f);

            // The horned devils court around an invisible attraction up in the big tree.
            var devils = day.Child("QuestHornedDevilRoot", 4f, 0f, 20f);
            var invisible = devils.Child("InvisibleAttractionObject_HornedDevil", 0f, 3f, 1f);
            // Unlike Attraction's, this collider is a trigger, and no CenterOfMassOffset is set
            // below.
            invisible.With<MeshCollider>(c =>
            {
                c.sharedMesh = PlantMesh("HornedDevilAttraction", 0.6f, 0.6f);
                c.isTrigger = true;
            });
            // The ring of six points sits 0.5 up with radius 0.3, against Attraction's fixed 0.2.
            LandingPoints(invisible, 0.5f, 0.3f);
            invisible.With<AttractionObject>(a =>
            {
                a.AttractionName = "HornedDevil";
                a.HoverTime = 2f;
                a.GiveUpTime = 20f;
            });
            devils.Child("StartMaleSpot", -1f, 2f, 0f);
            devils.Child("StartFemaleSpot", 1f, 2.5f, 0.5f);
            devils.Child("StartRestingSpot", 0f, 3f, 1.2f);
            SpawnPoints(devils, new Vector3(-1.5f, 2f, -1f));
        }

        private static void BuildDay4(GameObject quests)
        {
            var day = quests.Child("QuestDay4Root");

            var leafwing = day.Child("QuestLeafwingRoot", 2f, 0f, 14f);
            leafwing.Child("StartRestingSpot", 0.4f, 1f, 0f);
            SpawnPoints(leafwing, new Vector3(-1f, 1.5f, 1f));

            var sulphur = day.Child("QuestSulphurRoot", 12f, 0f, 0f);
            // The spawn points below share these x and z values and stand 1 and 1.2 above the
            // plants.
            Deformables(sulphur, new Vector3(-0.8f, 0f, 0.5f), new Vector3(0.8f, 0f, -0.5f));
            SpawnPoints(sulphur, new Vector3(-0.8f, 1f, 0.5f), new Vector3(0.8f, 1.2f, -0.5f));

            var bullseye = day.Child("QuestBullseyeRoot", 1f, 0f, 3.5f);
            bullseye.Child("StartRestingSpot", 0f, 1.6f, 0f);
            SpawnPoints(bullseye, new Vector3(-1f, 1.5f, -1f));
        }

        private static void BuildDay5(GameObject quests)
        {
            var day = quests.Child("QuestDay5Root");

            // The nest at the capybaras' home, where the babies sleep.
            var nest = Place(day, "NestAnimation", 9.5f, 0f, -11.3f, 30f);
            Box(nest, 1.2f, 0.6f, 1.2f);
            nest.With<Animator>(a => GearAnimations(a, "Nest"));
            nest.With<CampingGear>();

            // The green-banded moth rests above a liana: pulled down, it breaks away and the moth is seen.
            var greenBanded = day.Child("GreenBandedMothRoot", -3f, 0f, 12f);
            var vine = greenBanded.Child("VineRoot");
            Rigidbody above = null;
            for (int i = 1; i <= 3; i++)
            {
                // Pieces hang at y 3.5, 2.5 and 1.5, each turned a further 40° about y; i starts
                // at 1, so Liana_top1 is the highest.
                var piece = vine.Child("Liana_top" + i, 0f, 4.5f - i, 0f);
                piece.transform.localRotation = Quaternion.Euler(4f, i * 40f, 0f);
                var body = piece.With<Rigidbody>(r => r.mass = 0.3f);
                piece.With<CapsuleCollider>(c =>
                {
                    c.radius = 0.03f;
                    c.height = 1f;
                });
                var hangsFrom = above;
                // For the first piece, hangsFrom is null, and a joint with no connected body is
                // anchored to the world, so the chain hangs from a fixed point.
                piece.With<ConfigurableJoint>(j => j.connectedBody = hangsFrom);
                // Only the top piece, the one fixed to the world, can break away.
                if (i == 1)
                    piece.With<BreakableJointObject>();
                piece.With<DragableObject>();
                // The next, lower piece joins to this body.
                above = body;
            }
            // The spot at 4.2 lies above the top piece at 3.5.
            greenBanded.Child("StartRestingSpot", 0.2f, 4.2f, 0.2f);
            SpawnPoints(greenBanded, new Vector3(1f, 3f, -1f));

            var morpho = day.Child("QuestSunsetMorphoRoot", -5f, 0f, 9f);
            Deformables(morpho, new Vector3(-0.8f, 0f, 0f), new Vector3(0.8f, 0f, 0.4f));
            SpawnPoints(morpho, new Vector3(-0.8f, 1.2f, 0f), new Vector3(0.8f, 1.4f, 0.4f));
            // The marker lands at (-1.5, 0, 5.8), the root's (-5, 0, 9) plus (3.5, 0, -3.2), near
            // the CampsiteTent point at (-1.5, 0, 5.5).
            Place(morpho, "CapybaraTentPosition", 3.5f, 0f, -3.2f, 180f);

            var whiteWitch = day.Child("QuestWhiteWitchRoot", 0.5f, 0f, 1.5f);
            whiteWitch.Child("StartRestingSpot", 0f, 1.2f, 0f);
            SpawnPoints(whiteWitch, new Vector3(-1f, 1.5f, 1f));
        }

        // The orange tree by the cave: oranges hang on it until pulled off; the knife cuts them; the capybara eats them.
        private static void BuildOrangeTree()
        {
            var tree = Kit.Obj("OrangeTree", null, -13f, 0f, 4.5f);
            for (int i = 0; i < 3; i++)
            {
                // The angles step by 2.1 rad, about 120°, putting the three oranges nearly evenly
                // round a 0.5 ring. Orange 0 is at (0.5, 1.6, 0), orange 1 at (-0.25, 1.75, 0.43)
                // and orange 2 at (-0.25, 1.9, -0.44).
                float angle = i * 2.1f;
                var orange = tree.Child(Numbered("Orange", i), Mathf.Cos(angle) * 0.5f, 1.6f + i * 0.15f, Mathf.Sin(angle) * 0.5f);
                Body(orange, 0.2f);
                orange.With<SphereCollider>(s => s.radius = 0.05f);
                orange.With<DragableObject>(d => d.IsAttached = true);
                orange.With<ReturnableObject>(r =>
                {
                    r.ReturnIfNotPlaced = true;
                    r.MaxDistanceBeforeReturning = 20f;
                });
                // Each orange is its own slicer target, taking objects named Knife with a 90° z
                // attach rotation.
                orange.With<OrangeSlicer>(s =>
                {
                    s.AcceptedObjectNames.Add("Knife");
                    s.AttachRotationVector = new Vector3(0f, 0f, 90f);
                });
                orange.With<SoundCollisionObject>(s => s.ObjectMaterial = ObjectMaterial.Fruit);
            }
        }

        // A fallen tree across a path (running towards `yaw`), held up in the vines until the quest drops it; dragged
        // aside to its target position, the path opens.
        private static void LogPath(GameObject parent, string name, float x, float z, float yaw)
        {
            // Yaw turns the whole root, so every offset below runs along the path's own axes.
            var root = Place(parent, name, x, 0f, z, yaw);
            var trunk = root.Child("TreeTrunk", 0f, 0.3f, 0f);
            // Rolling 90° about z lays the capsule, whose height runs along local y by default,
            // flat along local x. At 4 long with radius 0.3, centred 0.3 up, it rests on the
            // ground.
            trunk.transform.localRotation = Quaternion.Euler(0f, 0f, 90f);
            // At 20 the trunk is four times the prop's mass of 5.
            Body(trunk, 20f);
            trunk.With<CapsuleCollider>(c =>
            {
                c.radius = 0.3f;
                c.height = 4f;
            });
            trunk.With<DragableObject>();
            trunk.With<SoundCollisionObject>(s => s.ObjectMaterial = ObjectMaterial.Wood);

            // The prop leans 60° at the trunk's -x end.
            var prop = root.Child("TreeTrunkProp", -2.2f, 0.5f, 0.3f);
            prop.transform.localRotation = Quaternion.Euler(0f, 0f, 60f);
            Body(prop, 5f);
            prop.With<BoxCollider>(b => b.size = new Vector3(0.3f, 1.2f, 0.3f));

            root.Child("TrunkVines", 0f, 2.8f, 0f);
            root.Child<ParticleSystem>("Dust_cloud", null, 0f, 0.2f, 0f);
            // The trunk's target is 3 along local x, clear of the path, and turned 90° about x.
            root.Child("TreeTrunkTargetPosition", 3f, 0.3f, 0.5f).transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
            root.Child("TreeTrunkPropTargetPosition", -2.8f, 0.2f, 0.8f).transform.localRotation = Quaternion.Euler(0f, 0f, 90f);
        }

        /// <summary>A flight path: its first child is where the flight starts.</summary>
        private static void FlightPath(GameObject parent, string name, params Vector3[] points)
        {
            var path = parent.Child(name);
            // Children are named Point0, Point1… in argument order.
            for (int i = 0; i < points.Length; i++)
                path.Child("Point" + i, points[i].x, points[i].y, points[i].z);
        }

        /// <summary>
        /// Markers come back in argument order so callers can hang children on one, as the Dido
        /// quest does with index 0. With no points, an empty SpawnPoints parent is still made and
        /// an empty array returned.
        /// </summary>
        private static GameObject[] SpawnPoints(GameObject parent, params Vector3[] points)
        {
            var spawnPoints = parent.Child("SpawnPoints");
            var result = new GameObject[points.Length];
            for (int i = 0; i < points.Length; i++)
                result[i] = spawnPoints.Child("SpawnPoint" + i, points[i].x, points[i].y, points[i].z);
            return result;
        }

        // Plants that bend when dragged and shake out a butterfly at full bend.
        private static void Deformables(GameObject parent, params Vector3[] at)
        {
            var deformables = parent.Child("Deformables");
            // One mesh is built per call and shared by every plant in it through sharedMesh.
            var mesh = PlantMesh("ShakeablePlant", 1.4f, 0.7f);
            for (int i = 0; i < at.Length; i++)
            {
                var plant = deformables.Child(Numbered("ShakeablePlant", i), at[i].x, at[i].y, at[i].z);
                plant.With<MeshFilter>(f => f.sharedMesh = mesh);
                // This comes after the MeshFilter has its mesh, because a MeshCollider added to an
                // object takes its MeshFilter's mesh; no mesh is set on the collider here.
                plant.With<MeshCollider>();
                Body(plant, 1f, true);
                // The shake particles sit 1.1 up, under the 1.4 plant height passed to PlantMesh.
                plant.Child<ParticleSystem>("ShakeParticles", null, 0f, 1.1f, 0f);
                plant.With<DeformableObject>(d =>
                {
                    d.IsAttached = true;
                    d.Shake = true;
                    d.EnableShakeEvents = true;
                    // The plant bends up to 45° and springs back over 1 s.
                    d.MaxDeformationAngle = 45f;
                    d.RevertTime = 1f;
                });
            }
        }
    }
}
