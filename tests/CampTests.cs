/*
 * Tests the camp's drag-and-drop rules, the fire pit, the wrecked camp and plant bending. Some
 * tests drive the game with scripted pointer commands ("aim", "press", "release", "wait") and then
 * look in the log for sound and analytics lines. Others call the drag interface directly through
 * Drop, which skips the pointer, to check only whether a target accepts a piece. The fire test
 * builds the pit in order: rocks first, then branches, then lighting. Bend builds a throwaway
 * plant mesh so the deformation can be checked as a rotation about its core.
 */
using Flutter.Enums;
using Flutter.Interaction;
using Flutter.Managers;
using Flutter.Objects.Custom;
using Flutter.Play;
using Flutter.Quest;
using UnityEngine;
using Xunit;
using Zenject;
using static Flutter.Tests.Session;

namespace Flutter.Tests
{
    /// <summary>Dragging, dropping and returning the camp's things, the fire pit, the wrecked camp.</summary>
    public class CampTests
    {
        // MainScene straight away, for the rules: its objects, not the way to them.
        private static Session InMainScene(float wait = 1f)
        {
            var s = new Session();
            s.Game.Start("MainScene");
            // The wait, one second unless a caller asks for more, gives the scene's objects time
            // to start before the test touches them.
            s.Game.Wait(wait);
            return s;
        }

        // What the pointer does with a piece carried over a target and let go.
        private static bool Drop(DropTarget target, string name)
        {
            // Same call order as a real drag: start, hover, end, drop. Without the start call the
            // piece is not being carried when the target is asked about it.
            var piece = Game.Find(name).GetComponent<DragableObject>();
            piece.OnTargetDragStart(Quaternion.identity, piece.transform.position);
            bool over = target.OnTargetDragOver(piece);
            // A refused piece ends its drag with a null target, so it is treated as let go over
            // nothing.
            piece.OnTargetDragEnd(over ? target : null);
            // Because of &&, OnTargetDrop runs only for an accepted piece. For example,
            // Drop(hanger, "FireRockLarge") returns false without ever calling it.
            return over && target.OnTargetDrop(Vector3.zero, piece);
        }

        [Fact]
        public void ARockCarriedToThePitSnapsThereAndOneLetGoElsewhereFallsAndGoesHome()
        {
            using (var s = new Session().StartMainScene())
            {
                // The app_open event is logged at start-up, before any input.
                Assert.Contains("Firebase: LogEvent app_open", s.Log);
                Resolve<ToolManager>().SetCurrentTool(UITool.Interact);
                s.Run("aim FireRockSmall");
                s.Run("press");
                Assert.Contains("FMOD: start event:/UI/Pickup", s.Log);
                // The pause with the pointer on the pit lets some frames pass while the rock is
                // carried, before it is let go.
                s.Run("aim FirePit", "wait 0.3");
                s.Run("release");
                Assert.Contains("FMOD: start event:/UI/Drop", s.Log);
                Assert.Contains("Firebase: LogEvent ItemDragDropped (DragObject=FireRockSmall, DropObject=FirePit)", s.Log);
                Assert.Contains("FMOD: start event:/UI/QuestProgress", s.Log);
                // A snapped rock is parented under FirePit, which is how the test sees that it
                // snapped.
                Assert.Equal("FirePit", Game.Find("FireRockSmall").transform.parent.name);

                // Let go elsewhere (it falls on the ground), caught again on its way home and let go again: it still goes home.
                var rock = Game.Find("FireRockLarge (2)").transform;
                // The starting position is taken before any drag, so the final check needs the
                // rock back exactly where it began.
                var home = rock.position;
                for (int i = 0; i < 2; i++)
                {
                    s.Run("aim FireRockLarge (2)");
                    s.Run("press");
                    s.Run("aim CampTableAnimation", "wait 0.3");
                    s.Run("release");
                    s.Run("wait 0.3");
                    // After each let-go the rock must be more than one unit from home, which shows
                    // it really left its spot.
                    Assert.True((rock.position - home).magnitude > 1f);
                }
                // One and a half seconds is the time allowed for the rock to fall and travel back
                // home.
                s.Run("wait 1.5");
                Assert.Equal(home, rock.position);
                Assert.Contains("FMOD: start event:/SFX/World Sounds/RockHitGround", s.Log);
                s.Run("quit");
                Assert.Contains("Firebase: LogEvent Quit", s.Log);
            }
        }

        [Fact]
        public void TargetsTakeOnlyTheNamesTheyAccept()
        {
            using (var s = InMainScene())
            {
                var hanger = Game.Find("Hanger").GetComponent<DropTarget>();
                var pit = Game.Find("FirePit").GetComponent<FirePlaceBuilder>();
                Assert.False(Drop(hanger, "FireRockLarge"));
                Assert.False(Drop(pit, "Knife"));
                Assert.True(Drop(pit, "FireRockSmall (2)"));
                s.Run("wait 2");
                // The refused rock ends with no parent, so it never attached to the hanger.
                Assert.Null(Game.Find("FireRockLarge").transform.parent);
                Assert.Equal(pit.transform, Game.Find("FireRockSmall (2)").transform.parent);
                // The hanger accepts the lantern, and the drop lights it, as the lit flag and the
                // flame sound show.
                Assert.True(Drop(hanger, "Lantern"));
                Assert.True(Game.Find("Lantern").GetComponent<LanternDragable>().Lantern.IsLit);
                Assert.Contains("FMOD: start event:/SFX/World Sounds/LightLanternFlame", s.Log);
            }
        }

        [Fact]
        public void TheFireTakesRocksThenBranchesAndLightsOnlyOnceBuilt()
        {
            using (var s = InMainScene())
            {
                var pit = Game.Find("FirePit").GetComponent<FirePlaceBuilder>();
                var lighter = pit.GetComponent<FirePlaceLighter>();
                // An empty pit refuses a branch, because rocks come first.
                Assert.False(Drop(pit, "FireBranch"));
                foreach (var rock in new[] { "FireRockLarge", "FireRockLarge (1)", "FireRockLarge (2)", "FireRockSmall", "FireRockSmall (1)" })
                    Assert.True(Drop(pit, rock));

                // Taken off, a rock frees its place; the sixth locks the ring.
                Game.Find("FireRockSmall (1)").GetComponent<DragableObject>().OnTargetDragStart(Quaternion.identity, Vector3.zero);
                // With one rock lifted the ring holds only five, so a branch is still refused.
                Assert.False(Drop(pit, "FireBranch (1)"));
                Assert.True(Drop(pit, "FireRockSmall (1)"));
                Assert.True(Drop(pit, "FireRockSmall (2)"));
                // One frame later the ringed rocks no longer have a DragableObject, so they can't
                // be picked up again.
                s.Run("wait 0.1");
                Assert.Null(Game.Find("FireRockLarge").GetComponent<DragableObject>());
                // The lighter can't be targeted yet because the pit has no branches.
                Assert.False(lighter.IsTargetable);

                foreach (var branch in new[] { "FireBranch", "FireBranch (1)", "FireBranch (2)", "FireBranch (3)" })
                    Assert.True(Drop(pit, branch));
                // The lighter becomes targetable only after all four branches are in.
                Assert.True(lighter.IsTargetable);
                lighter.OnTargetClick();
                Assert.True(pit.transform.Find("fire").GetComponent<ParticleSystem>().isPlaying);
                Assert.True(pit.transform.Find("Fire light").GetComponent<Light>().enabled);
                Assert.Contains("FMOD: start event:/Music/Stingers/PuzzleSolved", s.Log);
            }
        }

        [Fact]
        public void TheWreckedChairTableAndTentCanBePutBack()
        {
            using (var s = InMainScene(5f))   // the quests are built after the first fade
            {
                var tent = Game.Find("CampTentAnimation").GetComponent<TentObject>();
                // The tent's gear is opened first so the wreck has a set-up camp to knock over.
                tent.OpenGear(true, true);
                var wreck = (QuestCampDestruction)Resolve<QuestManager>().FindQuest("CampDestruction");
                // The quest is activated directly, which wrecks the camp without waiting for its
                // day.
                wreck.OnActive();
                s.Run("wait 1");
                var chair = Game.Find("CampChairAnimation").GetComponent<DragableObject>();
                var table = Game.Find("CampTableAnimation").GetComponent<DragableObject>();
                // Precision 1 compares only to one decimal place, enough to show the chair is down
                // at the tipped marker's height.
                Assert.Equal(Game.Find("ChairTippedPosition").transform.position.y, chair.transform.position.y, 1);
                foreach (var (gear, place) in new[] { (chair, "ChairNormalPosition"), (table, "TableNormalPosition") })
                {
                    var to = Game.Find(place).transform.position;
                    gear.OnTargetDragStart(Quaternion.identity, gear.transform.position);
                    // Sixty frames of MoveToPosition at speed 50 carry each piece to its marker,
                    // one frame per step.
                    for (int i = 0; i < 60; i++)
                    {
                        gear.MoveToPosition(to, gear.transform.rotation, 50f, true);
                        s.Game.Frames(1);
                    }
                    // The result is ignored here. The call only lets the quest note each piece as
                    // it is placed.
                    wreck.CheckCompleted();
                    gear.OnTargetDragEnd(null);
                }
                // With the chair and table back but the tent still down, the quest is not yet
                // complete.
                Assert.False(wreck.CheckCompleted());
                tent.OnTargetClick();
                s.Run("wait 0.1");
                Assert.True(wreck.CheckCompleted());
                Assert.Contains("FMOD: start event:/SFX/World Sounds/TentSetup", s.Log);
            }
        }

        // A plant's stem, all of it above its root: from 1 to 3 up, its leaves about 2 up.
        private static readonly Vector3[] Stem =
        {
            new Vector3(0f, 1f, 0f), new Vector3(0f, 3f, 0f), new Vector3(-0.5f, 2.8f, 0.1f),
            new Vector3(0.5f, 2.8f, -0.1f), new Vector3(-0.3f, 2f, 0.2f), new Vector3(0.3f, 2f, -0.2f),
        };

        // What the pointer does with a plant set with that core and turned so: grabbed at the tip, carried by `move`.
        private static Vector3[] Bend(DeformationCore core, Vector3 corePoint, Quaternion rotation, Vector3 move)
        {
            var go = new GameObject("BentPlant");
            // The object stays inactive while its parts are added, so DeformableObject's core
            // settings are in place before it wakes on activation.
            go.SetActive(false);
            go.transform.SetPositionAndRotation(new Vector3(0f, 0f, 4f), rotation);
            // The mesh has vertices only; the deformation moves vertices, so no triangles are
            // needed.
            go.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = Stem };
            var plant = go.With<DeformableObject>(d => { d.DeformationCore = core; d.DeformationCorePoint = corePoint; });
            go.SetActive(true);
            // Tip in world space: with no rotation, Stem[1] (0,3,0) plus the offset (0,0,4) gives
            // (0,3,4).
            var tip = go.transform.position + rotation * Stem[1];
            plant.OnTargetDragStart(Quaternion.identity, tip);
            plant.OnTargetDrag(tip + move, Vector3.zero, Quaternion.identity);
            // These are the mesh's local vertices, so they compare directly with Stem.
            return go.GetComponent<MeshFilter>().sharedMesh.vertices;
        }

        [Theory]
        [InlineData(DeformationCore.Calculated, 2f)]   // the middle of the stem
        [InlineData(DeformationCore.Explicit, 1f)]     // its root, set
        public void ABentPlantTurnsAboutItsCore(DeformationCore core, float coreHeight)
        {
            using (var s = InMainScene())
            {
                // The core sits on the stem's axis: 2 is the middle of the 1-to-3 stem, 1 is its
                // root.
                var at = new Vector3(0f, coreHeight, 0f);
                var bent = Bend(core, at, Quaternion.identity, Vector3.right);
                // The tip must move more than 0.1, otherwise the distance checks below would pass
                // with no bend at all.
                Assert.True((bent[1] - Stem[1]).magnitude > 0.1f);
                for (int i = 0; i < Stem.Length; i++)
                    Assert.Equal((Stem[i] - at).magnitude, (bent[i] - at).magnitude, 3);
            }
        }

        [Fact]
        public void ALyingPlantHeldStillDoesNotBend()
        {
            using (var s = InMainScene())
            {
                // A 90-degree turn about z lays the stem flat, and a zero move grabs it without
                // dragging.
                var bent = Bend(DeformationCore.Calculated, Vector3.zero, Quaternion.Euler(0f, 0f, 90f), Vector3.zero);
                for (int i = 0; i < Stem.Length; i++)
                    Assert.True((bent[i] - Stem[i]).magnitude < 0.01f);
            }
        }
    }
}
