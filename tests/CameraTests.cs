using System.IO;
using System.Linq;
using Flutter.Characters.Butterfly;
using Flutter.Data;
using Flutter.Enums;
using Flutter.Managers;
using Flutter.Play;
using Flutter.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenject;
using static Flutter.Enums.ButterflyDocumentationState;
using static Flutter.Tests.Session;

namespace Flutter.Tests
{
    /// <summary>The camera, its photos, the keep-old-or-new choice and the to-dos of photo subjects.</summary>
    public class CameraTests
    {
        private static string TopText => Game.Find("CameraUI/TopText").GetComponent<Text>().text;

        /// <summary>The morpho's object (its number counts on across sessions in one run).</summary>
        private static string MorphoName => Object.FindObjectsOfType<ButterflyController>().First(b => b.name.StartsWith("Butterfly-BlueMorpho")).name;

        private static JournalButterflyData Morpho => Resolve<WorldData>().MainJournalData.GetButterflyData("BlueMorpho");

        /// <summary>
        /// The n-th photo of the morpho, as written under the session's data folder.
        /// </summary>
        private static bool Saved(Session s, int n) => File.Exists(Path.Combine(s.DataPath, "Photos", "SavedImage_BlueMorpho" + n + ".jpg"));

        [Fact]
        public void TheCameraDocumentsTheMorphoThenEachNewPhotoOfItOffersTheChoice()
        {
            using (var s = new Session().StartMainScene())
            {
                while (!s.Log.Contains("Completing Quest:BlueMorphoAddToJournal"))
                    s.Run("wait 1");
                // The book tutorial done and the book put away: the morpho flies to the table where the camera waits
                Resolve<QuestManager>().CompleteQuest("SwipePage");
                Resolve<ToolManager>().SetCurrentTool(UITool.Interact);
                s.Run("wait 6", "aim QuestFirstButterflyRoot/Camera", "click", "wait 2", "look " + MorphoName, "wait 1");
                // Shown on the first sight of a species not yet in the journal.
                Assert.Equal("NEW SPECIES!", TopText);

                s.Run("click", "wait 1");
                // The file is checked only once the writer has finished.
                JournalTests.WaitForThePhotoWriter(s);
                Assert.True(Saved(s, 1));
                // Masked: only these three flags must be set.
                Assert.Equal(Discovered | Photographed | PhotoRecorded, Morpho.DocumentationState & (Discovered | Photographed | PhotoRecorded));
                Assert.Equal("SavedImage_BlueMorpho1", Morpho.ImageID);
                // Checks the saved file on disk, spaced as the serializer writes it, not just the
                // data in memory.
                Assert.Contains("\"ImageID\": \"SavedImage_BlueMorpho1\"", File.ReadAllText(Path.Combine(s.DataPath, "WorldData.json")));
                Assert.NotNull(Game.Find("Journal_feedback(Clone)"));

                // Photographed again (it has flown to the stump): the choice opens, and a click meanwhile takes no photo
                s.Run("wait 10", "look " + MorphoName, "wait 1");
                Assert.Equal("Blue Morpho", TopText);
                // The second click falls while the choice is open; no third file below proves it
                // took no photo.
                s.Run("click", "wait 1", "click", "wait 7");
                var choice = Resolve<PhotoSelectionUI>();
                Assert.True(choice.CanChoose);
                JournalTests.WaitForThePhotoWriter(s);
                Assert.True(Saved(s, 2));
                Assert.False(Saved(s, 3));

                // The player points at the new photo and clicks: it replaces the journal's
                s.Run("aim PhotoSelectionUI/NewPhoto", "click", "wait 4");
                Assert.False(choice.ChoosingPhoto);
                Assert.Equal("SavedImage_BlueMorpho2", Morpho.ImageID);

                // A third photo is taken; this time the journal's photo is kept and the new one goes to today's photos
                s.Run("look " + MorphoName, "wait 1", "click", "wait 8", "aim PhotoSelectionUI/ExistingPhoto", "click", "wait 4");
                JournalTests.WaitForThePhotoWriter(s);
                Assert.True(Saved(s, 3));
                Assert.Equal("SavedImage_BlueMorpho2", Morpho.ImageID);
                Assert.Contains("SavedImage_BlueMorpho3", Resolve<WorldData>().MainCameraData._todaysPhotoNames);
            }
        }

        [Fact]
        public void ASubjectInViewIsNamedAndItsPhotoCompletesTheToDoOnlyOnItsDayAndTime()
        {
            var cases = new[]
            {
                (1, TimeOfDay.Day, "Waterfall", "Waterfall", "PhotoWaterfall", true),
                (2, TimeOfDay.Day, "Waterfall", "Waterfall", "PhotoWaterfall", false),
                (3, TimeOfDay.Day, "GlowingMushroom", "Mushroom", "PhotoMushroomDay3", false),
                (3, TimeOfDay.CloudyNight, "GlowingMushroom", "Mushroom", "PhotoMushroomDay3", true),
                (4, TimeOfDay.StormDay, "CapybaraController", null, "PhotoCapybaraDay4", false),
                (4, TimeOfDay.StormNight, "CapybaraController", null, "PhotoCapybaraDay4", true),
            };
            using (var s = Session.StartOnDay(2))
            {
                // From the day's start spot by the tent the hanging clothes stand in front of the waterfall: into the camp first
                Resolve<ToolManager>().SetCurrentTool(UITool.Teleport);
                s.Run("wait 1", "aim PathingQuadCamp", "click", "wait 1");
                Resolve<ToolManager>().SetCurrentTool(UITool.Camera);
                s.Run("wait 1");
                foreach (var (day, time, subject, name, toDo, done) in cases)
                {
                    var item = Resolve<WorldData>().MainJournalData.GetToDoItems().Find(t => t.ID == toDo);
                    // Reset each time, for a to-do met in an earlier case would pass the next one
                    // by itself.
                    item.IsComplete = false;
                    Resolve<WorldData>().CurrentDay = day;
                    Resolve<WeatherManager>().ChangeTimeOfDay(time, true);
                    Game.Find("MainPopIn").GetComponent<PopInPhoto>().ForceReset();

                    s.Run("look " + subject);
                    if (name != null)
                        Assert.Equal(name, TopText);
                    s.Run("click", "wait 1");
                    JournalTests.WaitForThePhotoWriter(s);
                    // The message names the case, for the loop gives all cases one test.
                    Assert.True(done == item.IsComplete, $"{toDo} on day {day} at {time}: {item.IsComplete}");
                }
            }
        }
    }
}
