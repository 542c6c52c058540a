/*
 * Checks that a first start on an empty folder begins a clean day one and writes WorldData.json,
 * and that a second start on the same folder loads that save without completing GameStart again.
 */
using System.IO;
using Flutter.Play;
using UnityEngine.UI;
using Xunit;

namespace Flutter.Tests
{
    public class StartTests
    {
        [Fact]
        public void NewGameStartsDayOneAndASecondStartResumesIt()
        {
            var data = Path.Combine(Path.GetTempPath(), "flutter-start-" + System.Guid.NewGuid().ToString("N"));
            try
            {
                using (var first = new Session(data).StartMainScene())
                {
                    Assert.Contains("LoadState failed - starting clean game", first.Log);
                    Assert.Contains("Activating Quest Quest:Day1Daytime", first.Log);
                    Assert.Equal("Day 1", Game.Find("StartOfDayScreen/Header").GetComponent<Text>().text);
                    first.Run("quit");
                }
                Assert.True(File.Exists(Path.Combine(data, "WorldData.json")));
                using (var second = new Session(data).StartMainScene())
                {
                    Assert.Contains("LoadState Succeded", second.Log);
                    Assert.DoesNotContain("Completing Quest:GameStart", second.Log);
                }
            }
            finally
            {
                // Session does not delete a folder it was given, so the folder is removed here
                // even when an assertion fails.
                Directory.Delete(data, true);
            }
        }
    }
}
