using System.IO;
using System.Linq;
using Flutter.Characters.Capybara;
using Flutter.Data;
using Flutter.Managers;
using Flutter.Play;
using UnityEngine;
using Xunit;
using Zenject;

namespace Flutter.Tests
{
    public class CapybaraTests
    {
        [Fact]
        public void Explore()
        {
            string save;
            using (var s = Session.StartOnDay(5))
            {
                var capy = Object.FindObjectOfType<CapybaraRoot>().Capybara;
                s.Run("wait 15");
                capy.OnViewFocus(System.TimeSpan.FromSeconds(5));
                s.Run("wait 15");
                Game.Find("NestAnimation").GetComponent<Flutter.Objects.Custom.CampingGear>().OnTargetClick();
                s.Run("wait 25");
                save = File.ReadAllText(s.DataPath + "/WorldData.json");
                File.WriteAllText("/tmp/jobcapy/day5camp.json", save);
                File.WriteAllText("/tmp/jobcapy/explore.log", s.Log);
            }
            var d = Path.Combine(Path.GetTempPath(), "jc-" + System.Guid.NewGuid().ToString("N")); Directory.CreateDirectory(d); File.WriteAllText(d + "/WorldData.json", save);
            using (var s = new Session(d).StartMainScene())
            {
                var capy = Object.FindObjectOfType<CapybaraRoot>().Capybara;
                capy.AI.DebugCapybaraAI = true;
                s.Run("wait 5");
                var ai = capy.AI;
                var f = typeof(CapybaraAI).GetField("_disableInterrupts", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                System.Console.WriteLine("RELOAD disable=" + f.GetValue(ai) + " targetable=" + capy.GetComponent<CapybaraClickTarget>().IsTargetable + " pos=" + capy.transform.position + " fr=" + Object.FindObjectOfType<SceneContext>().Container.Resolve<WorldData>().CapybaraStats.FriendshipLevel);
                File.WriteAllText("/tmp/jobcapy/explore2.log", s.Log);
            }
        }
    }
}
