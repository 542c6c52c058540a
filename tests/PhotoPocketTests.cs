using System;
using System.IO;
using System.Linq;
using Flutter.Data;
using Flutter.Enums;
using Flutter.Managers;
using Flutter.Play;
using Flutter.Quest;
using Flutter.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenject;
using Object = UnityEngine.Object;

namespace Flutter.Tests
{
    public class PhotoPocketTests
    {
        private static T Resolve<T>() => Object.FindObjectOfType<SceneContext>().Container.Resolve<T>();

        private static JournalManager Journal => Resolve<JournalManager>();

        private static JournalPhotoSelectionUI Pocket => Resolve<JournalPhotoSelectionUI>();

        private static BookAnimationState BookState => Resolve<JournalModel>().BookState;

        /// <summary>The real photos the pocket shows, in its order.</summary>
        private static string[] Shown => Enumerable.Range(0, 6).Select(i => Game.Find("Photo" + i).GetComponent<Image>())
            .Where(i => i.enabled && i.sprite.name.StartsWith("SavedImage")).Select(i => i.sprite.name).ToArray();

        private static void Until(Session s, Func<bool> condition)
        {
            for (int i = 0; i < 120 && !condition(); i++)
                s.Run("wait 0.5");
            Assert.True(condition());
        }

        /// <summary>Day 1 as play/ starts it, with photos of nothing in particular (kept as CameraManager keeps them) taken
        /// before the tutorial raises the journal; then the morning log is written in and pages may be turned.</summary>
        private static Session Day1(int photos)
        {
            var s = new Session();
            s.Game.Start();
            s.Run("wait 3", "click");
            Until(s, () => s.Log.Contains("Activating Quest Quest:SwipePage"));
            var world = Resolve<WorldData>();
            for (int i = 0; i < photos; i++)
            {
                world.AddPhotoToTodaysPhotos(world.MainCameraData.SaveNewImage("", new Texture2D(8, 8)));
                s.Run("wait 0.2"); // the JPG is written in the background, one at a time
            }
            Until(s, () => Journal.CurrentPageID == "DiaryIntro1" && BookState == BookAnimationState.JournalOpen);
            s.Run("wait 1", "aim RightPage/Text1/ClickableText", "click");
            Until(s, () => Journal.InitialSwipe);
            return s;
        }

        /// <summary>Back past the first page leaves the cover open, with the pocket.</summary>
        private static Session CoverOpen(int photos)
        {
            var s = Day1(photos);
            s.Run("swipe right", "wait 4");
            return s;
        }

        /// <summary>The rest of the tutorial: the blue morpho's fact written in, the journal put away.</summary>
        private static void FinishTutorial(Session s)
        {
            Until(s, () => Journal.IsButterflyDocumented("BlueMorpho", ButterflyDocumentationState.Discovered));
            s.Run("wait 1", "swipe left", "wait 1", "aim RightPage/Image2/Butterfly Bookmark", "click", "wait 2");
            s.Run("aim LeftPage/Text2/ClickableText", "click", "wait 7", "app", "wait 3");
        }

        private static void OpenPocket(Session s)
        {
            s.Run("aim JournalPhotoSelectionUI", "click");
            Until(s, () => Pocket.PhotosBeingDisplayed && !Pocket.PhotosAnimating);
        }

        [Fact]
        public void ThreePhotosTakenShowInThePocketAndADeleteLeavesTwoInTheSave()
        {
            using (var s = Day1(0))
            {
                FinishTutorial(s);
                Until(s, () => Game.Find("QuestFirstButterflyRoot/Camera").GetComponent<Collider>().enabled);
                s.Run("aim QuestFirstButterflyRoot/Camera", "click", "wait 2", "look PlayerLight");
                var camera = Resolve<CameraUI>();
                for (int i = 0; i < 3; i++)
                {
                    s.Run("click", "wait 1");
                    Until(s, () => !camera.ShowingPhoto);
                }
                s.Run("app", "wait 1", "app", "wait 1", "touch 0.5 0.1", "click");
                Until(s, () => BookState == BookAnimationState.JournalOpen);
                s.Run("wait 1", "swipe right", "wait 1", "swipe right", "wait 4");
                OpenPocket(s);
                Assert.Equal(new[] { "SavedImage_GeneralPhoto3", "SavedImage_GeneralPhoto2", "SavedImage_GeneralPhoto1" }, Shown);

                // One page: a swipe changes nothing. One click asks for a second; App takes the question back.
                s.Run("swipe left");
                Assert.False(Pocket.PhotosAnimating);
                s.Run("aim Photo1", "click");
                Assert.Equal("Click one more time to delete photo", Game.Find("InstructionText").GetComponent<Text>().text);
                s.Run("app", "wait 1");
                Assert.True(Pocket.PhotosBeingDisplayed);
                s.Run("click", "wait 1");
                Assert.Equal(3, Shown.Length);

                s.Run("click", "wait 1");
                Assert.Equal(new[] { "SavedImage_GeneralPhoto3", "SavedImage_GeneralPhoto1" }, Shown);
                var save = File.ReadAllText(Path.Combine(s.DataPath, "WorldData.json"));
                Assert.Contains("SavedImage_GeneralPhoto1", save);
                Assert.DoesNotContain("SavedImage_GeneralPhoto2", save);

                // The next photo (kept as CameraManager keeps it) gets a name of its own.
                var photos = Resolve<WorldData>().MainCameraData;
                Assert.True(photos.AddPhotoToTodaysPhotos(photos.SaveNewImage("", new Texture2D(8, 8))));
                Assert.Equal(3, photos.TodaysPhotos.Select(p => p.name).Distinct().Count());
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
                Assert.Equal(Enumerable.Range(2, 6).Reverse().Select(n => "SavedImage_GeneralPhoto" + n), Shown);
                Func<string[]> dots = () => Enumerable.Range(0, 10).Select(i => Game.Find("PageDot" + i).GetComponent<Image>())
                    .Where(i => i.enabled).Select(i => i.sprite.name).ToArray();
                Assert.Equal(new[] { "CircleSelected", "CircleUnselected" }, dots());

                s.Run("swipe left", "wait 2");
                Assert.Equal(new[] { "SavedImage_GeneralPhoto1" }, Shown);
                Assert.Equal(new[] { "CircleUnselected", "CircleSelected" }, dots());
                s.Run("swipe left", "wait 2");
                Assert.Equal("SavedImage_GeneralPhoto7", Shown[0]);
            }
        }

        [Fact]
        public void EmptyPocketStaysShut()
        {
            using (var s = CoverOpen(0))
            {
                s.Run("aim JournalPhotoSelectionUI", "click", "wait 2");
                Assert.False(Pocket.PhotosBeingDisplayed);
                Assert.Equal(BookAnimationState.CoverOpen, BookState);
            }
        }

        [Fact]
        public void FavouritePhotoOfTheDayGoesIntoTheDiaryAndOntoItsPage()
        {
            using (var s = Day1(3))
            {
                // The day's objectives done at night: the tent ends the day and opens the journal on the night log.
                FinishTutorial(s);
                Resolve<WeatherManager>().ChangeTimeOfDay(TimeOfDay.Night, true);
                Resolve<QuestManager>().CompleteQuest("Day1ObjectivesComplete");
                s.Run("aim CampTentAnimation", "click");
                Until(s, () => Journal.CurrentPageID == "DiaryEndOfDay1" && BookState == BookAnimationState.JournalOpen);
                s.Run("wait 1", "aim RightPage/Image1/ClickableText", "click");
                Until(s, () => Pocket.PhotosBeingDisplayed && !Pocket.PhotosAnimating);

                s.Run("aim Photo1", "click");
                Assert.Equal("Click one more time to add to journal", Game.Find("InstructionText").GetComponent<Text>().text);
                s.Run("click");
                Until(s, () => BookState == BookAnimationState.JournalOpen);
                s.Run("wait 1");
                var diary = Resolve<WorldData>().MainJournalData.GetDiaryData("DiaryEndOfDay1");
                Assert.Equal("SavedImage_GeneralPhoto2", diary.PhotoID);
                Assert.True((diary.EntryState & DiaryEntryState.PhotoEntered) != 0);
                var page = Game.Find("RightPage").GetComponentsInChildren<Image>().Select(i => i.sprite?.name).ToArray();
                Assert.Contains("SavedImage_GeneralPhoto2", page);
                Assert.Contains("FavePhoto_Illustration_Day1", page);
            }
        }
    }
}
