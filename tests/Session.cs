using System;
using System.Collections.Generic;
using System.IO;
using Flutter.Play;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Flutter.Tests
{
    /// <summary>Starts the game the way play/ does, unpaced, with its own FLUTTER_DATA, and keeps what it logs.</summary>
    public sealed class Session : IDisposable
    {
        /// <summary>
        /// Each session builds a new scene, so this Game and its objects belong to this session
        /// only.
        /// </summary>
        public readonly Game Game;
        public readonly string DataPath;
        private readonly StringWriter _log = new StringWriter();
        private readonly TextWriter _console = Console.Out;
        private readonly bool _ownsData;

        public Session(string dataPath = null)
        {
            // Only a folder the session made itself is deleted on Dispose; a folder passed in is
            // left to the caller, who may reuse it for a second session.
            _ownsData = dataPath == null;
            DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "flutter-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataPath);
            // The variable and Console.Out are process-wide, so two sessions must never be alive
            // at once; the tests run one at a time for this reason.
            Environment.SetEnvironmentVariable("FLUTTER_DATA", DataPath);
            Console.SetOut(_log);
            Game = new Game { Paced = false, Out = _log };
        }

        public string Log => _log.ToString();

        /// <summary>One of the scene's bound objects (a manager), as the game's installers bound it.</summary>
        public static T Resolve<T>() => UnityEngine.Object.FindObjectOfType<Zenject.SceneContext>().Container.Resolve<T>();

        public void Run(params string[] commands)
        {
            foreach (var command in commands)
                Game.Run(command);
        }

        /// <summary>From the entry screen, a click on to MainScene, until the day has begun.</summary>
        public Session StartMainScene()
        {
            Game.Start();
            Run("wait 3", "click", "wait 12");
            return this;
        }

        /// <summary>
        /// The first StartOnDay for a day pays for a full start and the sign click; later calls
        /// only copy the saved JSON into a fresh folder.
        /// </summary>
        private static readonly Dictionary<int, string> DaySaves = new Dictionary<int, string>();

        /// <summary>A new game resumed at the start of a day, from a save made once a run with the ChangeCurrentDay debug sign.</summary>
        public static Session StartOnDay(int day)
        {
            if (!DaySaves.ContainsKey(day))
            {
                using (var first = new Session().StartMainScene())
                {
                    Game.Find("ChangeCurrentDay" + day).GetComponent<ChangeCurrentDay>().OnTargetClick();
                    // Read before the using block ends, because Dispose deletes this session's
                    // folder.
                    DaySaves[day] = File.ReadAllText(Path.Combine(first.DataPath, "WorldData.json"));
                }
            }
            var session = new Session();
            // The save has to be in place before StartMainScene, so the game loads it instead of
            // starting clean.
            File.WriteAllText(Path.Combine(session.DataPath, "WorldData.json"), DaySaves[day]);
            return session.StartMainScene();
        }

        public void Dispose()
        {
            Console.SetOut(_console);
            if (_ownsData)
                Directory.Delete(DataPath, true);
        }
    }
}
