/*
 * Plays the quest chain: the day-one tutorial up to the photographed morpho, a check of quest
 * prerequisites, and the end of days four and five. The tests drive the game through a Session.
 * Where the path itself is not under test, they complete quests directly through QuestManager.
 * They check order by where lines fall in the session log. The day-end test walks through the tent
 * click and the favourite photo. It then reaches either the exit scene on day five or the next
 * day's start with an empty photo pocket and save.
 */
using System;
using System.IO;
using System.Linq;
using Flutter.Data;
using Flutter.Enums;
using Flutter.Managers;
using Flutter.Play;
using Flutter.UI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Zenject;
using Object = UnityEngine.Object;
using static Flutter.Tests.Session;

namespace Flutter.Tests
{
    /// <summary>The quests of days 1 to 5 and the end of each day.</summary>
    public class QuestTests
    {
        /// <summary>
        /// Evaluated anew on every read.
        /// </summary>
        private static QuestManager Quests => Resolve<QuestManager>();

        /// <summary>
        /// The same bounded poll as JournalTests.Until: at most 120 half-second waits, then an
        /// assert on the condition.
        /// </summary>
        private static void Until(Session s, Func<bool> condition)
        {
            for (int i = 0; i < 120 && !condition(); i++)
                s.Run("wait 0.5");
            Assert.True(condition());
        }

        [Fact]
        public void TutorialRunsFromTheRaisedBookToThePhotographedMorpho()
        {
            using (var s = new Session().StartMainScene())
            {
                Until(s, () => Resolve<JournalManager>().CurrentPageID == "DiaryIntro1");
                s.Run("wait 2", "aim RightPage/Text1/ClickableText", "click");
                Until(s, () => Resolve<JournalManager>().InitialSwipe);
                s.Run("swipe left", "wait 1", "aim RightPage/Image2/Butterfly Bookmark", "click", "wait 2",
                    "aim LeftPage/Text2/ClickableText", "click", "wait 7", "app");
                // The camera on the table can be picked up a few seconds after the morpho lands by it.
                Until(s, () => s.Log.Contains("Completing Quest:BlueMorphoLandingBag") && Game.Find("QuestFirstButterflyRoot/Camera").GetComponent<UnityEngine.Collider>().enabled);
                // The click after looking at the table attach point is what leads to
                // PhotographMorpho completing, awaited next.
                s.Run("aim QuestFirstButterflyRoot/Camera", "click", "wait 2", "look QuestFirstButterflyRoot/TableAttachPoint", "click");
                Until(s, () => Quests.FindQuest("PhotographMorpho").IsComplete);
                s.Run("wait 2");

                var order = new[] { "Activating Quest Quest:SwipePage", "Completing Quest:SwipePage", "Activating Quest Quest:PhotographMorpho",
                    "Completing Quest:PhotographMorpho", "Activating Quest Quest:DismissCamera" };
                // Ordinal IndexOf gives the first position of each line in the log, and -1 means
                // the line never appeared.
                var at = order.Select(line => s.Log.IndexOf(line, StringComparison.Ordinal)).ToArray();
                Assert.DoesNotContain(-1, at);
                // The positions must already be ascending, so the quests were logged in the listed
                // order.
                Assert.Equal(at.OrderBy(i => i), at);
                Assert.True(Resolve<JournalManager>().GetToDoItems(1, true).Single(t => t.ID == "PhotoButterfly").IsComplete);
                // DismissCamera has been activated but is not yet complete.
                Assert.False(Quests.FindQuest("DismissCamera").IsComplete);
            }
        }

        [Fact]
        public void AQuestStartsOnlyOnceAllItsPrerequisitesAreDone()
        {
            using (var s = new Session().StartMainScene())
            {
                // The waterfall log waits on both the tutorial's end and the unpacked camp.
                Quests.CompleteQuest("SetupCamp");
                // SetupCamp alone is not enough; WaterfallPath starts as soon as
                // DismissInspectStick also completes, with no wait.
                Assert.False(Quests.FindQuest("WaterfallPath").IsStarted);
                Quests.CompleteQuest("DismissInspectStick");
                Assert.True(Quests.FindQuest("WaterfallPath").IsStarted);
                // FirstDusk is not started by these two alone.
                Assert.False(Quests.FindQuest("FirstDusk").IsStarted);
            }
        }

        [Theory]
        [InlineData(4, "PetCapybaraToSleep", "ToDoNight4")]
        [InlineData(5, "UnlockWhiteWitch", "NightToDoItems5")]
        public void TheEndOfADayLeadsIntoTheNextOrOnDayFiveToTheExitScene(int day, string lastQuest, string nightToDos)
        {
            using (var s = Session.StartOnDay(day))
            {
                // App puts the raised book away first.
                s.Run("app", "wait 2");
                // Two kept photos, GeneralPhoto1 and then GeneralPhoto2, show newest first, so
                // slot Photo1 holds GeneralPhoto1, the one expected in the diary below.
                JournalTests.KeepPhoto(s);
                JournalTests.KeepPhoto(s);
                // Night, the day's last quest and its night to-do quest together start that day's
                // EndOfDay quest.
                Resolve<WeatherManager>().ChangeTimeOfDay(TimeOfDay.Night, true);
                Quests.CompleteQuest(lastQuest);
                Quests.CompleteQuest(nightToDos);
                Assert.True(Quests.FindQuest("EndOfDay" + day).IsStarted);

                // From the day's start spot by the tent door, the player steps back into the camp to click the tent.
                s.Run("aim PathingQuadCamp", "click", "wait 1", "aim CampTentAnimation", "click");
                // The book opens on the day's end-of-day page, named DiaryEndOfDay plus the day
                // number.
                Until(s, () => Resolve<JournalManager>().CurrentPageID == "DiaryEndOfDay" + day && Object.FindObjectOfType<JournalModel>().BookState == BookAnimationState.JournalOpen);
                // The clickable image field on that page opens the photo pocket.
                s.Run("wait 1", "aim RightPage/Image1/ClickableText", "click");
                Until(s, () => Resolve<JournalPhotoSelectionUI>().PhotosBeingDisplayed && !Resolve<JournalPhotoSelectionUI>().PhotosAnimating);
                // The favourite photo of the day (the pocket shows the newest first) goes into the diary and onto its page.
                s.Run("aim Photo1", "click");
                Assert.Equal("Click one more time to add to journal", Game.Find("InstructionText").GetComponent<Text>().text);
                // The second click confirms, as a second click confirms a delete in the pocket.
                s.Run("click");
                Until(s, () => Object.FindObjectOfType<JournalModel>().BookState == BookAnimationState.JournalOpen);
                s.Run("wait 1");
                var diary = Resolve<WorldData>().MainJournalData.GetDiaryData("DiaryEndOfDay" + day);
                Assert.Equal("SavedImage_GeneralPhoto1", diary.PhotoID);
                // PhotoEntered is checked as a single bit of the entry state.
                Assert.True((diary.EntryState & DiaryEntryState.PhotoEntered) != 0);
                // sprite?.name keeps images without a sprite as null entries instead of throwing.
                var page = Game.Find("RightPage").GetComponentsInChildren<Image>().Select(i => i.sprite?.name).ToArray();
                Assert.Contains("SavedImage_GeneralPhoto1", page);
                Assert.Contains("FavePhoto_Illustration_Day" + day, page);
                s.Run("app");
                Assert.Contains("ENDOFDAY: Tent Clicked", s.Log);
                // On day five the test ends once ExitScene is active, skipping the next-day
                // checks.
                if (day == 5)
                {
                    Until(s, () => SceneManager.GetActiveScene().name == "ExitScene");
                    return;
                }
                // Before day 5 the end-of-day screen waits for a touchpad click; then the next day's intro.
                Until(s, () => s.Log.Contains("ENDOFDAY: Added event subscription to on click"));
                Assert.True(Game.Find("EndOfDayScreen").activeSelf);
                // The next day's intro must not start before the click.
                Assert.False(Quests.FindQuest("DayIntro" + (day + 1)).IsStarted);
                s.Run("click");
                Until(s, () => Quests.FindQuest("Day" + (day + 1) + "Start").IsComplete);
                Assert.Equal(day + 1, Resolve<WorldData>().CurrentDay);
                Assert.False(Game.Find("EndOfDayScreen").activeSelf);

                // The new day's photo pocket starts empty, and the save says so.
                Until(s, () => Quests.FindQuest("Day" + (day + 1) + "Daytime").IsStarted);
                Assert.Empty(Resolve<WorldData>().MainCameraData.TodaysPhotos);
                Assert.Equal(0, Resolve<JournalManager>().CurrentDayPhotoCount);
                // The saved JSON is checked as text for an empty _todaysPhotoNames array in
                // exactly this format, spacing included.
                Assert.Contains("\"_todaysPhotoNames\": []", File.ReadAllText(Path.Combine(s.DataPath, "WorldData.json")));
            }
        }
    }
}
