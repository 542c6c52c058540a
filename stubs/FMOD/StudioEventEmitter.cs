// Stand-in for FMODUnity: an event emitter on a scene object, playing the event named in its inspector field. No audio.
using FMOD.Studio;
using UnityEngine;

namespace FMODUnity
{
    public class StudioEventEmitter : MonoBehaviour
    {
        /// <summary>The event path, e.g. "event:/AMB/…" (inspector field).</summary>
        public string Event;

        private EventInstance? _instance;

        public void Play()
        {
            if (string.IsNullOrEmpty(Event))
                return;
            Stop();
            _instance = RuntimeManager.CreateInstance(Event);
            _instance.Value.set3DAttributes(transform.position.To3DAttributes());
            _instance.Value.start();
        }

        public void Stop()
        {
            if (_instance.HasValue)
            {
                _instance.Value.stop(STOP_MODE.ALLOWFADEOUT);
                _instance.Value.release();
                _instance = null;
            }
        }
    }
}
