/*
 * Checks that play is written to the save folder and that a new start on the same folder resumes
 * it. In each test, a first Session plays or changes something and quits, and then either a second
 * Session on the same folder checks what came back, or the test reads WorldData.json with
 * JsonUtility. Both sessions share the per-test folder in _data. Session deletes only folders it
 * made itself, so this class's Dispose removes _data.
 */
using System;
using System.IO;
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
    /// <summary>The game saves as it is played and a new start resumes it.</summary>
    public class SaveTests : IDisposable
    {
        /// <summary>
        /// A new GUID per instance, and xUnit builds a new instance for each test case, so every
        /// test and every InlineData row gets its own empty folder.
        /// </summary>
        private readonly string _data = Path.Combine(Path.GetTempPath(), "flutter-save-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // Directory.Delete throws on a missing folder, so the check covers a test that failed
            // before any session created it.
            if (Directory.Exists(_data))
                Directory.Delete(_data, true);
        }

        [Fact]
        public void TheJournalEntryPhotoToolsAndQuestComeBackAfterQuitting()
        {
            using (var first = new Session(_data).StartMainScene())
            {
                // Opens the journal and clicks the clickable text on its right page; the second
                // session expects that text to be gone.
                first.Run("aim JournalModel", "click", "wait 3", "aim RightPage/Text1/ClickableText", "click", "wait 2");
                // The quest camera is triggered by calling its click handler directly rather than
                // by aiming at it.
                Game.Find("QuestFirstButterflyRoot/Camera").GetComponent<CameraModel>().OnTargetClick();
                // The morpho on the book goes into the journal; the photo of the signs behind the player into the pocket
                first.Run("wait 1", "click", "wait 10", "look ChangeRaycastDistance", "wait 1", "click", "wait 3", "quit");
            }
            // The photo is read back from its file: make it one the game could not have drawn itself
            var red = new Texture2D(4, 4);
            // Sets all 16 pixels, with i % 4 as the column and i / 4 as the row; for example, i =
            // 6 sets (2, 1).
            for (int i = 0; i < 16; i++)
                red.SetPixel(i % 4, i / 4, Color.red);
            // Overwrites the photo the first session saved, so the Photos folder must already
            // exist from that run. At JPEG quality 100, the decoded pixel stays red enough for the
            // r > 0.9 and g < 0.1 check below.
            File.WriteAllBytes(Path.Combine(_data, "Photos", "SavedImage_GeneralPhoto1.jpg"), red.EncodeToJPG(100));

            using (var second = new Session(_data).StartMainScene())
            {
                Assert.Contains("LoadState Succeded", second.Log);
                var quests = Resolve<QuestManager>();
                // The quest state left by the first session's steps: SwipePage is started but not
                // done, and PhotographMorpho has not begun.
                Assert.True(quests.FindQuest("SwipePage").IsStarted);
                Assert.False(quests.FindQuest("SwipePage").IsComplete);
                Assert.False(quests.FindQuest("PhotographMorpho").IsStarted);
                Assert.Contains(UITool.Camera, Resolve<ToolManager>().AvailableTools);

                second.Run("wait 2");
                Assert.Equal("Arrived at the clearing this morning. The air is warm and full of wings. My journal and camera are ready.",
                    Game.Find("RightPage/Text1").GetComponent<Text>().text);
                // The clickable text clicked before quitting is not recreated on resume.
                Assert.Null(Game.Find("RightPage/Text1/ClickableText"));
                var photo = Game.Find("JournalPhotoSelectionUI/Photo0").GetComponent<Image>().sprite;
                // The sprite takes the file name without its extension. A width of 4 shows the
                // game loaded the overwritten file rather than its own capture.
                Assert.Equal("SavedImage_GeneralPhoto1", photo.name);
                Assert.Equal(4, photo.texture.width);
                Assert.True(photo.texture.GetPixel(1, 1).r > 0.9f && photo.texture.GetPixel(1, 1).g < 0.1f);

                // Opens the morpho page directly to check the photo taken of the morpho in the
                // first session.
                Resolve<JournalManager>().OpenButterflyPage("BlueMorpho");
                second.Run("wait 3");
                Assert.Equal("SavedImage_BlueMorpho1", Game.Find("LeftPage/Image1").GetComponent<Image>().sprite.name);
            }
        }

        /// <summary>
        /// One row is truncated JSON; the other is well formed but marked invalid.
        /// </summary>
        [Theory]
        [InlineData("{\"QuestStatusEntries\": [ {\"ID\": \"GameStart\", ")]
        [InlineData("{\"DataValid\": false}")]
        public void AnUnreadableSaveStartsACleanGame(string save)
        {
            // The bad save must exist before the session starts, so the folder is made here first.
            Directory.CreateDirectory(_data);
            File.WriteAllText(Path.Combine(_data, "WorldData.json"), save);
            using (var s = new Session(_data).StartMainScene())
            {
                Assert.Contains("LoadState failed - starting clean game", s.Log);
                Assert.Contains("Activating Quest Quest:Day1Daytime", s.Log);
                Assert.Equal(1, Resolve<WorldData>().CurrentDay);
            }
            // After the session ends, the game has written a fresh save over the bad one. It is
            // read into a new WorldData to check the save is valid and GameStart is done.
            var written = new WorldData();
            JsonUtility.FromJsonOverwrite(File.ReadAllText(Path.Combine(_data, "WorldData.json")), written);
            Assert.True(written.DataValid);
            Assert.Contains(written.QuestStatusEntries, q => q.ID == "GameStart" && q.IsComplete);
        }

        [Fact]
        public void ALaterDayResumesWithItsDoneQuestsToolsAndFriendship()
        {
            using (var first = new Session(_data).StartMainScene())
            {
                // The day-3 debug sign moves the game to day 3; the wait lets the change settle
                // before the quest is completed.
                Game.Find("ChangeCurrentDay3").GetComponent<ChangeCurrentDay>().OnTargetClick();
                first.Run("wait 8");
                Resolve<QuestManager>().CompleteQuest("FeedCapybara");
                first.Run("wait 2", "quit");
            }
            using (var second = new Session(_data).StartMainScene())
            {
                Assert.Equal(3, Resolve<WorldData>().CurrentDay);
                Assert.Equal(3, Resolve<WorldData>().CapybaraStats.FriendshipLevel);
                // On resume, the day's intro quest is not played again.
                Assert.DoesNotContain("Activating Quest Quest:DayIntro3", second.Log);
                Assert.True(Resolve<QuestManager>().FindQuest("FeedCapybara").IsComplete);
                Assert.True(Resolve<QuestManager>().FindQuest("UnlockCramers88").IsStarted);
                var tools = Resolve<ToolManager>().AvailableTools;
                Assert.True(tools.Contains(UITool.Book) && tools.Contains(UITool.Camera) && tools.Contains(UITool.InspectStick));
            }
        }

        [Fact]
        public void TheDayIsWrittenToTheSave()
        {
            using (var first = new Session(_data).StartMainScene())
            {
                Game.Find("ChangeCurrentDay3").GetComponent<ChangeCurrentDay>().OnTargetClick();
                first.Run("wait 1", "quit");
            }
            // Only one second passes before quitting, yet the saved day is already 3.
            var written = new WorldData();
            JsonUtility.FromJsonOverwrite(File.ReadAllText(Path.Combine(_data, "WorldData.json")), written);
            Assert.Equal(3, written.CurrentDay);
        }
    }
}
