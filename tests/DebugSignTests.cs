/*
 * Drives the debug signposts with scripted key and pointer commands. The D key shows the Signposts
 * object, and clicking a sign either cycles its setting or changes the day or scene. Each test
 * then checks the sign texts, the log and the game services. The day-change checks read only the
 * log after the "Removed journal entries to day N" line, so they count only the quests activated
 * after the reset.
 */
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
using static Flutter.Tests.Session;

namespace Flutter.Tests
{
    /// <summary>The debug signs, shown and hidden with the D key.</summary>
    public class DebugSignTests
    {
        /// <summary>
        /// Each sign's label is the Text under Signposts/&lt;sign&gt;/Text.
        /// </summary>
        private static string SignText(string sign) => Game.Find("Signposts/" + sign + "/Text").GetComponent<Text>().text;

        /// <summary>Day 1 with the book put away: the pointer can click the signs.</summary>
        private static Session StartPointing()
        {
            var s = new Session().StartMainScene();
            // The interact tool lets clicks reach the signs.
            Resolve<ToolManager>().SetCurrentTool(UITool.Interact);
            return s;
        }

        [Fact]
        public void KeyDShowsTheSignsThatChangeTheReachAndTheDay()
        {
            using (var s = StartPointing())
            {
                Assert.False(Game.Find("Signposts").activeSelf);
                s.Run("key D", "wait 1");
                Assert.True(Game.Find("Signposts").activeSelf);
                Assert.Equal("Current Day: 1", SignText("CurrentDaySign"));

                s.Run("aim ChangeRaycastDistance", "click");
                // One click takes the reach from its starting 20 to 25. The sign's text and the
                // ToolManager value must agree.
                Assert.StartsWith("Current RayCast Distance: 25", SignText("ChangeRaycastDistance"));
                Assert.Equal(25f, Resolve<ToolManager>().GetRaycastDistance());

                // Eight seconds covers the day change and its start-of-day screen.
                s.Run("aim ChangeCurrentDay3", "click", "wait 8");
                Assert.Contains("Removed journal entries to day 3", s.Log);
                Assert.Equal(3, Resolve<WorldData>().CurrentDay);
                Assert.Equal("Day 3", Game.Find("StartOfDayScreen/Header").GetComponent<Text>().text);
                Assert.True(Resolve<QuestManager>().FindQuest("DayIntro3").IsComplete);
            }
        }

        [Fact]
        public void HiddenSignsTakeNoClicksShownOnesCycleTheirSetting()
        {
            using (var s = StartPointing())
            {
                // While the signs are hidden, clicks on them change nothing. The two-second wait
                // gives a day change time to show in the log if one had started.
                s.Run("aim ChangeRaycastDistance", "click", "aim ChangeCurrentDay3", "click", "wait 2");
                Assert.False(Game.Find("Signposts").activeSelf);
                Assert.StartsWith("Current RayCast Distance: 20", SignText("ChangeRaycastDistance"));
                Assert.DoesNotContain("Removed journal entries", s.Log);

                s.Run("key D");
                // Each sign's expected settings are listed in click order. The reach, starting at
                // 20, goes to 25, then 30, then wraps to 3.
                var cycles = new[]
                {
                    ("ChangeControllerSign", "Model: DebugLine|Model: None|Model: GoogleModel"),
                    ("ChangePointerCursor", "Cursor: Dot|Cursor: ColoredDot|Cursor: None|Cursor: Icon"),
                    ("ChangeRaycastDistance", "RayCast Distance: 25|RayCast Distance: 30|RayCast Distance: 3"),
                };
                foreach (var (sign, settings) in cycles)
                {
                    s.Run("aim " + sign);
                    foreach (var setting in settings.Split('|'))
                    {
                        s.Run("click");
                        // Newlines become spaces, and a space is required after the setting, so
                        // "RayCast Distance: 3 " can't match a text showing 30.
                        Assert.StartsWith("Current " + setting + " ", SignText(sign).Replace("\n", " "));
                    }
                }
            }
        }

        /// <summary>The day starts over with the quests before it done, its first quests (its time of day, its to-do list)
        /// begun and later ones not; day 1 takes the camera back.</summary>
        [Theory]
        [InlineData(1, "DayIntro1", "EndOfDay1", "ToDoItemsDay1", false)]
        [InlineData(4, "EndOfDay3", "EndOfDay4", "ToDoDay4", true)]
        public void ChangingTheDayResetsQuestsAndToolsToThatDay(int day, string done, string notBegun, string toDos, bool allTools)
        {
            using (var s = StartPointing())
            {
                // The camera is picked up first, so the day-1 case can show that the day change
                // takes it back.
                Game.Find("QuestFirstButterflyRoot/Camera").GetComponent<CameraModel>().OnTargetClick();
                Resolve<ToolManager>().SetCurrentTool(UITool.Interact);
                s.Run("key D", "aim ChangeCurrentDay" + day, "click", "wait 8");
                var reset = s.Log.IndexOf("Removed journal entries to day " + day);
                // The reset line must be found in the log, and the quest checks below search only
                // the text after it.
                Assert.True(reset > 0);
                Assert.Contains("Activating Quest Quest:DayIntro" + day, s.Log.Substring(reset));
                Assert.Contains("Activating Quest Quest:" + toDos, s.Log.Substring(reset));
                // The log must not report a quest with a wrongly set ID after the reset.
                Assert.DoesNotContain("A Quest ID has not been set correctly", s.Log);
                var quests = Resolve<QuestManager>();
                Assert.Equal(day, Resolve<WorldData>().CurrentDay);
                Assert.Equal("Day " + day, Game.Find("StartOfDayScreen/Header").GetComponent<Text>().text);
                Assert.True(quests.FindQuest(done).IsComplete);
                Assert.False(quests.FindQuest(notBegun).IsStarted);
                Assert.True(quests.FindQuest("Day" + day + "Daytime").IsStarted);
                var tools = Resolve<ToolManager>().AvailableTools;
                Assert.Contains(UITool.Book, tools);
                // Book stays available on every day, while the camera and inspect stick are there
                // only on day 4.
                Assert.Equal(allTools, tools.Contains(UITool.Camera));
                Assert.Equal(allTools, tools.Contains(UITool.InspectStick));
            }
        }

        [Theory]
        [InlineData("ChangeScene", "EntryScene")]
        [InlineData("ResetButton", "ExitScene")]
        public void SceneSignsLeaveTheGame(string sign, string scene)
        {
            using (var s = StartPointing())
            {
                // Three seconds gives the scene load time before the active scene is read.
                s.Run("key D", "aim " + sign, "click", "wait 3");
                Assert.Equal(scene, SceneManager.GetActiveScene().name);
            }
        }
    }
}
