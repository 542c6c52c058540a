/*
 * Checks the journal's photo pocket: which kept photos it shows and in what order, its paging by
 * six, its two-click delete, and that it reopens on its first page. Each test opens day one
 * through the JournalTests helpers. Photos are kept either by clicking the camera or through
 * KeepPhoto. The test then reaches the open cover, where the pocket lies, and opens it with
 * OpenPocket. Shown reads the six Photo slots, and the tests compare saved image names, with the
 * newest first.
 */
using System;
using System.IO;
using System.Linq;
using Flutter.Data;
using Flutter.Enums;
using Flutter.Managers;
using Flutter.Play;
using Flutter.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Flutter.Tests.JournalTests;
using static Flutter.Tests.Session;

namespace Flutter.Tests
{
    public class PhotoPocketTests
    {
        private static JournalPhotoSelectionUI Pocket => Resolve<JournalPhotoSelectionUI>();

        /// <summary>The real photos the pocket shows, in its order.</summary>
        private static string[] Shown => Enumerable.Range(0, 6).Select(i => Game.Find("Photo" + i).GetComponent<Image>())
            .Where(i => i.enabled && i.sprite.name.StartsWith("SavedImage")).Select(i => i.sprite.name).ToArray();

        /// <summary>Back past the first page leaves the cover open, with the pocket.</summary>
        private static Session CoverOpen(int photos)
        {
            var s = Opened(photos);
            // The first field must be written before the tutorial allows swiping; one swipe right
            // from the first spread then closes to the cover.
            WriteFirstField(s);
            s.Run("swipe right", "wait 4");
            return s;
        }

        private static void OpenPocket(Session s)
        {
            s.Run("aim JournalPhotoSelectionUI", "click");
            // Waits until the photos are displayed and their animation has stopped, so clicks and
            // swipes act on settled slots.
            Until(s, () => Pocket.PhotosBeingDisplayed && !Pocket.PhotosAnimating);
        }

        [Fact]
        public void ThreePhotosTakenShowInThePocketAndADeleteLeavesTwoInTheSave()
        {
            using (var s = Opened())
            {
                WriteFirstField(s);
                FinishTutorial(s);
                // The camera on the table can only be picked up once its collider is enabled.
                Until(s, () => Game.Find("QuestFirstButterflyRoot/Camera").GetComponent<Collider>().enabled);
                s.Run("aim QuestFirstButterflyRoot/Camera", "click", "wait 2", "look PlayerLight");
                var camera = Resolve<CameraUI>();
                // Each shot waits for the camera UI to stop showing the photo and for the writer
                // to finish, so three separate files are written.
                for (int i = 0; i < 3; i++)
                {
                    s.Run("click", "wait 1");
                    Until(s, () => !camera.ShowingPhoto);
                    WaitForThePhotoWriter(s);
                }
                // Two app presses and a touch-and-click on the belt ring select the book, as the
                // wait for JournalOpen below shows.
                s.Run("app", "wait 1", "app", "wait 1", "touch 0.5 0.1", "click");
                Until(s, () => BookState == BookAnimationState.JournalOpen);
                s.Run("wait 1", "swipe right", "wait 1", "swipe right", "wait 4");
                OpenPocket(s);
                // Newest first: GeneralPhoto3 was taken last.
                Assert.Equal(new[] { "SavedImage_GeneralPhoto3", "SavedImage_GeneralPhoto2", "SavedImage_GeneralPhoto1" }, Shown);

                // One page: a swipe changes nothing. One click asks for a second; App takes the question back.
                s.Run("swipe left");
                // With three photos there is one page, so the swipe starts no animation.
                Assert.False(Pocket.PhotosAnimating);
                s.Run("aim Photo1", "click");
                Assert.Equal("Click one more time to delete photo", Game.Find("InstructionText").GetComponent<Text>().text);
                // App takes back the delete question but leaves the pocket open, so the next click
                // is again a first click and all three photos remain.
                s.Run("app", "wait 1");
                Assert.True(Pocket.PhotosBeingDisplayed);
                s.Run("click", "wait 1");
                Assert.Equal(3, Shown.Length);

                s.Run("click", "wait 1");
                // The second click on GeneralPhoto2 removes it from the slots and from the saved
                // WorldData.json at once.
                Assert.Equal(new[] { "SavedImage_GeneralPhoto3", "SavedImage_GeneralPhoto1" }, Shown);
                var save = File.ReadAllText(Path.Combine(s.DataPath, "WorldData.json"));
                Assert.Contains("SavedImage_GeneralPhoto1", save);
                Assert.DoesNotContain("SavedImage_GeneralPhoto2", save);

                // The next photo (kept as CameraManager keeps it) gets a name of its own.
                KeepPhoto(s);
                // Three distinct names among today's photos show the new photo did not reuse a
                // name already there.
                Assert.Equal(3, Resolve<WorldData>().MainCameraData.TodaysPhotos.Select(p => p.name).Distinct().Count());
                s.Run("app", "wait 2");
                Assert.False(Pocket.PhotosBeingDisplayed);
            }
        }

        [Fact]
        public void PocketPagesBySixAndWrapsRound()
        {
            using (var s = CoverOpen(7))
            {
                OpenPocket(s);
                // With seven photos the first page holds the six newest, 7 down to 2.
                Assert.Equal(Enumerable.Range(2, 6).Reverse().Select(n => "SavedImage_GeneralPhoto" + n), Shown);
                // Page dots are read from PageDot0 to PageDot9, enabled ones only, so two pages
                // give exactly two dots.
                Func<string[]> dots = () => Enumerable.Range(0, 10).Select(i => Game.Find("PageDot" + i).GetComponent<Image>())
                    .Where(i => i.enabled).Select(i => i.sprite.name).ToArray();
                Assert.Equal(new[] { "CircleSelected", "CircleUnselected" }, dots());

                s.Run("swipe left", "wait 2");
                Assert.Equal(new[] { "SavedImage_GeneralPhoto1" }, Shown);
                Assert.Equal(new[] { "CircleUnselected", "CircleSelected" }, dots());
                s.Run("swipe left", "wait 2");
                // Swiping left from the last page wraps to the first, whose first slot is photo 7
                // again.
                Assert.Equal("SavedImage_GeneralPhoto7", Shown[0]);
            }
        }

        [Fact]
        public void EmptyPocketStaysShut()
        {
            using (var s = CoverOpen(0))
            {
                // With no photos the click on the pocket changes nothing: the pocket stays hidden
                // and the cover stays open.
                s.Run("aim JournalPhotoSelectionUI", "click", "wait 2");
                Assert.False(Pocket.PhotosBeingDisplayed);
                Assert.Equal(BookAnimationState.CoverOpen, BookState);
            }
        }

        [Fact]
        public void ThePocketPutAwayOnItsSecondPageOpensAgainOnItsFirst()
        {
            using (var s = Opened(7))
            {
                WriteFirstField(s);
                FinishTutorial(s);
                // Takes the book by setting the tool directly, turns back to the cover and opens
                // the pocket; it is used twice so both openings follow the same path.
                Action openPocketFromBelt = () =>
                {
                    Resolve<ToolManager>().SetCurrentTool(UITool.Book);
                    Until(s, () => BookState == BookAnimationState.JournalOpen);
                    s.Run("wait 1", "swipe right", "wait 1", "swipe right");
                    Until(s, () => BookState == BookAnimationState.CoverOpen);
                    OpenPocket(s);
                };
                openPocketFromBelt();
                s.Run("swipe left");
                Until(s, () => !Pocket.PhotosAnimating);
                Assert.Equal(new[] { "SavedImage_GeneralPhoto1" }, Shown);

                // Photos back in the pocket, the book put away and taken again: the pocket opens on its first page
                s.Run("app");
                Until(s, () => !Pocket.PhotosBeingDisplayed);
                s.Run("app");
                Until(s, () => BookState == BookAnimationState.CoverClosed);
                openPocketFromBelt();
                Assert.Equal(Enumerable.Range(2, 6).Reverse().Select(n => "SavedImage_GeneralPhoto" + n), Shown);
            }
        }
    }
}
