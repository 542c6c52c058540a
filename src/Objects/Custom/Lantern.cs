/*
 * Clickable lantern whose lit state drives a point light, a glow particle system, the emission
 * colour of its material and a flame sound. Light intensity depends on the weather manager's time
 * of day. While lit, the lantern follows time-of-day transitions by blending between the two
 * periods' intensities. Components and the transition subscription are set up during injection, so
 * Start can apply StartLit through EnableLight.
 */
using Flutter.Enums;
using Flutter.Extensions;
using Flutter.Interaction;
using Flutter.Managers;
using UnityEngine;
using Zenject;

namespace Flutter.Objects.Custom
{
    public class Lantern : ClickableObject
    {
        public bool StartLit;

        private Light _light;
        private ParticleSystem _lightParticles;
        private MeshRenderer _renderer;
        private WeatherManager _weatherManager;
        /// <summary>
        /// Each component of the lit colour is ten times that of the unlit one.
        /// </summary>
        private readonly Color offEmmisiveColor = new Color(0.2f, 0.2f, 0.2f);
        private readonly Color onEmmissiveColor = new Color(2f, 2f, 2f);

        /// <summary>
        /// Light intensity for each time of day, chosen by GetIntensity.
        /// </summary>
        private float DayIntensity = 0.75f;
        private float DuskIntensity = 3f;
        private float NightIntensity = 5f;
        private AudioManager _audioManager;

        public bool IsLit { get; set; }

        [Inject]
        public void Initialse(WeatherManager weatherManager, AudioManager audioManager)
        {

            _weatherManager = weatherManager;

            _light = transform.SearchForNamedChild<Light>("Point light");

            _renderer = GetComponent<MeshRenderer>();

            // Get Variables
            _lightParticles = transform.SearchForNamedChild<ParticleSystem>("Lantern_glow");

            // Keeps the intensity in step with time-of-day changes; the handler acts only while
            // the lantern is lit.
            _weatherManager.OnTimeOfDayTransition += HandleOnTimeOfDayTransition;

            _audioManager = audioManager;
        }

        protected override void Start()
        {
            base.Start();

            EnableLight(StartLit);
        }


		public void EnableLight(bool enabled)
		{
            // IsLit is set first, so later transition events see the new state.
            IsLit = enabled;
            _light.enabled = enabled;

			if (enabled)
			{
                _light.intensity = GetIntensity(_weatherManager.CurrentTimeOfDay);
                // The sound plays on every switch to lit, including the call from Start when
                // StartLit is true.
                _audioManager.PlayOneShot("event:/SFX/World Sounds/LightLanternFlame", transform.position);
                // Glow particles are optional; without a child named Lantern_glow, this step is
                // skipped.
                if (_lightParticles != null)
                {
                    _lightParticles.Play();
                }

                // Reading material gives this renderer its own material instance, so the emission
                // change affects only this lantern.
                _renderer.material.SetColor("_EmissionColor", onEmmissiveColor);
			}
			else
			{
                if (_lightParticles != null)
                {
                    _lightParticles.Stop();
                }

                _renderer.material.SetColor("_EmissionColor", offEmmisiveColor);
			}
		}

        private float GetIntensity(TimeOfDay timeOfDay)
        {
            switch (timeOfDay)
            {
                case TimeOfDay.Day:
                    return DayIntensity;
                case TimeOfDay.Dusk:
                    return DuskIntensity;
                case TimeOfDay.Night:
                // Storm and cloudy-night periods use the night intensity, and any other value
                // falls back to day.
                case TimeOfDay.StormDay:
                case TimeOfDay.StormNight:
                case TimeOfDay.CloudyNight:
                    return NightIntensity;
                default:
                    return DayIntensity;
            }
        }

        private void HandleOnTimeOfDayTransition(TimeOfDay fromTimeOfDay, TimeOfDay toTimeOfDay, float percent)
        {
            if (IsLit)
            {
                // Day to Dusk at percent 0.5 gives Lerp(0.75, 3, 0.5) = 1.875. An unlit lantern
                // ignores transitions and takes the current period's intensity the next time it is
                // lit.
                _light.intensity = Mathf.Lerp(GetIntensity(fromTimeOfDay), GetIntensity(toTimeOfDay), percent);
            }
        }


        public override void OnTargetClick()
        {
            // Clicks are ignored while untargetable; LanternDragable uses this to block toggling
            // unless the lantern is on a drop target.
            if (IsTargetable)
            {
                EnableLight(!IsLit);
                base.OnTargetClick();
            }
        }
    }
}
