/*
 * Checks teleporting onto path quads, snap turns from edge touches and moving onto move targets.
 * Each test resumes a cached day-2 save through Session.StartOnDay and puts the book away with the
 * App button. The tests then drive aim, click and touch commands and read PlayerRoot's transform
 * together with events and state from TeleportManager and ToolManager.
 */
using Flutter.Enums;
using Flutter.Managers;
using Flutter.Objects;
using Flutter.Play;
using UnityEngine;
using Xunit;
using Zenject;
using static Flutter.Tests.Session;

namespace Flutter.Tests
{
    /// <summary>Teleporting along the paths, snap turns and move targets (day 2: the Teleport tool is held).</summary>
    public class TeleportTests
    {
        /// <summary>
        /// Found again on every read, so it always refers to the current scene's player.
        /// </summary>
        private static PlayerRoot Player => Object.FindObjectOfType<PlayerRoot>();

        /// <summary>Day 2 begins with the book raised; the App button puts it away.</summary>
        private static Session StartOnDayTwo()
        {
            // StartOnDay plays up to day 2 only once per run and then reuses the saved text for
            // later sessions.
            var s = Session.StartOnDay(2);
            s.Run("app", "wait 2");
            return s;
        }

        [Fact]
        public void ClickingAnOpenPathTeleportsThePlayerThere()
        {
            using (var s = StartOnDayTwo())
            {
                var teleported = MapLocations.Undefined;
                // Starts as Undefined, so the value stays Undefined if no teleport fires.
                Resolve<TeleportManager>().OnTeleport += (position, location) => teleported = location;

                s.Run("aim PathingQuadCamp");
                // The target marker shows only while a path quad is aimed at.
                var marker = Game.Find("TeleportUIObject/Target");
                Assert.True(marker.activeInHierarchy);
                var spot = marker.transform.position;

                s.Run("click", "wait 0.5");
                Assert.Equal(MapLocations.Camp, teleported);
                Assert.Equal(MapLocations.Camp, Player.CurrentMapLocation);
                // The player ends PlayerHeight above the marker point, within 0.01 units.
                Assert.True((spot + Vector3.up * Resolve<GlobalSettings>().PlayerHeight - Player.transform.position).magnitude < 0.01f);
                // After a teleport, the current tool returns to Interact.
                Assert.Equal(UITool.Interact, Resolve<ToolManager>().CurrentTool);
            }
        }

        [Theory]
        [InlineData(true, true)]
        [InlineData(false, false)]
        public void ABlockedPathOrOneWithoutTheTeleportToolLeavesThePlayerWhereTheyAre(bool blocked, bool hasTeleport)
        {
            using (var s = StartOnDayTwo())
            {
                // Passing false for the second row keeps the Camp path open, so only the missing
                // tool stops that teleport.
                Object.FindObjectOfType<PathingManager>().SetPathBlocked(MapLocations.Camp, blocked);
                if (!hasTeleport)
                    Resolve<ToolManager>().RemoveTool(UITool.Teleport);
                var teleported = false;
                Resolve<TeleportManager>().OnTeleport += (position, location) => teleported = true;
                var before = Player.transform.position;

                s.Run("aim PathingQuadCamp", "click", "wait 0.5");
                Assert.False(teleported);
                Assert.Equal(before, Player.transform.position);
            }
        }

        [Fact]
        public void EdgeClicksTurnThePlayerLeftAndRightOnlyWithTheTeleportTool()
        {
            using (var s = StartOnDayTwo())
            {
                var turns = 0;
                Resolve<TeleportManager>().OnRotate += () => turns++;
                s.Run("aim PlayerLight");
                // A touch at x 0.1 turns left and one at 0.9 turns right. The third row first
                // removes the Teleport tool, and that removal lasts for the rest of the test.
                foreach (var (touch, turn, hasTeleport) in new[] { ("0.1", -22.5f, true), ("0.9", 22.5f, true), ("0.9", 0f, false) })
                {
                    if (!hasTeleport)
                        Resolve<ToolManager>().RemoveTool(UITool.Teleport);
                    var before = Player.transform.rotation.eulerAngles.y;
                    s.Run("touch " + touch + " 0.5", "click");
                    // Maps the yaw change into -180..180. For example, going from 350 to 12.5
                    // gives (12.5 - 350 + 540) % 360 - 180 = 22.5.
                    Assert.Equal(turn, ((Player.transform.rotation.eulerAngles.y - before + 540f) % 360f) - 180f, 3);
                }
                // Only the two turns made with the tool raise OnRotate.
                Assert.Equal(2, turns);
            }
        }

        [Fact]
        public void ClickingTheChairMovesThePlayerToItsSpotFacingItsWay()
        {
            using (var s = StartOnDayTwo())
            {
                var chair = Game.Find("CampChairAnimation");
                s.Run("aim CampChairAnimation", "click", "wait 0.5");
                // On the chair, the player sits 0.67 of PlayerHeight above the chair's position
                // and faces its MoveRotation.
                var expected = chair.transform.position + Vector3.up * Resolve<GlobalSettings>().PlayerHeight * 0.67f;
                Assert.True((expected - Player.transform.position).magnitude < 0.01f);
                Assert.Equal(chair.GetComponent<Flutter.Objects.Custom.MoveTarget>().MoveRotation, Player.transform.rotation.eulerAngles.y, 3);
            }
        }
    }
}
