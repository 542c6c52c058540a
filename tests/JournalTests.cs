/*
 * Checks the journal's pages, fields, credits, settings and end-of-day state by driving day one in
 * a Session, and supplies shared helpers that the hint, photo pocket, pointer and quest tests
 * reuse. Opened starts the game, clicks past the start and can keep photos. It then waits until
 * the tutorial has the book open on DiaryIntro1. WriteFirstField and FinishTutorial move the
 * tutorial on in the order the tests call them. Until is the bounded poll used throughout, and
 * WaitForThePhotoWriter reaches the photo writer through reflection so that photo saves never
 * overlap.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using Flutter.Data;
using Flutter.Enums;
using Flutter.Managers;
using Flutter.Play;
using Flutter.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Zenject;
using Object = UnityEngine.Object;
using static Flutter.Tests.Session;

namespace Flutter.Tests
{
    public class JournalTests
    {
        /// <summary>
        /// Evaluated anew on every read rather than cached.
        /// </summary>
        internal static JournalManager Journal => Resolve<JournalManager>();

        /// <summary>
        /// Also read anew each time, from the journal model's current animation state.
        /// </summary>
        internal static BookAnimationState BookState => Resolve<JournalModel>().BookState;

        private static string Text(string path) => Game.Find(path).GetComponent<Text>().text;

        /// <summary>Lets the game run until the condition holds (at most a minute of game time).</summary>
        internal static void Until(Session s, Func<bool> condition)
        {
            // At most 120 checks half a second apart, so 60 seconds of game time. The loop stops
            // as soon as the condition holds, and the final assert checks it again so a timeout
            // fails the test.
            for (int i = 0; i < 120 && !condition(); i++)
                s.Run("wait 0.5");
            Assert.True(condition());
        }

        /// <summary>Day 1 as play/ starts it, until the tutorial has raised the journal open on the day's first pages;
        /// photos of nothing in particular (kept as CameraManager keeps them) are taken before that.</summary>
        internal static Session Opened(int photos = 0)
        {
            var s = new Session();
            // Starts the game itself instead of through StartMainScene, waits three seconds and
            // clicks once before waiting for the SwipePage quest.
            s.Game.Start();
            s.Run("wait 3", "click");
            Until(s, () => s.Log.Contains("Activating Quest Quest:SwipePage"));
            // Photos are kept after SwipePage is active but before the journal has opened, so they
            // are already among today's photos when the pocket is opened later.
            for (int i = 0; i < photos; i++)
                KeepPhoto(s);
            Until(s, () => Journal.CurrentPageID == "DiaryIntro1" && BookState == BookAnimationState.JournalOpen);
            // One more second of game time after the open state before the caller starts aiming at
            // fields.
            s.Run("wait 1");
            return s;
        }

        /// <summary>Lets the game run, its frames paced as a player sees them, until the photo writer (CameraData's
        /// BackgroundWorker, one JPG at a time) is free, for at most ten seconds of real time: it writes on another thread,
        /// and the tests otherwise run unpaced.</summary>
        internal static void WaitForThePhotoWriter(Session s)
        {
            var photos = Resolve<WorldData>().MainCameraData;
            // The worker is private, so it is read by reflection from the _worker field. If that
            // field is renamed, GetField returns null and this line throws at run time.
            var writer = (BackgroundWorker)typeof(CameraData).GetField("_worker", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(photos);
            // Pacing is switched on only for this loop and then restored, so the rest of the test
            // keeps its earlier pacing.
            var paced = s.Game.Paced;
            s.Game.Paced = true;
            // The ten-second limit is measured in real time from DateTime.Now, since the writer's
            // thread does not follow game time.
            var end = DateTime.Now.AddSeconds(10);
            while (writer.IsBusy && DateTime.Now < end)
                s.Game.Frames(1);
            s.Game.Paced = paced;
            Assert.False(writer.IsBusy);
        }

        /// <summary>A photo of nothing in particular, kept as CameraManager keeps it, once the last one is written.</summary>
        internal static void KeepPhoto(Session s)
        {
            WaitForThePhotoWriter(s);
            var world = Resolve<WorldData>();
            // An 8 by 8 texture is saved through SaveNewImage and the returned photo is added to
            // today's photos. The pocket tests then expect the names SavedImage_GeneralPhoto1, 2
            // and onward in the order kept.
            world.AddPhotoToTodaysPhotos(world.MainCameraData.SaveNewImage("", new Texture2D(8, 8)));
        }

        /// <summary>Writes in the morning log, then waits until the tutorial lets pages be turned.</summary>
        internal static void WriteFirstField(Session s)
        {
            s.Run("aim RightPage/Text1/ClickableText", "click");
            // The click alone does not wait; InitialSwipe turning true is the sign that pages may
            // now be turned.
            Until(s, () => Journal.InitialSwipe);
        }

        /// <summary>The rest of the tutorial: the blue morpho's bookmark, its fact written in, the journal put away.</summary>
        internal static void FinishTutorial(Session s)
        {
            // Waits until the blue morpho counts as Discovered before turning to its page.
            Until(s, () => Journal.IsButterflyDocumented("BlueMorpho", ButterflyDocumentationState.Discovered));
            // The fixed waits let each page turn and bookmark jump finish before the next aim.
            s.Run("wait 1", "swipe left", "wait 1", "aim RightPage/Image2/Butterfly Bookmark", "click", "wait 2");
            // The seven-second wait covers the fact being written in; app then puts the journal
            // away, ending the tutorial.
            s.Run("aim LeftPage/Text2/ClickableText", "click", "wait 7", "app", "wait 3");
        }

        [Fact]
        public void JournalOpensOnTheDayAndAFieldClickWritesItIn()
        {
            using (var s = Opened())
            {
                Assert.Equal("1", Text("LeftPage/PageNumber"));
                Assert.True(Game.Find("LeftPage/PageNumber").GetComponent<Text>().enabled);
                Assert.Equal("DAY 1", Text("LeftPage/Text"));
                Assert.Equal("2", Text("RightPage/PageNumber"));
                Assert.Equal("MORNING LOG", Text("RightPage/Text"));
                Assert.NotNull(Game.Find("RightPage/Text1/ClickableText"));
                // FirstPageEntered is one flag of DiaryEntryState, and the mask tests that bit
                // alone, so other flags on the entry make no difference.
                Func<bool> entered = () => (Journal.GetDiaryState("DiaryIntro1") & DiaryEntryState.FirstPageEntered) != 0;
                Assert.False(entered());
                WriteFirstField(s);
                Assert.True(entered());

                s.Run("swipe left", "wait 2");
                Assert.Equal("3", Text("LeftPage/PageNumber"));
                Assert.Equal("TODO LIST", Text("LeftPage/Text"));
                // The to-do line is searched among all Text children of the left page, so its
                // place on the page is not pinned.
                Assert.Contains("Photograph the blue butterfly", Game.Find("LeftPage").GetComponentsInChildren<Text>().Select(t => t.text));

                // Back on the first pages, the log is drawn written in: no glowing field any more.
                s.Run("swipe right", "wait 2");
                Assert.True(Game.Find("RightPage/Text1").GetComponent<Text>().enabled);
                Assert.Empty(Game.Find("RightPage").GetComponentsInChildren<Flutter.UI.Journal.ClickableJournalField>());
            }
        }

        [Fact]
        public void PagesTurnInLayoutOrderAndBackPastTheFirstClosesTheJournal()
        {
            using (var s = Opened())
            {
                WriteFirstField(s);
                // Expected page ids with their left page numbers. The numbers are odd and rise by
                // two, since each spread shows two pages.
                var expected = new[] { ("DiaryIndex1", "3"), ("DiaryCapybara1", "5"), ("BlueMorpho", "7"), ("DidoLongwing", "9"), ("Nightfighter", "11"), ("DiaryEndOfDay1", "13") };
                foreach (var (page, number) in expected)
                {
                    s.Run("swipe left", "wait 1");
                    Assert.Equal(page, Journal.CurrentPageID);
                    Assert.Equal(number, Text("LeftPage/PageNumber"));
                }
                // One more swipe past the last page leaves DiaryEndOfDay1 in place.
                s.Run("swipe left", "wait 1");
                Assert.Equal("DiaryEndOfDay1", Journal.CurrentPageID);

                // Clicking the Day1 entry jumps back to the index page.
                s.Run("aim Day1", "click", "wait 1");
                Assert.Equal("DiaryIndex1", Journal.CurrentPageID);
                // Two swipes right from the index go past the first spread and close the journal
                // to the open cover; the four-second wait covers the cover animation.
                s.Run("swipe right", "wait 1", "swipe right", "wait 4");
                Assert.Equal(BookAnimationState.CoverOpen, BookState);
            }
        }

        [Fact]
        public void ButterflyFactFieldCompletesTheTutorialAndASwipeOffTheBookTurnsNoPage()
        {
            using (var s = Opened())
            {
                WriteFirstField(s);
                FinishTutorial(s);
                // After FinishTutorial the morpho's fact is recorded, SwipePage is logged complete
                // and the tool is back to Interact.
                Assert.True(Journal.IsButterflyDocumented("BlueMorpho", ButterflyDocumentationState.FactRecorded));
                Assert.Contains("Completing Quest:SwipePage", s.Log);
                Assert.Equal(UITool.Interact, Resolve<ToolManager>().CurrentTool);

                var page = Journal.CurrentPageID;
                // With the journal put away, these swipes fall off the book and the current page
                // id stays the same.
                s.Run("swipe left", "wait 1", "swipe left", "wait 1");
                Assert.Equal(page, Journal.CurrentPageID);
            }
        }

        [Fact]
        public void CoverOpensCreditsThatTurnBothWaysAndSettingsWhoseResetGoesToEntryScene()
        {
            using (var s = Opened())
            {
                WriteFirstField(s);
                // From the first spread a swipe right closes to the cover, where the credits
                // button is.
                s.Run("swipe right", "wait 4", "aim JournalCreditsButton", "click", "wait 4");
                Assert.Equal("CREDITS", Text("LeftPage/Text"));
                // Two swipes left from the credits title reach CreditsGoogle, and one swipe back
                // lands on CreditsAudio, so CreditsAudio lies just before it.
                s.Run("swipe left", "wait 1", "swipe left", "wait 1");
                Assert.Equal("CreditsGoogle", Journal.CurrentPageID);
                s.Run("swipe right", "wait 1");
                Assert.Equal("CreditsAudio", Journal.CurrentPageID);
                Assert.Equal("AUDIO DESIGN BY", Text("LeftPage/Text"));
                // Two swipes right from CreditsAudio close back to the cover.
                s.Run("swipe right", "wait 1", "swipe right", "wait 4");
                Assert.Equal(BookAnimationState.CoverOpen, BookState);

                s.Run("aim JournalSettingsButton", "click", "wait 4");
                Assert.Equal("SETTINGS", Text("LeftPage/Text"));
                s.Run("aim LeftPage/Image1/Butterfly Bookmark", "click", "wait 1");
                var save = Path.Combine(s.DataPath, "WorldData.json");
                // The save file must exist before the reset so that its absence afterwards shows
                // the reset deleted it.
                Assert.True(Game.Find("ResetGame").activeSelf && File.Exists(save));
                s.Run("click", "wait 1");
                Assert.False(File.Exists(save));
                // The reset also leaves EntryScene as the active scene.
                Assert.Equal("EntryScene", SceneManager.GetActiveScene().name);
            }
        }

        [Fact]
        public void TheEndOfDaySequenceDiscoversTheNightLogAndLeavesTheIndexAlone()
        {
            using (var s = new Session().StartMainScene())
            {
                var index = Journal.GetDiaryState("DiaryIndex1");
                // Called directly, without the tent or the day's quests.
                Journal.SetEndOfDaySequence(true);
                Assert.Equal(index, Journal.GetDiaryState("DiaryIndex1"));
                var discovered = DiaryEntryState.FirstPageDiscovered | DiaryEntryState.SecondPageDiscovered;
                // Only the two discovered bits are compared, through the mask, so other state on
                // the night log may vary.
                Assert.Equal(discovered, Journal.GetDiaryState("DiaryEndOfDay1") & discovered);
            }
        }
    }
}
