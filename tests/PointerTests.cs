/*
 * Checks the controller pointer's icon over targets and the radial tool belt opened with the App
 * button, on day two when the belt holds every tool. Each test begins with StartInteracting, which
 * puts the raised book away so the Interact tool is in hand. It then aims, touches and clicks
 * through the session. Its checks read the pointer sprite name, the RadialUI objects and the
 * ToolManager's current tool.
 */
using Flutter.Enums;
using Flutter.Managers;
using Flutter.Play;
using UnityEngine;
using Xunit;
using Zenject;
using static Flutter.Tests.Session;

namespace Flutter.Tests
{
    /// <summary>Pointing, clicking and switching tools with the controller (day 2: the belt holds every tool).</summary>
    public class PointerTests
    {
        private static string PointerIcon()
        {
            var sprite = Game.Find("PointerObject/PointerSprite").GetComponent<SpriteRenderer>();
            // Null when the sprite renderer is disabled or has no sprite, so a hidden pointer and
            // an empty one look the same to the tests.
            return sprite.enabled && sprite.sprite != null ? sprite.sprite.name : null;
        }

        /// <summary>Day 2 begins with the book raised; the App button puts it away.</summary>
        private static Session StartInteracting()
        {
            var s = Session.StartOnDay(2);
            s.Run("app", "wait 2");
            // Interact in hand is the starting state every test here relies on.
            Assert.Equal(UITool.Interact, Resolve<ToolManager>().CurrentTool);
            return s;
        }

        [Fact]
        public void PointClickAndSwitchToTheCameraAndBack()
        {
            using (var s = StartInteracting())
            {
                var tools = Resolve<ToolManager>();
                s.Run("aim FireBranch");
                // The FireBranch is a drag target, shown by the 08_Drag icon.
                Assert.Equal("08_Drag", PointerIcon());

                s.Run("app");
                Assert.True(Game.Find("RadialUI").activeSelf);
                // While the belt is open the App button's label reads Cancel; once the belt closes
                // it reads Toolbelt, as checked below.
                Assert.Equal("Cancel", Game.Find("ControllerVisual/Canvas/AppButtonInside/Text").GetComponent<UnityEngine.UI.Text>().text);
                // The touch position 0.76 0.65 picks the camera's slot on the ring.
                s.Run("touch 0.76 0.65", "click", "wait 1");
                Assert.Equal(UITool.Camera, tools.CurrentTool);
                Assert.True(Game.Find("CameraUI").activeSelf);
                Assert.False(Game.Find("RadialUI").activeSelf);

                // App with the camera in hand goes back to Interact rather than opening the belt
                // again.
                s.Run("app", "wait 1");
                Assert.Equal(UITool.Interact, tools.CurrentTool);
                Assert.Equal("Toolbelt", Game.Find("ControllerVisual/Canvas/AppButtonInside/Text").GetComponent<UnityEngine.UI.Text>().text);
            }
        }

        [Fact]
        public void ThePointerTakesTheNearestTargetsIconAndLosesItWhenBlocked()
        {
            using (var s = StartInteracting())
            {
                // Straight from a dragable to an animal whose pointer type is NoTool: the drag icon must not stay
                s.Run("aim FireBranch", "aim ToucanController");
                Assert.Equal("00_NoTool", PointerIcon());

                // A dragable put between the controller and the toucan is nearer: its icon wins
                var toucan = Game.Find("ToucanController").GetComponent<Collider>().bounds.center;
                var hand = Game.Find("PlayerRoot/GvrControllerPointer").transform.position;
                var branch = Game.Find("FireBranch");
                // The branch is moved halfway along the line from the controller to the toucan's
                // collider centre and lowered 0.05 units, so it lies between them.
                branch.transform.position = Vector3.Lerp(hand, toucan, 0.5f) - Vector3.up * 0.05f;
                // A short wait lets the pointer pick up the moved branch.
                s.Run("wait 0.2");
                Assert.Equal("08_Drag", PointerIcon());

                // Made untargetable, it hides what lies behind it
                branch.GetComponent<Flutter.Interaction.DragableObject>().IsTargetable = false;
                s.Run("wait 0.2");
                Assert.Equal("00_NoTool", PointerIcon());
                s.Run("click");
                // Clicking with the untargetable branch in the way leaves the tool unchanged.
                Assert.Equal(UITool.Interact, Resolve<ToolManager>().CurrentTool);
            }
        }

        [Fact]
        public void TheAppButtonOpensNothingWhenTheBeltIsEmpty()
        {
            using (var s = StartInteracting())
            {
                var tools = Resolve<ToolManager>();
                // With Book, Camera and InspectStick removed the belt is empty, and App then
                // neither switches tool nor shows RadialUI.
                foreach (var tool in new[] { UITool.Book, UITool.Camera, UITool.InspectStick })
                    tools.RemoveTool(tool);
                s.Run("app");
                Assert.Equal(UITool.Interact, tools.CurrentTool);
                Assert.False(Game.Find("RadialUI").activeSelf);
            }
        }

        [Fact]
        public void TheBeltOffersOnlyTheToolsHeld()
        {
            using (var s = StartInteracting())
            {
                var tools = Resolve<ToolManager>();
                tools.RemoveTool(UITool.Camera);
                s.Run("app");
                // The removed tool's slot is hidden rather than left blank.
                Assert.False(Game.Find("RadialUI/Camera").activeSelf);
                // two tools: the Book at the top, the InspectStick at the bottom of the ring
                s.Run("touch 0.5 0.8", "click", "wait 1");
                Assert.Equal(UITool.InspectStick, tools.CurrentTool);
            }
        }

        [Fact]
        public void TheToolInHandTakenAwayIsPutAway()
        {
            using (var s = StartInteracting())
            {
                var tools = Resolve<ToolManager>();
                s.Run("app", "touch 0.76 0.65", "click", "wait 1");
                Assert.True(Game.Find("CameraUI").activeSelf);
                tools.RemoveTool(UITool.Camera);
                // Removing the tool in hand switches both CurrentTool and the active tool manager
                // back to Interact at once, while the camera UI only closes after some game time,
                // hence the bounded wait.
                Assert.Equal(UITool.Interact, tools.CurrentTool);
                Assert.Equal(UITool.Interact, tools.CurrentToolManager.ToolType);
                JournalTests.Until(s, () => !Game.Find("CameraUI").activeSelf);
            }
        }
    }
}
