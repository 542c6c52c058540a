/*
 * Drives the game from typed commands. Run splits each line into a command word and an argument,
 * then turns it into controller button, touch or pose changes, key presses, waits or printed
 * object trees. Every input change is followed by at least one call to Frames, which steps the
 * engine by a fixed 1/30 s and, when Paced, sleeps out the rest of that frame in real time. Start
 * must be called once after construction to load the first scene and run its first frame. Once the
 * engine requests quitting or the quit command runs, Quit stays true: Frames steps nothing more
 * and Run returns false.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Flutter.Play
{
    /// <summary>
    /// Unity's part: registers the scenes and prefabs, runs the engine's frame loop and carries out the typed commands.
    /// Used by the console program and by the tests alike.
    /// </summary>
    public class Game
    {
        /// <summary>
        /// The fixed step handed to the engine on every frame, so 30 frames make one game second.
        /// </summary>
        public const float FrameTime = 1 / 30f;

        /// <summary>Frames are paced in real time (the game reads DateTime.Now); tests may turn it off.</summary>
        public bool Paced = true;

        /// <summary>
        /// Where the show listings and the "Can't aim/look", "No object" and "Unknown command"
        /// messages are written.
        /// </summary>
        public TextWriter Out = Console.Out;

        /// <summary>
        /// Set from Engine.QuitRequested inside Frames or by the quit command, and never cleared.
        /// </summary>
        public bool Quit { get; private set; }

        public Game()
        {
            // The engine is reset before the random seed and the scene registration, so they apply
            // to a fresh engine.
            Engine.Reset();
            // the same butterfly flights and animal choices every run, so a command file replays the same way
            UnityEngine.Random.InitState(0);
            Scenes.Register();
        }

        public void Start(string scene = "EntryScene")
        {
            SceneManager.LoadScene(scene);
            // One frame runs so that the loaded scene is in place before the first command.
            Frames(1);
        }

        public void Frames(int count)
        {
            // The loop stops early once Quit is set, even partway through a long wait.
            for (int i = 0; i < count && !Quit; i++)
            {
                var started = DateTime.Now;
                Engine.Frame(FrameTime);
                GvrControllerInput.EndFrame();
                if (Engine.QuitRequested)
                    Quit = true;
                // Example: a frame whose work took 10 ms leaves about 23.3 ms to sleep. A frame
                // that overran gets no sleep, and nothing is made up later.
                var left = TimeSpan.FromSeconds(FrameTime) - (DateTime.Now - started);
                if (Paced && left > TimeSpan.Zero)
                    Thread.Sleep(left);
            }
        }

        public void Wait(float seconds)
        {
            // Example: wait 2 runs 60 frames. Wait 0, or wait 0.01 (which rounds to 0), still runs
            // 1 frame.
            Frames(Mathf.Max(1, Mathf.RoundToInt(seconds / FrameTime)));
        }

        /// <summary>Runs one typed command; returns false once the game has quit.</summary>
        public bool Run(string line)
        {
            line = line.Trim();
            // Blank lines and lines starting with # advance no frames.
            if (line.Length == 0 || line.StartsWith("#"))
                return !Quit;
            // At most two parts come back: the command word and the untouched rest of the line.
            // The word is compared lowercased, while the argument keeps its case for object and
            // key names.
            var parts = line.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            var arg = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts[0].ToLowerInvariant())
            {
                case "aim": Aim(arg); break;
                case "look": Look(arg); break;
                // The press and the release each take their own frame, so a click spans two
                // frames.
                case "click": Press(true, false); Press(false, false); break;
                // The button is held through the press frame, the waited frames and the release
                // frame.
                case "hold": Press(true, false); Hold(Number(arg, 0)); Press(false, false); break;
                case "press": Press(true, false); break;
                case "release": Press(false, false); break;
                case "app": Press(false, true); Press(false, false); break;
                case "touch": Touch(arg); break;
                case "swipe": Swipe(arg); break;
                // The key name is matched to a KeyCode ignoring case. An unknown name throws out
                // of Run.
                case "key": Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true)); Frames(1); break;
                case "wait": Wait(Number(arg, 0)); break;
                case "show": Show(arg); break;
                // The frame after Application.Quit runs before Quit is set, which lets the game
                // react to the quit.
                case "quit": Application.Quit(); Frames(1); Quit = true; break;
                default: Out.WriteLine("Unknown command: " + line); break;
            }
            return !Quit;
        }

        public static float Number(string text, int index)
        {
            // Takes the space-separated field at index. A missing field or a non-number throws.
            // Parsing uses the invariant culture, so "0.5" reads the same in every locale.
            return float.Parse(text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)[index], CultureInfo.InvariantCulture);
        }

        private void Press(bool click, bool app)
        {
            GvrControllerInput.SetButtons(click, app);
            Frames(1);
        }

        private void Hold(float seconds)
        {
            Wait(seconds);
        }

        private void Touch(string arg)
        {
            GvrControllerInput.SetTouch(new Vector2(Number(arg, 0), Number(arg, 1)));
            Frames(1);
        }

        private void Swipe(string direction)
        {
            // Across most of the pad: PointerManager takes a swipe only beyond 0.6 of it (SwipeLimit).
            var delta = direction == "left" ? new Vector2(-0.8f, 0) : direction == "right" ? new Vector2(0.8f, 0)
                : direction == "up" ? new Vector2(0, -0.8f) : new Vector2(0, 0.8f);
            // The stroke is centred on the pad's middle. Example: "left" runs from (0.9, 0.5) to
            // (0.1, 0.5). "up" lowers y, and any other word, "down" included, raises it.
            var from = new Vector2(0.5f, 0.5f) - delta / 2;
            if (GvrControllerInput.IsTouching)
            {
                // The finger lifts first (as after a `touch`): a swipe starts with a new touch.
                GvrControllerInput.SetTouch(null);
                Frames(1);
            }
            // The stroke is sent as five touch points on five frames: 0, 25, 50, 75 and 100% of
            // the way along.
            for (int i = 0; i <= 4; i++)
            {
                GvrControllerInput.SetTouch(from + delta * (i / 4f));
                Frames(1);
            }
            // Lifting the finger afterwards ends the swipe on its own frame.
            GvrControllerInput.SetTouch(null);
            Frames(1);
        }

        /// <summary>Turns the controller so that its ray points at the object's centre.</summary>
        private void Aim(string name)
        {
            var target = Find(name);
            var arm = UnityEngine.Object.FindObjectOfType<GvrArmModel>();
            var player = UnityEngine.Object.FindObjectOfType<Flutter.Objects.PlayerRoot>();
            if (target == null || arm == null || player == null)
            {
                Out.WriteLine("Can't aim at " + name);
                return;
            }
            // The controller's world position is the player's position plus its head-relative
            // offset turned by the player's rotation.
            var origin = player.transform.position + player.transform.rotation * arm.ControllerPositionFromHead;
            var rotation = Quaternion.LookRotation(Centre(target) - origin);
            // The arm model stores the rotation relative to the player, so the world rotation is
            // brought back by the player's inverse rotation.
            arm.ControllerRotationFromHead = Quaternion.Inverse(player.transform.rotation) * rotation;
            Frames(2);
        }

        private void Look(string name)
        {
            var target = Find(name);
            var head = Camera.main;
            if (target == null || head == null)
            {
                Out.WriteLine("Can't look at " + name);
                return;
            }
            // The main camera is turned directly, with no controller involved.
            head.transform.rotation = Quaternion.LookRotation(Centre(target) - head.transform.position);
            Frames(1);
        }

        private static Vector3 Centre(GameObject target)
        {
            // The first solid (non-trigger) collider, searched on the object and its children,
            // gives the visual centre. An object without one falls back to its pivot.
            var collider = target.GetComponentsInChildren<Collider>().FirstOrDefault(c => !c.isTrigger);
            return collider != null ? collider.bounds.center : target.transform.position;
        }

        /// <summary>A scene object by path ("a/b/c") or by name, inactive ones included.</summary>
        public static GameObject Find(string name)
        {
            var roots = SceneManager.GetActiveScene().GetRootGameObjects();
            var first = name.Split('/')[0];
            foreach (var root in roots)
            {
                if (root.name == first)
                {
                    // The rest of the path after the root name is looked up under that root.
                    // Example: "Journal/JournalModel" finds JournalModel under the Journal root.
                    var found = name.Contains("/") ? root.transform.Find(name.Substring(first.Length + 1)) : root.transform;
                    if (found != null)
                        return found.gameObject;
                }
            }
            var last = name.Split('/').Last();
            // When no root matches, every transform, including inactive ones, is searched by its
            // last name. A path must also match the end of the full path.
            return roots.SelectMany(r => r.GetComponentsInChildren<Transform>(true))
                .Where(t => t.name == last && (!name.Contains("/") || Path(t).EndsWith(name)))
                .Select(t => t.gameObject).FirstOrDefault();
        }

        private static string Path(Transform t)
        {
            // Builds the full path by recursing up to the root, joined with "/".
            return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
        }

        private void Show(string name)
        {
            var sky = RenderSettings.skybox;
            if (name == "skybox" && sky != null)
            {
                // The skybox material's two textures, blend and exposure are printed together with
                // the ambient and fog colours.
                Out.WriteLine("skybox " + sky.name + " _Skybox1=" + sky.GetTexture("_Skybox1")?.name + " _Skybox2=" + sky.GetTexture("_Skybox2")?.name
                    + " _Blend=" + sky.GetFloat("_Blend") + " _Exposure=" + sky.GetFloat("_Exposure") + " ambient=" + RenderSettings.ambientSkyColor + " fog=" + RenderSettings.fogColor);
                return;
            }
            var target = Find(name);
            if (target == null)
            {
                Out.WriteLine("No object " + name);
                return;
            }
            Show(target.transform, "");
        }

        private void Show(Transform t, string indent)
        {
            // Each level of the tree is indented two more spaces than its parent.
            var line = indent + t.name + (t.gameObject.activeSelf ? "" : " (inactive)") + " " + t.position;
            var text = t.GetComponent<Text>();
            if (text != null)
                line += " text=\"" + text.text + "\"" + (text.enabled ? "" : " (hidden)") + (text.color.a < 1f ? " alpha=" + text.color.a.ToString("0.00", CultureInfo.InvariantCulture) : "");
            var image = t.GetComponent<Image>();
            // Plain white images without a sprite are left out to keep the listing short.
            if (image != null && (image.sprite != null || image.color != Color.white))
                line += (image.sprite != null ? " sprite=" + image.sprite.name : " color=" + image.color) + (image.enabled ? "" : " (hidden)") + (image.color.a < 1f ? " alpha=" + image.color.a.ToString("0.00", CultureInfo.InvariantCulture) : "");
            var sprite = t.GetComponent<SpriteRenderer>();
            if (sprite != null && sprite.sprite != null)
                line += " sprite=" + sprite.sprite.name + (sprite.enabled ? "" : " (hidden)");
            var light = t.GetComponent<Light>();
            if (light != null)
                line += " light=" + light.color + " x" + light.intensity + (light.enabled ? "" : " (off)");
            var particles = t.GetComponent<ParticleSystem>();
            if (particles != null)
                line += " rate=" + particles.emission.rateOverTime.constant + (particles.isPlaying ? " (playing)" : "");
            var animator = t.GetComponent<Animator>();
            // Finds the clip whose name matches the current state on layer 0. No animator or no
            // match prints nothing.
            var state = animator?.runtimeAnimatorController?.animationClips.FirstOrDefault(c => animator.GetCurrentAnimatorStateInfo(0).IsName(c.name));
            if (state != null)
                line += " state=" + state.name;
            Out.WriteLine(line);
            foreach (Transform child in t)
                Show(child, indent + "  ");
        }
    }
}
