/*
 * Starts or stops the attached particle system on request. It checks isPlaying first, so repeated
 * calls don't restart a running system or stop a stopped one.
 */
using UnityEngine;

namespace Flutter.Objects.Custom
{
    public class GodRayParticleObject : MonoBehaviour
    {
        private ParticleSystem _particleSystem;

        private void Awake()
        {
            _particleSystem = GetComponent<ParticleSystem>();
        }

        public void EnableParticles(bool enable)
        {
            // The system is fetched here if EnableParticles runs before Awake has cached it.
            if (_particleSystem == null)
                _particleSystem = GetComponent<ParticleSystem>();

            if (enable)
            {
                if (!_particleSystem.isPlaying)
                    _particleSystem.Play();
            }
            else
            {
                if (_particleSystem.isPlaying)
                    _particleSystem.Stop();
            }
        }
    }
}
