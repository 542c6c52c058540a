using System;
using System.IO;
using System.Linq;
using Flutter.Enums;
using Flutter.Managers;
using Flutter.Play;
using Flutter.UI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Zenject;
using Object = UnityEngine.Object;

namespace Flutter.Tests
{
    public class JournalTests
    {
        private static T Resolve<T>() => Object.FindObjectOfType<SceneContext>().Container.Resolve<T>();

        private static JournalManager Journal => Resolve<JournalManager>();

        private static BookAnimationState BookState => Resolve<JournalModel>().BookState;

        private static string Text(string path) => Game.Find(path).GetComponent<Text>().text;

        /// <summary>Lets the game run until the condition holds (at most a minute of game time).</summary>
        private static void Until(Session s, Func<bool> condition)
        {
            for (int i = 0; i < 120 && !condition(); i++)
                s.Run("wait 0.5");
            Assert.True(condition());
        }

        /// <summary>Day 1: the tutorial raises the journal open on the day's first pages.</summary>
        private static Session Opened()
        {
            var s = new Session().StartMainScene();
            Until(s, () => Journal.CurrentPageID == "DiaryIntro1" && BookState == BookAnimationState.JournalOpen);
            s.Run("wait 1");
            return s;
        }

        /// <summary>Writes in the morning log, then waits until the tutorial lets pages be turned.</summary>
        private static void WriteFirstField(Session s)
        {
            s.Run("aim RightPage/Text1/ClickableText", "click");
            Until(s, () => Journal.InitialSwipe);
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
                Assert.Equal(DiaryEntryState.Invalid, Journal.GetDiaryState("DiaryIntro1") & DiaryEntryState.FirstPageEntered);

                WriteFirstField(s);
                Assert.True((Journal.GetDiaryState("DiaryIntro1") & DiaryEntryState.FirstPageEntered) != 0);

                s.Run("swipe left", "wait 2");
                Assert.Equal("3", Text("LeftPage/PageNumber"));
                Assert.Equal("TODO LIST", Text("LeftPage/Text"));
                Assert.Contains("Photograph the blue butterfly", Game.Find("LeftPage").GetComponentsInChildren<Text>().Select(t => t.text));

                // Back on the first pages, the log is drawn written in: no glowing field any more.
                s.Run("swipe right", "wait 2");
                Assert.Equal("DiaryIntro1", Journal.CurrentPageID);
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
                var expected = new[] { ("DiaryIndex1", "3"), ("DiaryCapybara1", "5"), ("BlueMorpho", "7"), ("DidoLongwing", "9"), ("Nightfighter", "11"), ("DiaryEndOfDay1", "13") };
                foreach (var (page, number) in expected)
                {
                    s.Run("swipe left", "wait 1");
                    Assert.Equal(page, Journal.CurrentPageID);
                    Assert.Equal(number, Text("LeftPage/PageNumber"));
                }
                s.Run("swipe left", "wait 1");
                Assert.Equal("DiaryEndOfDay1", Journal.CurrentPageID);

                s.Run("aim Day1", "click", "wait 1");
                Assert.Equal("DiaryIndex1", Journal.CurrentPageID);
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
                Until(s, () => Journal.IsButterflyDocumented("BlueMorpho", ButterflyDocumentationState.Discovered));
                s.Run("wait 1", "swipe left", "wait 1", "aim RightPage/Image2/Butterfly Bookmark", "click", "wait 2");
                Assert.Equal("BlueMorpho", Journal.CurrentPageID);

                s.Run("aim LeftPage/Text2/ClickableText", "click");
                Assert.True(Journal.IsButterflyDocumented("BlueMorpho", ButterflyDocumentationState.FactRecorded));
                s.Run("wait 7", "app", "wait 3");
                Assert.Contains("Completing Quest:SwipePage", s.Log);
                Assert.Equal(UITool.Interact, Resolve<ToolManager>().CurrentTool);

                var page = Journal.CurrentPageID;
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
                s.Run("swipe right", "wait 4", "aim JournalCreditsButton", "click", "wait 4");
                Assert.Equal("CREDITS", Text("LeftPage/Text"));
                s.Run("swipe left", "wait 1", "swipe left", "wait 1");
                Assert.Equal("CreditsGoogle", Journal.CurrentPageID);
                s.Run("swipe right", "wait 1");
                Assert.Equal("CreditsAudio", Journal.CurrentPageID);
                Assert.Equal("AUDIO DESIGN BY", Text("LeftPage/Text"));
                s.Run("swipe right", "wait 1", "swipe right", "wait 4");
                Assert.Equal(BookAnimationState.CoverOpen, BookState);

                s.Run("aim JournalSettingsButton", "click", "wait 4");
                Assert.Equal("SETTINGS", Text("LeftPage/Text"));
                s.Run("aim LeftPage/Image1/Butterfly Bookmark", "click", "wait 1");
                Assert.True(Game.Find("ResetGame").activeSelf);
                Assert.True(File.Exists(Path.Combine(s.DataPath, "WorldData.json")));

                s.Run("click", "wait 1");
                Assert.False(File.Exists(Path.Combine(s.DataPath, "WorldData.json")));
                Assert.Equal("EntryScene", SceneManager.GetActiveScene().name);
            }
        }
    }
}
