// Stand-in for FMOD Studio: event instances and descriptions. No audio: an instance keeps its state and logs "FMOD: …" lines.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace FMOD.Studio
{
    public enum PLAYBACK_STATE
    {
        PLAYING,
        STOPPED
    }

    public enum STOP_MODE
    {
        ALLOWFADEOUT,
        IMMEDIATE
    }

    /// <summary>A handle: copies share one state, as FMOD handles do. Released and stopped, it is invalid.</summary>
    public struct EventInstance
    {
        internal sealed class State
        {
            public string Path;
            public bool Playing;
            public bool Released;
            public float Volume = 1f;
            public ATTRIBUTES_3D Attributes;
            public readonly Dictionary<string, float> Parameters = new Dictionary<string, float>();
        }

        private readonly State _state;

        internal EventInstance(string path)
        {
            _state = new State { Path = path };
        }

        private bool IsValid => _state != null && !(_state.Released && !_state.Playing);

        public RESULT start()
        {
            if (!IsValid)
                return RESULT.ERR_INVALID_HANDLE;
            // Returns OK and leaves the instance as it is, whereas FMOD restarts an event that is
            // already playing.
            if (_state.Playing)
                return RESULT.OK;   // a restart: logged once, as it sounds
            _state.Playing = true;
            string parameters = _state.Parameters.Count == 0 ? ""
                : " (" + string.Join(", ", _state.Parameters.Select(p => p.Key + "=" + p.Value.ToString(CultureInfo.InvariantCulture))) + ")";
            Debug.Log("FMOD: start " + _state.Path + parameters);
            return RESULT.OK;
        }

        public RESULT stop(STOP_MODE mode)
        {
            if (!IsValid)
                return RESULT.ERR_INVALID_HANDLE;
            if (_state.Playing)
                Debug.Log("FMOD: stop " + _state.Path + (mode == STOP_MODE.IMMEDIATE ? " (immediate)" : ""));
            // Both modes stop at once here; with ALLOWFADEOUT, FMOD reports STOPPING until fades
            // finish, a state this enum does not have.
            _state.Playing = false;
            return RESULT.OK;
        }

        public RESULT release()
        {
            if (!IsValid)
                return RESULT.ERR_INVALID_HANDLE;
            _state.Released = true;
            return RESULT.OK;
        }

        public RESULT set3DAttributes(ATTRIBUTES_3D attributes)
        {
            if (!IsValid)
                return RESULT.ERR_INVALID_HANDLE;
            _state.Attributes = attributes;
            return RESULT.OK;
        }

        public RESULT setParameterValue(string name, float value)
        {
            if (!IsValid)
                return RESULT.ERR_INVALID_HANDLE;
            _state.Parameters[name] = value;
            return RESULT.OK;
        }

        public RESULT getVolume(out float volume, out float finalVolume)
        {
            volume = finalVolume = 0f;
            if (!IsValid)
                return RESULT.ERR_INVALID_HANDLE;
            // Both outputs get the set volume, while FMOD's finalVolume also takes in buses,
            // snapshots and automation.
            volume = finalVolume = _state.Volume;
            return RESULT.OK;
        }

        public RESULT setVolume(float volume)
        {
            if (!IsValid)
                return RESULT.ERR_INVALID_HANDLE;
            _state.Volume = volume;
            return RESULT.OK;
        }

        public RESULT getPlaybackState(out PLAYBACK_STATE state)
        {
            state = PLAYBACK_STATE.STOPPED;
            if (!IsValid)
                return RESULT.ERR_INVALID_HANDLE;
            state = _state.Playing ? PLAYBACK_STATE.PLAYING : PLAYBACK_STATE.STOPPED;
            return RESULT.OK;
        }

        public RESULT getDescription(out EventDescription description)
        {
            description = default(EventDescription);
            if (!IsValid)
                return RESULT.ERR_INVALID_HANDLE;
            description = new EventDescription(_state.Path);
            return RESULT.OK;
        }
    }

    public struct EventDescription
    {
        private readonly string _path;

        internal EventDescription(string path)
        {
            _path = path;
        }

        public RESULT getPath(out string path)
        {
            path = _path;
            return _path == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }
    }
}
