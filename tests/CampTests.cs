using System.IO;
using Flutter.Managers;
using Flutter.Objects.Custom;
using Flutter.Play;
using UnityEngine;
using Xunit;
using Zenject;

namespace Flutter.Tests
{
    public class CampTests
    {
        [Fact]
        public void Scratch()
        {
            var d = Path.Combine(Path.GetTempPath(), "jc-" + System.Guid.NewGuid().ToString("N")); Directory.CreateDirectory(d);
            File.Copy("/tmp/jobcamp/save-day4-wreck.json", d + "/WorldData.json");
            var sw = System.Diagnostics.Stopwatch.StartNew();
            using (var s = new Session(d).StartMainScene())
            {
                var tent = Object.FindObjectOfType<TentObject>();
                var tm = Object.FindObjectOfType<SceneContext>().Container.Resolve<ToolManager>();
                File.AppendAllText("/tmp/jobcamp/scratch.log", "t=" + sw.Elapsed + " wrecked=" + tent.IsWrecked + " open=" + tent.IsOpen + " targetable=" + tent.IsTargetable + " canInteract=" + tm.CurrentToolCanInteract(tent) + " tool=" + tm.CurrentTool + " coll=" + tent.GetComponent<SphereCollider>().enabled + "\n");
                var an = tent.GetComponent<Animator>();
                foreach (var st in new[] { "Tent Wrecked", "Tent Door Closed", "Tent Packed" }) File.AppendAllText("/tmp/jobcamp/scratch.log", st + "=" + an.GetCurrentAnimatorStateInfo(0).IsName(st) + "\n");
                s.Run("aim CampTentAnimation", "click", "wait 1");
                File.AppendAllText("/tmp/jobcamp/scratch.log", "wrecked=" + tent.IsWrecked + "\n" + s.Log);
            }
        }
    }
}
