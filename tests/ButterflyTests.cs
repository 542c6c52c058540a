/*
 * Plays the game through Session and checks butterfly behaviour: choosing and flying to liked
 * attractions, landing and resting, giving a place up, and the inspect stick drawing one to its
 * perch and letting it go. Tests drive input with Session.Run's text commands, then poll scene
 * state with WaitFor, which steps the game one frame at a time until a condition yields an object.
 * Services come through Resolve, and scene objects are found by name or type. Day 2 tests start
 * with StartOnDay, the others start MainScene alone with StartWorld, and most of those spawn their
 * own butterflies.
 */
using System;
using System.Linq;
using Flutter.Characters.Butterfly;
using Flutter.Data;
using Flutter.Enums;
using Flutter.Managers;
using Flutter.Objects;
using Flutter.Play;
using UnityEngine;
using Xunit;
using Zenject;
using Object = UnityEngine.Object;
using Actions = Flutter.Characters.Butterfly.ButterflyAI.ButterflyActions;
using static Flutter.Enums.ButterflyDocumentationState;
using static Flutter.Tests.Session;

namespace Flutter.Tests
{
    /// <summary>Butterflies fly to what they like, land, rest, give up; the inspect stick calls them.</summary>
    public class ButterflyTests
    {
        private static ButterflyController[] Butterflies() => Object.FindObjectsOfType<ButterflyController>();

        /// <summary>
        /// The check runs before each frame, so a condition already met returns without advancing
        /// the game; otherwise it tries up to seconds × 30 frames (10 s gives 300) and then fails
        /// the test. T is a class so that null means not yet, which is why callers return the
        /// object or null.
        /// </summary>
        private static T WaitFor<T>(Session s, float seconds, Func<T> found) where T : class
        {
            for (int frame = 0; frame < seconds * 30; frame++)
            {
                var result = found();
                if (result != null)
                    return result;
                s.Game.Frames(1);
            }
            throw new Xunit.Sdk.XunitException("Waited " + seconds + " s in vain");
        }

        /// <summary>Day 2, the stick out (book away, belt, its corner); a held click calls one resting nearby on an attraction.</summary>
        private static ButterflyController CallToThePerch(Session s)
        {
            s.Run("app", "wait 1", "app", "touch 0.07 0.75", "touch 0.5 0.5", "click");
            Assert.Equal(UITool.InspectStick, Resolve<ToolManager>().CurrentTool);
            // The guest must rest on an attraction (an AttractionObject among its parents) within
            // 15 units of the camera, and must turn up within 20 s.
            var head = Camera.main.transform.position;
            var guest = WaitFor(s, 20f, () => Butterflies().FirstOrDefault(b => b.AI.CurrentAction == Actions.RestingAttraction
                && b.GetComponentInParent<AttractionObject>() != null && (b.transform.position - head).magnitude < 15f));
            // Aims at the guest by object name and holds for 0.5 s; once inspected, it must sit
            // under InspectionPoint and the stick must have logged its registration.
            s.Run("aim " + guest.name, "hold 0.5");
            WaitFor(s, 10f, () => guest.IsBeingInspected ? guest : null);
            Assert.Equal("InspectionPoint", guest.transform.parent.name);
            Assert.Contains("Stick.RegisterButterfly " + guest.name, s.Log);
            return guest;
        }

        [Fact]
        public void ButterfliesFlyLandOnWhatTheyLikeAndComeToThePerchUntilAClick()
        {
            using (var s = Session.StartOnDay(2))
            {
                // A butterfly flying to an attraction must cover more than 0.5 units in one second
                // of game time.
                var flying = WaitFor(s, 10f, () => Butterflies().FirstOrDefault(b => b.AI.CurrentAction == Actions.FlyingAttraction));
                var from = flying.transform.position;
                s.Run("wait 1");
                Assert.True((flying.transform.position - from).magnitude > 0.5f);

                // Day 1's butterflies are in the journal: unmark their inspection for the perch to write it in again
                var journal = Resolve<WorldData>().MainJournalData;
                foreach (var id in new[] { "BlueMorpho", "DidoLongwing", "Nightfighter" })
                    journal.GetButterflyData(id).DocumentationState &= ~Inspected;
                var guest = CallToThePerch(s);
                // Masking with Inspected reads that single flag back, whatever other documentation
                // bits the entry carries.
                Assert.Equal(Inspected, journal.GetButterflyData(guest.ButterflyData.JournalID).DocumentationState & Inspected);

                // A second click releases the guest, which goes back under ButterfliesRoot.
                s.Run("click", "wait 1");
                Assert.Contains("Butterfly release", s.Log);
                Assert.False(guest.IsBeingInspected);
                Assert.Equal("ButterfliesRoot", guest.transform.parent.name);
            }
        }

        [Theory]
        [InlineData("swipe left")]
        [InlineData("app")]
        public void TheStickLetsItsButterflyGo(string how)
        {
            using (var s = Session.StartOnDay(2))
            {
                var guest = CallToThePerch(s);
                s.Run(how, "wait 1");
                // The last log line from the stick must register NULL, so it holds no butterfly
                // after either swipe left or app.
                Assert.EndsWith("Stick.RegisterButterfly NULL", s.Log.Split('\n').Last(l => l.StartsWith("Stick.")).Trim());
                Assert.False(guest.IsBeingInspected);
                Assert.False(Resolve<ButterflyManager>().IsButterflyBeingInspected);
            }
        }

        /// <summary>MainScene alone; the butterfly data loads after the first fade (some 5 s).</summary>
        private static Session StartWorld(float wait = 6f)
        {
            var s = new Session();
            s.Game.Start("MainScene");
            s.Game.Wait(wait);
            return s;
        }

        /// <summary>
        /// likes is the comma-separated Attractions string, last names an attraction to exclude
        /// (null for none), and expected is the chosen object's name; with FlowerBush excluded,
        /// HeliconiaFlowers must win.
        /// </summary>
        [Theory]
        [InlineData("Fruit,Puddle", null, "FruitPile")]
        [InlineData("Flower", "FlowerBush", "HeliconiaFlowers")]
        [InlineData("Light,HornedDevil", null, "InvisibleAttractionObject_HornedDevil")]
        public void ChoosesTheNearestAttractionItLikes(string likes, string last, string expected)
        {
            // The test makes its own ButterflyData, so it starts after only 0.1 s instead of
            // waiting for the data to load.
            using (StartWorld(0.1f))
            {
                var excluded = last == null ? null : Game.Find(last).GetComponent<AttractionObject>();
                var near = likes.Contains("Devil") ? new Vector3(4f, 3f, 19f) : new Vector3(-4f, 1f, 1f);
                var chosen = Object.FindObjectOfType<AttractionObjectsRoot>()
                    .GetNearestAttractionObject(new ButterflyData { Attractions = likes }, near, excluded);
                Assert.Equal(expected, chosen?.name);
            }
        }

        /// <summary>
        /// Expects a known id: AddButterfly returns null for an unknown one.
        /// </summary>
        private static ButterflyController Spawn(string id, Vector3 at)
        {
            var butterfly = Resolve<ButterflyManager>().AddButterfly(id).Controller;
            butterfly.transform.position = at;
            return butterfly;
        }

        [Fact]
        public void AButterflyThatGivesUpLeavesItsPlaceOnlyOnce()
        {
            using (var s = StartWorld())
            {
                int count = Butterflies().Length;
                Assert.Null(Resolve<ButterflyManager>().AddButterfly("NoSuchButterfly"));
                Assert.Equal(count, Butterflies().Length);
                var pile = Game.Find("FruitPile").GetComponent<AttractionObject>();
                // Worked count with two places: the quitter spawns while GiveUpTime is 1 s and the
                // second after it is raised to 30 s, so the pile fills (2 of 2). The quitter
                // flying on frees one place (1 of 2), and the third fills it again (2 of 2). Had
                // the quitter's place been freed twice, the pile would still show room after the
                // third.
                pile.MaxSupportedButterflies = 2;
                pile.GiveUpTime = 1f;
                var quitter = Spawn("BlueMorpho", new Vector3(-11f, 3f, 8f));
                s.Run("wait 0.3");
                pile.GiveUpTime = 30f;
                Spawn("BlueMorpho", new Vector3(-11f, 3f, 8.5f));
                s.Run("wait 0.3");
                Assert.False(pile.IsAvailable);

                WaitFor(s, 3f, () => quitter.AI.CurrentAction == Actions.FlyingAttraction && pile.IsAvailable ? pile : null);
                Spawn("BlueMorpho", new Vector3(-11f, 3f, 9f));
                s.Run("wait 0.3");
                Assert.False(pile.IsAvailable);
            }
        }

        [Fact]
        public void ALandedButterflyRestsOnALandingPointThenMovesOn()
        {
            using (var s = StartWorld())
            {
                var pile = Game.Find("FruitPile").GetComponent<AttractionObject>();
                // HoverTime 0, a single place and MaxRestTime 1 s keep the cycle short: while
                // resting, the butterfly must sit within 0.1 of a LandingPoint child with the pile
                // full, and once it flies on the pile is free again.
                pile.HoverTime = 0f;
                pile.MaxSupportedButterflies = 1;
                var butterfly = Spawn("BlueMorpho", new Vector3(-12.5f, 1.5f, 5f));
                butterfly.ButterflyData.MaxRestTime = 1f;
                WaitFor(s, 10f, () => butterfly.AI.CurrentAction == Actions.RestingAttraction ? butterfly : null);
                s.Run("wait 0.3");
                Assert.Equal(pile.transform, butterfly.transform.parent);
                Assert.Contains(pile.transform.Cast<Transform>(), p => p.name.StartsWith("LandingPoint")
                    && (p.position - butterfly.transform.position).magnitude < 0.1f);
                Assert.False(pile.IsAvailable);

                WaitFor(s, 10f, () => butterfly.AI.CurrentAction == Actions.FlyingAttraction ? butterfly : null);
                Assert.True(pile.IsAvailable);
            }
        }

        [Fact]
        public void AnAttractionWithoutLandingPointsTakesButterfliesOnItsSurface()
        {
            using (var s = StartWorld())
            {
                // Copies FruitPile's mesh into a new object with no LandingPoint children; it is
                // made at run time, so it is registered with the root by hand.
                var plant = Game.Find("FruitPile").GetComponent<MeshCollider>().sharedMesh;
                var bush = new GameObject("BareFruitBush");
                bush.transform.position = new Vector3(-8f, 0f, -8f);
                bush.AddComponent<MeshFilter>().sharedMesh = plant;
                bush.AddComponent<MeshCollider>().sharedMesh = plant;
                var bare = bush.AddComponent<AttractionObject>();
                bare.AttractionName = "Fruit";
                bare.HoverTime = 0f;
                Object.FindObjectOfType<AttractionObjectsRoot>().RegisterAttractionObject(bare);
                s.Run("wait 0.1");
                var butterfly = Spawn("BlueMorpho", new Vector3(-8f, 1.5f, -6.5f));
                WaitFor(s, 20f, () => butterfly.AI.CurrentAction == Actions.RestingAttraction && butterfly.transform.parent == bush.transform ? butterfly : null);
                Assert.DoesNotContain("Object not initialised", s.Log);
            }
        }

        [Fact]
        public void ForcedToTakeOffInRandomFlightItKeepsChoosingItsWay()
        {
            using (var s = StartWorld())
            {
                // With every attraction switched off, random flight is the only choice; after a
                // forced takeoff the heading must turn by more than 1 degree within 5 s.
                foreach (var attraction in Object.FindObjectsOfType<AttractionObject>())
                    attraction.IsAttracting = false;
                var butterfly = Spawn("BlueMorpho", new Vector3(-8f, 2.5f, -8f));
                WaitFor(s, 10f, () => butterfly.AI.CurrentAction == Actions.FlyingRandom ? butterfly : null);
                s.Run("wait 1");
                butterfly.AI.ForceTakeoff();
                var heading = butterfly.transform.rotation;
                WaitFor(s, 5f, () => Quaternion.Angle(butterfly.transform.rotation, heading) > 1f ? butterfly : null);
            }
        }
    }
}
