/*
 * Builds the scene's capybaras, toucan, butterfly attractions and butterfly bounds as GameObject
 * hierarchies. Each builder starts from a root made by Kit.Obj and hangs children and components
 * under it through Child and With. BuildCapybara first turns the Points table into named
 * PointOfInterestLocation markers, then places the adult and both babies at positions read back
 * from the same table through PointAt, so editing an entry moves both the marker and any animal
 * started on it. Adult and babies share one Capybara routine and one CapybaraAnimations setup,
 * scaled by a single size factor. PlantMesh and LandingPoints serve the attractions here and the
 * invisible horned-devil attraction in WorldQuests.
 */
using System.Linq;
using Flutter.AI;
using Flutter.Characters.Capybara;
using Flutter.Characters.Toucan;
using Flutter.Enums;
using Flutter.Objects;
using Flutter.Objects.Custom;
using UnityEngine;
using UnityEngine.AI;

namespace Flutter.Play
{
    /// <summary>MainScene's animals and what draws and bounds the butterflies.</summary>
    public static partial class World
    {
        // The capybara's food: oranges from the tree by the cave, whole or cut in half.
        private static readonly string[] Food = { "Orange", "HalfOrange" };

        // Where the capybaras walk or warp to: (point, its map location, picked when wandering at random, position, facing).
        private static readonly (PointsOfInterest poi, MapLocations location, bool random, Vector3 at, float yaw)[] Points =
        {
            (PointsOfInterest.CampsiteTent, MapLocations.Camp, false, new Vector3(-1.5f, 0f, 5.5f), 180f),
            (PointsOfInterest.CampsiteTentHiding, MapLocations.Camp, false, new Vector3(-3.8f, 0f, 5.6f), 90f),
            (PointsOfInterest.CampsiteTentBaby1, MapLocations.Camp, false, new Vector3(-1f, 0f, 6.2f), 180f),
            (PointsOfInterest.CampsiteTentBaby2, MapLocations.Camp, false, new Vector3(-2f, 0f, 6.4f), 180f),
            (PointsOfInterest.CampsiteLantern, MapLocations.Camp, false, new Vector3(-0.4f, 0f, 2.4f), 200f),
            (PointsOfInterest.CampsiteCavePath, MapLocations.CavePath, true, new Vector3(-6f, 0f, 2f), 90f),
            (PointsOfInterest.CampsiteBigTreePath, MapLocations.BigTreePath, true, new Vector3(1f, 0.3f, 8f), 180f),
            (PointsOfInterest.CapybaraHome1, MapLocations.CapybaraHome, true, new Vector3(8f, 0f, -9f), 300f),
            (PointsOfInterest.CapybaraNest, MapLocations.CapybaraHome, false, new Vector3(9.5f, 0f, -11f), 320f),
            (PointsOfInterest.CapybaraBaby1Start, MapLocations.CapybaraHome, false, new Vector3(9f, 0f, -11.6f), 0f),
            (PointsOfInterest.CapybaraBaby2Start, MapLocations.CapybaraHome, false, new Vector3(10.1f, 0f, -11.2f), 270f),
            (PointsOfInterest.BigTreeOverlook, MapLocations.BigTree, true, new Vector3(5f, 2f, 23f), 160f),
            (PointsOfInterest.BigTreeRest, MapLocations.BigTree, false, new Vector3(2.5f, 1.5f, 20f), 200f),
            (PointsOfInterest.WaterfallPuddle, MapLocations.Waterfall, true, new Vector3(19f, 0f, 2f), 60f),
            (PointsOfInterest.QuestDay1Sleeping, MapLocations.WaterfallPath, false, new Vector3(10f, 0f, 3.5f), 250f),
            (PointsOfInterest.QuestDay1Runaway, MapLocations.Waterfall, false, new Vector3(15f, 0f, -3f), 120f),
            (PointsOfInterest.QuestDay4Runaway, MapLocations.CaveEntrance, false, new Vector3(-17f, 0f, 4f), 270f),
        };

        // The capybara and her two babies (unlocked on day 5), with the places they go to. The adult sleeps at the big
        // tree until day 1 wakes her.
        private static CapybaraRoot BuildCapybara()
        {
            var root = Kit.Obj("CapybaraRoot");
            var points = root.Child("PointsOfInterest");
            foreach (var p in Points)
            {
                // Each marker is named after its enum value, e.g. "CampsiteTent", and takes its
                // position and yaw straight from the table row.
                var place = Place(points, p.poi.ToString(), p.at.x, p.at.y, p.at.z, p.yaw);
                place.With<PointOfInterestLocation>(l =>
                {
                    l.InterestDetail = p.poi;
                    l.MapLocation = p.location;
                    l.AllowRandom = p.random;
                });
            }

            // The adult starts on the BigTreeOverlook row at (5, 2, 23) with the baby flag false,
            // so Capybara uses size factor 1.
            Capybara(root, "CapybaraController", PointAt(PointsOfInterest.BigTreeOverlook), false, CameraSubject.Capybara);
            // The babies get their own parent under the root, and both register the same Babies
            // camera subject.
            var babies = root.Child("CapybaraBabies");
            Capybara(babies, "CapybaraBaby1", PointAt(PointsOfInterest.CapybaraBaby1Start), true, CameraSubject.Babies);
            Capybara(babies, "CapybaraBaby2", PointAt(PointsOfInterest.CapybaraBaby2Start), true, CameraSubject.Babies);
            return root.With<CapybaraRoot>();
        }

        /// <summary>
        /// LINQ First scans the table in order and returns the first match's position; if the poi
        /// is absent it throws InvalidOperationException, so a missing row stops the build rather
        /// than placing an animal at the origin.
        /// </summary>
        private static Vector3 PointAt(PointsOfInterest poi) => Points.First(p => p.poi == poi).at;

        private static void Capybara(GameObject parent, string name, Vector3 at, bool baby, CameraSubject subject)
        {
            // One factor scales collider and food point together: a baby (0.5) gets a 0.3 × 0.35 ×
            // 0.6 box centred at y 0.175 and an attach delta of (0, 0.15, 0.325), against 0.6 ×
            // 0.7 × 1.2, y 0.35 and (0, 0.3, 0.65) for the adult.
            float size = baby ? 0.5f : 1f;
            var go = parent.Child(name, at.x, at.y, at.z);
            // Speed is 1 for adult and baby; the size factor does not change it.
            go.With<NavMeshAgent>(a => a.speed = 1f);
            go.With<BoxCollider>(b =>
            {
                b.size = new Vector3(0.6f, 0.7f, 1.2f) * size;
                // The centre is half the box height, so the box's base sits at the object's
                // origin, on the ground.
                b.center = new Vector3(0f, 0.35f * size, 0f);
            });
            go.With<CapybaraClickTarget>();
            go.With<CapybaraDropTarget>(d =>
            {
                d.AcceptedObjectNames.AddRange(Food);
                d.AttachPointDelta = new Vector3(0f, 0.3f, 0.65f) * size;
                d.AttachRotationVector = new Vector3(0f, 90f, 0f);
            });
            Subject(go, subject);
            go.With<CapybaraController>(c =>
            {
                c.IsBaby = baby;
                c.FocusTimer = 2f;
            });
            // The Animator goes on the model child, not on the object holding CapybaraController,
            // and both models get the same state table.
            var model = go.Child(baby ? "CapybaraBaby Animation" : "CapybaraAnimation");
            model.With<Animator>(CapybaraAnimations);
        }

        // The base postures that CapybaraPostureHandler waits for (by full path), the triggers that lead to them, and the
        // walking, sleeping, hungry (offered food) and eating states between them. Idles (Look, Groom, Shake…) play
        // within a posture.
        // Petting sets Pet1State-Pet3State at once: a stage let go of (StillPetting false) takes its own trigger back to
        // sitting; petting on through the stages, the third takes Pet3State into sleep.
        private static void CapybaraAnimations(Animator animator)
        {
            // The end states are named by appending "End", so Base Layer.Capybara_Pet1 leads to
            // Base Layer.Capybara_Pet1End; renaming a stage renames its end state too.
            string[] pet = { "Base Layer.Capybara_Pet1", "Base Layer.Capybara_Pet2", "Base Layer.Capybara_Pet3" };
            const string stand = "Base Layer.Capybara_Idle_Stand";
            const string sit = "Base Layer.Capybara_Idle_Sit";
            const string lie = "Base Layer.Capybara_Idle_Lie";
            const string walk = "Base Layer.Capybara_Walk";
            const string sleep = "Base Layer.Capybara_Sleep";
            const string hungry = "Base Layer.Capybara_Hungry";
            const string eat = "Base Layer.Capybara_Eat";
            const string offered = "Base Layer.Capybara_OfferFood";
            // Sitting is the default state; rows read (from, trigger, to), with "*" rows having no
            // single source state. Reboot, Stand and both Afraid triggers all lead to standing.
            // Hungry is reached only from standing and OfferFood only from hungry, and Sleep only
            // from lying or the third pet stage.
            animator.SetStateTable(sit,
                ("*", "Reboot", stand),
                ("*", "Stand", stand),
                ("*", "Sit", sit),
                ("*", "Laydown", lie),
                ("*", "Afraid", stand),
                ("*", "Afraid2", stand),
                (stand, "Walk", walk),
                (lie, "Sleep", sleep),
                (stand, "Hungry", hungry),
                (hungry, "Eat", eat),
                (hungry, "OfferFood", offered),
                (offered, "Hungry", hungry),
                (offered, "Eat", eat),
                (eat, "EatEnd", stand),
                (sit, "StrokeStart", pet[0]),
                (pet[0], "StillPetting=false", pet[0] + "End"),
                (pet[0] + "End", "Pet1State", sit),
                (pet[0], null, pet[1]),
                (pet[1], "StillPetting=false", pet[1] + "End"),
                (pet[1] + "End", "Pet2State", sit),
                (pet[1], null, pet[2]),
                (pet[2], "Pet3State", sleep));
            // Eating lasts 3 s and the first two pet stages 2 s each; the onward rows from those
            // two stages carry a null trigger, and the third stage gets no length here.
            animator.SetStateLength(eat, 3f);
            animator.SetStateLength(pet[0], 2f);
            animator.SetStateLength(pet[1], 2f);
        }

        // The toucan on its branch by the tent: shown on days 1-3 and 5.
        private static ToucanRoot BuildToucan()
        {
            // The root is placed up at (-5, 2.2, 7), and only the controller child is turned (150°
            // about y), so the root keeps world orientation.
            var root = Kit.Obj("ToucanRoot", null, -5f, 2.2f, 7f);
            var go = root.Child("ToucanController");
            go.transform.localRotation = Quaternion.Euler(0f, 150f, 0f);
            go.With<BoxCollider>(b =>
            {
                b.size = new Vector3(0.25f, 0.4f, 0.5f);
                // As with the capybara, the centre is half the 0.4 height, so the box's base rests
                // at the perch point.
                b.center = new Vector3(0f, 0.2f, 0f);
            });
            go.With<ToucanClickTarget>();
            // The 2 s focus timer matches the capybaras'.
            go.With<ToucanController>(c => c.FocusTimer = 2f);
            var model = go.Child("ToucanAnimations");
            // Three states, each entered by its own trigger from any state, with sitting as the
            // default.
            model.With<Animator>(a => a.SetStateTable("Base Layer.Toucan_Sit",
                ("*", "Stand", "Base Layer.Toucan_Stand"),
                ("*", "Sit", "Base Layer.Toucan_Sit"),
                ("*", "Sleep", "Base Layer.Toucan_Sleep")));
            return root.With<ToucanRoot>();
        }

        // What the butterflies fly to and land on, by the names in their data (Attractions) and the quests'.
        private static AttractionObjectsRoot BuildAttractions()
        {
            var root = Kit.Obj("AttractionObjectsRoot");
            // The second argument is the attraction type and the first names the object, so
            // several objects share a type: two Flower, two Fruit and two Light.
            Attraction(root, "FlowerBush", "Flower", -4f, 0f, 1f, 0.8f);
            Attraction(root, "HeliconiaFlowers", "Flower", 11f, 0f, 5.5f, 1.2f);
            Attraction(root, "FallenFruit", "Fruit", 7f, 0f, -8f, 0.4f);
            Attraction(root, "FruitPile", "Fruit", -12.5f, 0f, 3.5f, 0.4f);
            Attraction(root, "WaterfallPuddle", "Puddle", 19.5f, 0f, 1.5f, 0.1f);
            Attraction(root, "CampfireGlow", "Light", 0f, 0.5f, 1f, 0.6f);
            Attraction(root, "LanternGlow", "Light", -0.8f, 2f, 3.2f, 0.3f);
            // This sits at (-3.5, 0, 6.5), the same spot as QuestButterflyNightFighterUnlock in
            // WorldQuests.
            Attraction(root, "RottingFruit_Nightfighter", "Nightfighter", -3.5f, 0f, 6.5f, 0.4f);
            // The PassionFlower at (17, 0.8, 6) is where the Dido quest's FlyTo point ends up, 0.6
            // above it.
            var passion = Attraction(root, "PassionFlower", "DidoAttraction", 17f, 0.8f, 6f, 0.6f);
            // Attraction returns the component, so its gameObject is what registers as the camera
            // subject; no other attraction here registers one.
            Subject(passion.gameObject, CameraSubject.PassionFlower);
            return root.With<AttractionObjectsRoot>();
        }

        /// <summary>An attraction object: a mesh collider around the plant and landing points on top (more than the four
        /// butterflies it takes at once).</summary>
        private static AttractionObject Attraction(GameObject parent, string name, string attraction, float x, float y, float z, float height)
        {
            var go = parent.Child(name, x, y, z);
            go.With<MeshCollider>(c => c.sharedMesh = PlantMesh(name, height, 0.4f));
            // The landing ring is placed at the same height that was passed to PlantMesh, with a
            // fixed 0.2 radius.
            LandingPoints(go, height, 0.2f);
            return go.With<AttractionObject>(a =>
            {
                a.AttractionName = attraction;
                // The offset is half the height: 0.6 for HeliconiaFlowers' 1.2, 0.05 for the
                // puddle's 0.1.
                a.CenterOfMassOffset = new Vector3(0f, height * 0.5f, 0f);
                a.HoverTime = 2f;
                // Every attraction built here gives up after 30 s; the horned devils' invisible
                // attraction in WorldQuests uses 20 with the same 2 s hover.
                a.GiveUpTime = 30f;
            });
        }

        private static void LandingPoints(GameObject attraction, float height, float radius)
        {
            for (int i = 0; i < 6; i++)
            {
                // Six points 60° (π/3) apart: with radius 0.2, point 0 is at (0.2, h, 0), point 1
                // at (0.1, h, 0.173) and point 3 at (-0.2, h, 0).
                float angle = i * Mathf.PI / 3f;
                attraction.Child(Numbered("LandingPoint", i), Mathf.Cos(angle) * radius, height, Mathf.Sin(angle) * radius);
            }
        }

        // The butterflies turn back at the edge of the valley; the waterfall's cliff bounces them off.
        private static void BuildButterflyBounds()
        {
            var bounds = Kit.Obj("ButterflyBounds", null, 2f, -5f, 5f);
            // With the root at (2, -5, 5) and the centre raised 15, the 70 × 30 × 60 trigger spans
            // x -33 to 37, y -5 to 25 and z -25 to 35. That takes in the cave entrance at x -17,
            // the big tree at z 23 and the cliff at x 26.
            bounds.With<BoxCollider>(b =>
            {
                b.size = new Vector3(70f, 30f, 60f);
                b.center = new Vector3(0f, 15f, 0f);
                b.isTrigger = true;
            });
            // Seventeen species names.
            bounds.With<ButterflyBounds>(b => b.ContainedButterflies.AddRange(new[]
            {
                "BlueMorpho", "DidoLongwing", "Nightfighter", "SaffronPlayboy", "BrazilianOwl", "PinkBullseye", "QueenFemale",
                "QueenMale", "Cramers88", "FemaleDevil", "MaleDevil", "Leafwing", "Sulphur", "BullseyeMoth", "GreenBanded",
                "SunsetMorpho", "WhiteWitch",
            }));

            // The cliff stands at (26, 0, 6), 2 past the Waterfall photo subject at (24, 0, 6), as
            // a 2 × 12 × 14 box made without the extra true argument the photo subjects pass to
            // Box.
            var cliff = Kit.Obj("WaterfallCliff", null, 26f, 0f, 6f);
            Box(cliff, 2f, 12f, 14f);
            cliff.With<ButterflyRepulsor>();
        }
    }
}
