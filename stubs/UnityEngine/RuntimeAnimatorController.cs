// Stand-in for Unity (UnityEngine): RuntimeAnimatorController - the states, lengths and transitions play/ gives an animator. Written from what the game's scripts call.
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        internal readonly string DefaultState;
        internal readonly List<Transition> Transitions = new List<Transition>();
        private readonly List<string> _states = new List<string>();
        private readonly Dictionary<string, float> _lengths = new Dictionary<string, float>();
        private AnimationClip[] _clips;

        internal RuntimeAnimatorController(string name, string defaultState, (string from, string param, string to)[] transitions)
        {
            this.name = name;
            DefaultState = AddState(defaultState);
            foreach ((string from, string param, string to) in transitions)
            {
                Transitions.Add(new Transition(from == "*" ? from : AddState(from), param, AddState(to)));
            }
        }

        // One clip per state, named after the state (its short name).
        public AnimationClip[] animationClips
        {
            get
            {
                if (_clips == null)
                {
                    _clips = new AnimationClip[_states.Count];
                    for (int i = 0; i < _clips.Length; i++)
                    {
                        // Each state gets a made-up clip named after it that lasts 1 second unless
                        // SetLength gave it another length; Unity's animationClips instead returns
                        // the clip assets the controller actually plays.
                        _clips[i] = new AnimationClip(ShortName(_states[i]), LengthOf(_states[i]));
                    }
                }
                return _clips;
            }
        }

        // "Journal Open Cover" is "Base Layer.Journal Open Cover"; the short name follows the last dot.
        internal static string FullPath(string state) => state.Contains('.') ? state : "Base Layer." + state;

        internal static string ShortName(string state) => state.Substring(state.LastIndexOf('.') + 1);

        internal float LengthOf(string state) => _lengths.TryGetValue(state, out float length) ? length : 1f;

        internal void SetLength(string state, float seconds)
        {
            _lengths[AddState(state)] = seconds;
            _clips = null;
        }

        private string AddState(string state)
        {
            string path = FullPath(state);
            if (!_states.Contains(path))
            {
                _states.Add(path);
                _clips = null;
            }
            return path;
        }

        // A parsed transition: Param null (at the state's end), a trigger, or "Name=value" (a bool or int condition).
        internal sealed class Transition
        {
            public readonly string From;
            public readonly string To;
            public readonly string Param;
            public readonly AnimatorControllerParameterType Type = AnimatorControllerParameterType.Trigger;
            public readonly bool Bool;
            public readonly int Int;

            public Transition(string from, string param, string to)
            {
                From = from;
                To = to;
                Param = param;
                int eq = param?.IndexOf('=') ?? -1;
                if (eq >= 0)
                {
                    Param = param.Substring(0, eq);
                    string value = param.Substring(eq + 1);
                    if (bool.TryParse(value, out Bool))
                    {
                        Type = AnimatorControllerParameterType.Bool;
                    }
                    else
                    {
                        Int = int.Parse(value);
                        Type = AnimatorControllerParameterType.Int;
                    }
                }
            }
        }
    }
}
