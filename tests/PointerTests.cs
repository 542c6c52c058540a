using System.Linq;
using Flutter.Managers;
using Flutter.Play;
using Flutter.UI;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
using Zenject;

namespace Flutter.Tests
{
    public class PointerTests
    {
        private readonly ITestOutputHelper _out;
        public PointerTests(ITestOutputHelper o) { _out = o; }

        [Fact]
        public void Scratch()
        {
            var sw = System.Diagnostics.Stopwatch.StartNew();
            using (var s = new Session().StartMainScene())
            {
                _out.WriteLine("start " + sw.Elapsed);
                s.Run("key D", "aim ChangeCurrentDay2", "click", "wait 15", "app", "wait 3");
                _out.WriteLine("day2 " + sw.Elapsed);
                var tm = Object.FindObjectOfType<SceneContext>().Container.Resolve<ToolManager>();
                _out.WriteLine("tool " + tm.CurrentTool + " " + string.Join(",", tm.AvailableTools));
                foreach (var n in new[] { "CampTentAnimation", "Lantern", "CapybaraController", "PlayerLight" })
                {
                    s.Run("aim " + n, "wait 0.5");
                    var spr = Game.Find("PointerObject/PointerSprite").GetComponent<SpriteRenderer>();
                    var arm = Object.FindObjectOfType<GvrArmModel>();
                    var pl = Object.FindObjectOfType<Flutter.Objects.PlayerRoot>();
                    var full = pl.transform.rotation * arm.ControllerRotationFromHead;
                    var origin = tm.GetRotationCentrePoint() + full * Vector3.forward * 0.2f;
                    var hits = Physics.RaycastAll(origin, full * Vector3.forward, 20f, ~16);
                    _out.WriteLine(n + " sprite=" + (spr.sprite ? spr.sprite.name : "null") + " en=" + spr.enabled + " pos=" + spr.transform.position
                        + " dir=" + (full * Vector3.forward) + " hits=" + string.Join(";", hits.Select(h => h.collider.name + "@" + h.distance)));
                }
            }
        }
    }
}
