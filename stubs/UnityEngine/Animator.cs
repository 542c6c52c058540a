// Stand-in for Unity (UnityEngine): Animator - parameters and a current state that follows the transition table play/ gives it. Written from what the game's scripts call.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        // Every name StringToHash has seen, so that parameters named by hash can be listed by name.
        private static readonly ConcurrentDictionary<int, string> _names = new ConcurrentDictionary<int, string>();

        [SerializeField] private RuntimeAnimatorController _controller;

        // Runtime state: a clone (Instantiate) starts afresh from its controller, as in Unity.
        private RuntimeAnimatorController _startedWith;
        private List<Parameter> _parameters;
        private string _state;
        private float _normalizedTime;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => _controller;
            set => _controller = value;
        }

        public int parameterCount => EnsureStarted().Count;

        public static int StringToHash(string name)
        {
            // FNV-1a over the UTF-16 code units: stable across runs.
            uint hash = 2166136261;
            foreach (char c in name)
            {
                hash = (hash ^ c) * 16777619;
            }
            int id = unchecked((int)hash);
            _names.TryAdd(id, name);
            return id;
        }

        // play/: the states and transitions (not Unity API). A transition from "*" leaves any state. Its param is a
        // trigger name, a condition "Name=true", "Name=false" (bool) or "Name=3" (int), or null: when the state has played once.
        // States are named as the code asks for them ("Base Layer.Capybara_Idle_Sit" or "Journal Open Cover"); 1 s long.
        public void SetStateTable(string defaultState, params (string from, string param, string to)[] transitions)
        {
            _controller = new RuntimeAnimatorController(name, defaultState, transitions);
        }

        // play/: a state's length in seconds (also the length of the clip named after it).
        public void SetStateLength(string state, float seconds)
        {
            if (_controller == null)
            {
                throw new InvalidOperationException($"Animator '{name}' has no state table");
            }
            _controller.SetLength(state, seconds);
        }

        public void SetTrigger(int id) => Get(id, AnimatorControllerParameterType.Trigger).Bool = true;

        public void ResetTrigger(int id) => Get(id, AnimatorControllerParameterType.Trigger).Bool = false;

        public void SetBool(int id, bool value) => Get(id, AnimatorControllerParameterType.Bool).Bool = value;

        // On a trigger: whether it is still set (not yet consumed by an update).
        public bool GetBool(int id) => Find(id)?.Bool ?? false;

        public void SetInteger(int id, int value) => Get(id, AnimatorControllerParameterType.Int).Int = value;

        public void SetFloat(int id, float value) => Get(id, AnimatorControllerParameterType.Float).Float = value;

        public AnimatorControllerParameter GetParameter(int index)
        {
            Parameter p = EnsureStarted()[index];
            return new AnimatorControllerParameter { name = p.Name, type = p.Type };
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            EnsureStarted();
            if (_state == null)
            {
                return default;
            }
            return new AnimatorStateInfo(StringToHash(_state), StringToHash(RuntimeAnimatorController.ShortName(_state)),
                _normalizedTime, _controller.LengthOf(_state));
        }

        // Transitions are instant: there is never a next state nor a transition in progress.
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => default;

        public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex) => default;

        // One animator update for every active, enabled animator in the scene (called by Engine.Frame).
        internal static void UpdateAll(float deltaTime)
        {
            foreach (Animator animator in Object.FindObjectsOfType<Animator>())
            {
                if (animator.isActiveAndEnabled)
                {
                    animator.Step(deltaTime);
                }
            }
        }

        // The state plays on; the first transition (in table order) whose condition holds is taken (from "*" on a trigger
        // also back into the same state) and consumes its trigger. A trigger stays set until a transition takes it; one
        // that no transition of the table names is consumed here.
        private void Step(float deltaTime)
        {
            List<Parameter> parameters = EnsureStarted();
            if (_state != null)
            {
                _normalizedTime += deltaTime / _controller.LengthOf(_state);
                foreach (RuntimeAnimatorController.Transition t in _controller.Transitions)
                {
                    if ((t.From == "*" ? t.To != _state || IsTrigger(t) : t.From == _state) && Holds(t))
                    {
                        _state = t.To;
                        _normalizedTime = 0f;
                        if (IsTrigger(t))
                        {
                            Find(StringToHash(t.Param)).Bool = false;
                        }
                        break;
                    }
                }
            }
            foreach (Parameter p in parameters)
            {
                if (p.Type == AnimatorControllerParameterType.Trigger
                    && (_state == null || !_controller.Transitions.Exists(t => IsTrigger(t) && StringToHash(t.Param) == p.Hash)))
                {
                    p.Bool = false;
                }
            }
        }

        private static bool IsTrigger(RuntimeAnimatorController.Transition t) => t.Param != null && t.Type == AnimatorControllerParameterType.Trigger;

        private bool Holds(RuntimeAnimatorController.Transition t)
        {
            if (t.Param == null)
            {
                return _normalizedTime >= 1f;
            }
            Parameter p = Find(StringToHash(t.Param));
            switch (t.Type)
            {
                case AnimatorControllerParameterType.Int:
                    return p != null && p.Int == t.Int;
                case AnimatorControllerParameterType.Bool:
                    return (p != null && p.Bool) == t.Bool;
                default:
                    return p != null && p.Bool;
            }
        }

        // Parameters and state start from the controller the first time they are used (and again if it is replaced).
        private List<Parameter> EnsureStarted()
        {
            if (_parameters == null || _startedWith != _controller)
            {
                _parameters = new List<Parameter>();
                _startedWith = _controller;
                _state = _controller?.DefaultState;
                _normalizedTime = 0f;
                if (_controller != null)
                {
                    foreach (RuntimeAnimatorController.Transition t in _controller.Transitions)
                    {
                        if (t.Param != null)
                        {
                            Get(StringToHash(t.Param), t.Type);
                        }
                    }
                }
            }
            return _parameters;
        }

        private Parameter Find(int id)
        {
            foreach (Parameter p in EnsureStarted())
            {
                if (p.Hash == id)
                {
                    return p;
                }
            }
            return null;
        }

        // The parameter with that hash; one named for the first time gets the given type.
        private Parameter Get(int id, AnimatorControllerParameterType type)
        {
            Parameter p = Find(id);
            if (p == null)
            {
                p = new Parameter { Hash = id, Type = type, Name = _names.TryGetValue(id, out string n) ? n : id.ToString() };
                _parameters.Add(p);
            }
            return p;
        }

        private sealed class Parameter
        {
            public int Hash;
            public string Name;
            public AnimatorControllerParameterType Type;
            public bool Bool;
            public int Int;
            public float Float;
        }
    }
}
