/*
 * Tests the capybara's behaviour at different friendship levels. Most tests steer it through its
 * AI calls or scripted pointer commands, then read its animator's current state through In.
 * OnCavePath gives a repeatable start: day 2, a set friendship, interrupts on and a chosen player
 * location. Until polls a condition in tenth-of-a-second steps of game time. The last test calls
 * the weighted random pick directly, with no scene at all.
 */
using System;
using Flutter.AI;
using Flutter.Characters.Capybara;
using Flutter.Data;
using Flutter.Enums;
using Flutter.Interaction;
using Flutter.Managers;
using Flutter.Objects;
using Flutter.Objects.Custom;
using Flutter.Play;
using UnityEngine;
using Xunit;
using Zenject;
using Object = UnityEngine.Object;
using static Flutter.Tests.Session;

namespace Flutter.Tests
{
    /// <summary>The capybara's walks, clicks, petting and feeding by its friendship.</summary>
    public class CapybaraTests
    {
        /// <summary>
        /// The capybara is looked up through its root on every access, so each check sees the
        /// current object.
        /// </summary>
        private static CapybaraController Capybara => Object.FindObjectOfType<CapybaraRoot>().Capybara;

        /// <summary>
        /// Only layer 0's current state is checked. For example, In("Sleep") matches "Base
        /// Layer.Capybara_Sleep".
        /// </summary>
        private static bool In(string state) => Capybara.Animator.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Capybara_" + state);

        // Day 2 (book put away), the capybara asleep on the cave path: set to a friendship, interrupts allowed (as from
        // day 5 on), the player at a map location.
        private static Session OnCavePath(int friendship, MapLocations player)
        {
            var s = Session.StartOnDay(2);
            s.Run("app", "wait 1");
            // The player's map location is set directly instead of walking there. Several tests
            // depend on it.
            Object.FindObjectOfType<PlayerRoot>().CurrentMapLocation = player;
            Capybara.AI.AllowInterrupts(true);
            Capybara.AI.SetFriendshipLevel(friendship, false, true);
            return s;
        }

        private static bool Until(Session s, Func<bool> done, float seconds)
        {
            // Stops as soon as the condition holds or about `seconds` of waiting have passed.
            for (float t = 0f; t < seconds && !done(); t += 0.1f)
                s.Run("wait 0.1");
            // The condition is checked once more after the last wait, so a condition met on the
            // final step still counts.
            return done();
        }

        [Fact]
        public void OnDayThreeAnOrangeCarriedToTheHungryCapybaraIsEaten()
        {
            using (var s = Session.StartOnDay(3))
            {
                // Clicking the cave-path pathing quad takes the player to the hungry capybara.
                s.Run("app", "wait 1", "aim PathingQuadCavePath", "wait 0.5", "click", "wait 1");
                Assert.True(Capybara.AI.IsHungry);
                Assert.True(In("Hungry"));

                // The orange is pressed off the tree and held over the capybara without being let
                // go, so the offer animation can be seen first.
                s.Run("aim OrangeTree/Orange", "wait 0.5", "press", "aim CapybaraRoot/CapybaraController", "wait 0.5");
                Assert.True(In("OfferFood"));
                s.Run("release");
                Assert.Contains("Completed Target Drop Orange on CapybaraController", s.Log);
                // Eating may start some time after the drop, so up to six seconds are allowed.
                Assert.True(Until(s, () => Capybara.AI.IsEating, 6f));
                s.Run("wait 0.5");
                Assert.True(In("Eat"));
                s.Run("wait 1");
                Assert.True(Resolve<QuestManager>().FindQuest("FeedCapybara").IsComplete);
                Assert.Equal(3, Resolve<WorldData>().CapybaraStats.FriendshipLevel);
                s.Run("wait 2.5");
                // After eating it goes back to standing idle.
                Assert.True(In("Idle_Stand"));
            }
        }

        [Theory]
        [InlineData("HalfOrange", true)]
        [InlineData("Knife", false)]
        public void OnlyFoodDroppedOnTheHungryCapybaraIsEaten(string thing, bool eaten)
        {
            using (var s = Session.StartOnDay(3))
            {
                Assert.True(Until(s, () => Capybara.AI.IsHungry, 5f));
                // The half orange is made through its factory; the knife is taken from the scene.
                var food = thing == "HalfOrange" ? Resolve<HalfOrange.Factory>().Create().GetComponent<DragableObject>()
                    : Game.Find(thing).GetComponent<DragableObject>();
                var target = Capybara.GetComponent<CapybaraDropTarget>();
                // A tenth of a second lets the new half orange start up before it is offered.
                s.Run("wait 0.1");
                // Because of &&, the drop is tried only if the hover was accepted, so the knife
                // fails at the hover stage.
                Assert.Equal(eaten, target.OnTargetDragOver(food) && target.OnTargetDrop(Vector3.zero, food));
                Assert.Equal(eaten, Until(s, () => Capybara.AI.IsEating, 6f));
                // Hunger ends only when the food is eaten.
                Assert.Equal(!eaten, Capybara.AI.IsHungry);
            }
        }

        [Theory]
        [InlineData(0, false)]
        [InlineData(4, true)]
        public void AClickWakesItToSitAndLookOnlyFromFriendshipFour(int friendship, bool sits)
        {
            using (var s = OnCavePath(friendship, MapLocations.CavePath))
            {
                Capybara.AI.SetSleeping(false);
                // The waits let the animator settle before the click, then give the reaction time
                // to play out.
                s.Run("wait 3", "aim CapybaraRoot/CapybaraController", "click", "wait 4");
                Assert.Equal(sits, In("Idle_Sit"));
                Assert.Equal(!sits, In("Sleep"));
            }
        }

        [Theory]
        [InlineData(5, true)]
        [InlineData(1, false)]
        public void PettingTheAlertCapybaraPutsItToSleepUnlessLetGoEarly(float seconds, bool asleep)
        {
            using (var s = OnCavePath(4, MapLocations.CavePath))
            {
                var petToSleep = false;
                Capybara.AI.OnPetToSleep += () => petToSleep = true;
                // Sitting makes it alert before the press.
                Capybara.AI.SetSitting(true, false);
                s.Run("wait 3");
                Assert.True(In("Idle_Sit"));

                // The click held on the capybara, and let go: the long press is timed by the clock (DateTime.Now), so in real time.
                s.Game.Paced = true;
                s.Run("aim CapybaraRoot/CapybaraController", "press", "wait " + seconds, "release", "wait 0.5");
                // The happy sound plays for both a long and a short press; only the longer press
                // puts it to sleep.
                Assert.Contains("FMOD: start event:/SFX/World Sounds/CapyHappy", s.Log);
                Assert.Equal(asleep, petToSleep);
                Assert.Equal(asleep, In("Sleep"));
                Assert.Equal(!asleep, In("Idle_Sit"));
            }
        }

        // Friendship 0 runs off from the player, 1 sleeps where it is, 3 walks over to the player.
        [Theory]
        [InlineData(0, MapLocations.CavePath, true, false)]
        [InlineData(1, MapLocations.Camp, false, false)]
        [InlineData(3, MapLocations.Camp, true, true)]
        public void WhatItDoesNextDependsOnItsFriendship(int friendship, MapLocations player, bool leaves, bool toPlayer)
        {
            using (var s = OnCavePath(friendship, player))
            {
                var root = Object.FindObjectOfType<CapybaraRoot>();
                // Being unsure makes the AI choose its next action, and that choice is what the
                // test then watches.
                Capybara.AI.SetUnsure();
                PointOfInterestLocation arrived = null;
                Until(s, () =>
                {
                    var near = root.GetNearestPointOfInterest(Capybara.transform.position);
                    // Ignores the CampsiteCavePath point and counts arrival only within half a
                    // unit, since a sqrMagnitude of 0.25 is a distance of 0.5.
                    if (near.InterestDetail != PointsOfInterest.CampsiteCavePath && (near.transform.position - Capybara.transform.position).sqrMagnitude < 0.25f)
                        arrived = near;
                    return arrived != null;
                }, 12f);
                // Until's result is unused; only whether a point was reached within 12 seconds
                // matters.
                Assert.Equal(leaves, arrived != null);
                Assert.Equal(toPlayer, arrived != null && arrived.MapLocation == player);
                // Only friendship 0 plays the bark.
                Assert.Equal(friendship == 0, s.Log.Contains("CapyBark1Placeholder"));
            }
        }

        [Fact]
        public void LettingGoEndsThePettingOfATargetThatKeepsItsPressWhenLookedAway()
        {
            using (var s = OnCavePath(4, MapLocations.CavePath))
            {
                Capybara.AI.SetSitting(true, false);
                // With this off, looking away no longer ends the press, so only the release can
                // stop the petting.
                Capybara.GetComponent<CapybaraClickTarget>().CancelPressOnLostFocus = false;
                s.Run("wait 3");
                s.Game.Paced = true;
                s.Run("aim CapybaraRoot/CapybaraController", "press", "wait 1");
                Assert.Contains("FMOD: start event:/SFX/World Sounds/CapyHappy", s.Log);
                s.Run("release");
                // The stop event may come a little after the release, so up to three seconds are
                // allowed.
                Assert.True(Until(s, () => s.Log.Contains("FMOD: stop event:/SFX/World Sounds/CapyHappy"), 3f));
            }
        }

        // Its next action is drawn by weight: one weighted zero (running from a player who isn't there) is never drawn.
        [Fact]
        public void AnActionWeightedZeroIsNeverDrawn()
        {
            // RandomWeightedAction returns the chosen action, and the trailing () runs it. A
            // hundred draws of "Sit" show the zero weight never wins.
            for (int i = 0; i < 100; i++)
                Assert.Equal("Sit", Runaway.RandomExtensions.RandomWeightedAction(
                    new Runaway.RandomExtensions.WeightedAction<string>(0, () => "RunFromPlayer"),
                    new Runaway.RandomExtensions.WeightedAction<string>(1, () => "Sit"))());
        }
    }
}
