using System;
using System.IO;
using System.Linq;
using Flutter.Enums;
using Flutter.Managers;
using Flutter.Play;
using UnityEngine;
using Xunit;
using Zenject;
using Object = UnityEngine.Object;

namespace Flutter.Tests
{
    public class QuestTests
    {
        private static T Resolve<T>() => Object.FindObjectOfType<SceneContext>().Container.Resolve<T>();

        [Fact]
        public void Scratch()
        {
            using (var s = new Session())
            {
                s.Game.Start();
                try
                {
                    foreach (var line in File.ReadAllLines("/tmp/jq/scratch.txt"))
                    {
                        if (line.StartsWith("!complete "))
                            Resolve<QuestManager>().CompleteQuest(line.Substring(10));
                        else if (line.StartsWith("!state"))
                            s.Game.Out.WriteLine("STATE tool=" + Resolve<ToolManager>().CurrentTool + " tools=" + string.Join(",", Resolve<ToolManager>().AvailableTools) + " time=" + Resolve<WeatherManager>().CurrentTimeOfDay
                                + " player=" + Object.FindObjectOfType<Flutter.Objects.PlayerRoot>().transform.position + " todos=" + string.Join(",", new[] { true, false }.SelectMany(d => Resolve<JournalManager>().GetToDoItems(Resolve<Flutter.Data.WorldData>().CurrentDay, d)).Select(t => t.ID + "=" + t.IsComplete)));
                        else
                            s.Run(line);
                    }
                }
                finally
                {
                    File.WriteAllText("/tmp/jq/out.txt", string.Join("\n", s.Log.Split('\n').Where(l => !l.StartsWith("FMOD") && !l.StartsWith("Saved state"))));
                }
            }
        }
    }
}
