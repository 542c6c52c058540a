/*
 * Drives the running game through a Session to check the hint panel, the god ray over the sleeping
 * capybara, and the feedback particle effects. Each test starts its own session, on the main
 * scene's day one or on a given day. It then works with objects resolved from the game or found by
 * path, and moves game time forward with wait commands. Its checks read active flags, texts,
 * sprite names and the session log. The static helpers find children of the HintUI object by name,
 * so the tests depend on those child names.
 */
using Flutter.Data;
using Flutter.Enums;
using Flutter.Managers;
using Flutter.Play;
using Flutter.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenject;
using static Flutter.Tests.Session;

namespace Flutter.Tests
{
    /// <summary>The hint panel, the god rays and the feedback effects.</summary>
    public class HintTests
    {
        /// <summary>
        /// Finds a child of the HintUI object by its path, so Part and TextOf both depend on that
        /// parent keeping the name HintUI.
        /// </summary>
        private static GameObject Part(string name) => Game.Find("HintUI/" + name);

        /// <summary>
        /// Reads the string of the Text component on a HintUI child.
        /// </summary>
        private static string TextOf(string name) => Part(name).GetComponent<Text>().text;

        [Fact]
        public void DayOneMarksTheSleepingCapybaraAndShowsTheInteractHintUntilTheClick()
        {
            using (var s = new Session().StartMainScene())
            {
                // The god ray must stand within 0.01 units of the capybara controller, measured as
                // the length of the difference between the two positions.
                var capybara = Game.Find("CapybaraController").transform.position;
                Assert.True((capybara - Game.Find("GodRays/GodRay").transform.position).magnitude < 0.01f);

                // Unlike JournalTests.Until, this loop has no limit and keeps waiting half a
                // second at a time until the quest line is in the log.
                while (!s.Log.Contains("Completing Quest:BlueMorphoAddToJournal"))
                    s.Run("wait 0.5");
                Assert.NotNull(Game.Find("Newspecies_feedback(Clone)"));

                // Also unbounded, stepping a whole second at a time until the hint text becomes
                // active.
                while (!Part("HintText").activeSelf)
                    s.Run("wait 1");
                Assert.Equal("Click the touchpad to write in your journal.", TextOf("HintText"));
                Assert.Equal("TutorialController_TouchPadButton", Part("ControllerImage").GetComponent<Image>().sprite.name);
                Assert.True(Part("TriangleTab").activeSelf);
                // On day one the hint panel hangs under the journal model, while on day two it
                // hangs under PlayerRoot.
                Assert.Equal("JournalModel", Resolve<HintUI>().transform.parent.name);

                // Writing in the morning log field is what dismisses the interact hint.
                s.Run("aim RightPage/Text1/ClickableText", "click", "wait 1");
                Assert.False(Part("HintText").activeSelf);

                // Clicking the capybara completes the quest, and its god ray fades away
                Resolve<ToolManager>().SetCurrentTool(UITool.Interact);
                // A second of game time lets the god ray fade and be removed before the null
                // check.
                s.Run("aim CapybaraController", "click", "wait 1");
                Assert.Null(Game.Find("GodRays/GodRay"));
            }
        }

        [Fact]
        public void AHintShowsItsTextAndPictureWhereItBelongsAndFadesAsItsKindAsks()
        {
            // Day 2 is used so the panel is parented under the player rather than the journal, as
            // checked below.
            using (var s = Session.StartOnDay(2))
            {
                var hint = Resolve<HintUI>();
                // The second argument is the fade timer: false keeps this hint up until something
                // else hides it.
                hint.DisplayHint("HINT_TURN", false);
                s.Run("wait 0.5");
                Assert.Equal(Resolve<DataManager>().GetHintTextByID("HINT_TURN").MainText, TextOf("HintText"));
                Assert.Equal("PlayerRoot", hint.transform.parent.name);
                Assert.Equal("TutorialController_TouchSides", Part("ControllerImage").GetComponent<Image>().sprite.name);

                // Without its timer a hint stays; with it, it fades. A discovery panel always fades after its time.
                s.Run("wait " + (hint.SecondsBeforeFading + 0.5f));
                Assert.True(Part("HintText").activeSelf);
                hint.DisplayHint("HINT_TURN", true);
                // The wait is built from the panel's own SecondsBeforeFading, so the test follows
                // any change to it; the extra second leaves room for the fade itself.
                s.Run("wait " + (hint.SecondsBeforeFading + 1f));
                Assert.False(Part("HintText").activeSelf);
                // A discovery id fills the DiscoveryHeader and DiscoveryText children rather than
                // HintText, and it fades even with its timer flag false.
                hint.DisplayHint("CAMERA_DISCOVERY", false);
                s.Run("wait 0.5");
                Assert.Equal("CAMERA", TextOf("DiscoveryHeader"));
                Assert.Equal(Resolve<DataManager>().GetHintTextByID("CAMERA_DISCOVERY").MainText, TextOf("DiscoveryText"));
                s.Run("wait " + (hint.SecondsBeforeFading + 0.5f));
                Assert.False(Part("DiscoveryText").activeSelf);

                // Put away at once while it fades (as the quests do), the panel still takes the next hint.
                hint.DisplayHint("HINT_TURN", false);
                s.Run("wait 0.5");
                hint.FadeOut();
                s.Run("wait 0.1");
                // The true argument is the put-away-at-once named above, issued a tenth of a
                // second into the first FadeOut.
                hint.FadeOut(true);
                hint.DisplayHint("HINT_TURN", false);
                s.Run("wait 0.5");
                Assert.True(Part("HintText").activeSelf);

                // A hint that isn't in HintTextList is logged and nothing shows
                hint.DisplayHint("", true);
                // Both calls pass the fade flag; the log lines, not exceptions, are how the
                // refusals show.
                hint.DisplayHint("HINT_NONE", true);
                s.Run("wait 0.5");
                Assert.Contains("No hintID supplied", s.Log);
                Assert.Contains("No data found with ID - HINT_NONE", s.Log);
                Assert.False(Part("HintText").activeSelf);
            }
        }

        [Fact]
        public void AFeedbackEffectAppearsWhereAskedScaledByItsDistanceAndGoes()
        {
            using (var s = Session.StartOnDay(2))
            {
                // The effect is placed four units from the player along world z.
                var player = Resolve<Flutter.Objects.PlayerRoot>().transform.position;
                var at = player + new Vector3(0f, 0f, 4f);
                // The instance is found afterwards by its prefab name with Unity's (Clone) suffix.
                Resolve<FeedbackEffect.Factory>().Create(at, 0f, FeedbackType.Friendship);
                s.Run("wait 0.1");
                var effect = Game.Find("Friendship_feedback(Clone)");
                Assert.Equal(at, effect.transform.position);
                // At four units away the expected x scale is 3, compared to three decimal places;
                // this pins the distance-to-scale rule at that one point.
                Assert.Equal(3f, effect.transform.localScale.x, 3);
                Assert.True(effect.GetComponent<ParticleSystem>().isPlaying);
                // 2.6 seconds of game time is enough for the effect to finish and be destroyed.
                s.Run("wait 2.6");
                Assert.Null(Game.Find("Friendship_feedback(Clone)"));
            }
        }

        [Fact]
        public void ADiscoveryPanelWaitingOutItsDelayShowsAfterTheHintShownMeanwhile()
        {
            using (var s = Session.StartOnDay(2))
            {
                var hint = Resolve<HintUI>();
                // The discovery panel is asked for with its timer, a null third argument and a
                // fourth argument of 1, which the test name treats as a delay. The plain hint
                // asked for straight after must not cancel it.
                hint.DisplayHint("CAMERA_DISCOVERY", true, null, 1f);
                hint.DisplayHint("HINT_TURN", false);
                // Until from JournalTests caps the wait at 120 half-second steps.
                JournalTests.Until(s, () => Part("DiscoveryText").activeSelf);
                Assert.Equal("CAMERA", TextOf("DiscoveryHeader"));
            }
        }
    }
}
