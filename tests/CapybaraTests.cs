using System.IO;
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
            using (var s = new Session().StartMainScene())
            {
                var tm = Object.FindObjectOfType<SceneContext>().Container.Resolve<ToolManager>();
                var player = Object.FindObjectOfType<Flutter.Objects.PlayerRoot>();
                var capy = Object.FindObjectOfType<CapybaraRoot>().Capybara;
                capy.AI.DebugCapybaraAI = true;
                System.Action p = () => System.Console.WriteLine("POS player " + player.transform.position + " " + player.CurrentMapLocation + " capy " + capy.transform.position + " anim " + capy.Animator.GetCurrentAnimatorStateInfo(0).fullPathHash + " tool " + tm.CurrentTool + " " + string.Join(",", tm.AvailableTools));
                p();
                s.Run("aim CapybaraController", "click", "wait 1");
                p();
                s.Run("app", "wait 1");
                p();
                s.Run("aim CapybaraController", "click", "wait 1");
                p();
                for (int i = 0; i < 15; i++)
                {
                    s.Run("wait 1"); p();
                }
                File.WriteAllText("/tmp/jobcapy/explore.log", s.Log);
            }
        }
    }
}
