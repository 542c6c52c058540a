using System.Collections;
using Flutter.Enums;
using UnityEngine;
using Zenject;

namespace Flutter.Managers
{
    /// <summary>
    /// Blends the skybox material from its sky (_Skybox1) to the time of day's cubemap (_Skybox2, from "Skybox Textures",
    /// named after the time of day) and to its exposure, in even steps.
    /// </summary>
    public class SkyboxBlender
    {
        private ResourceManager _resourceManager;
        private float _blendEndTime;

        // By the clock, so that a blend stopped with its runner's coroutines doesn't stay blending
        public bool IsBlending => Time.time < _blendEndTime;

        [Inject]
        public void Initialise(ResourceManager resourceManager)
        {
            _resourceManager = resourceManager;
        }

        public IEnumerator BlendSkybox(TimeOfDay timeOfDay, float exposure, float duration, int ticks)
        {
            var skybox = RenderSettings.skybox;
            if (skybox == null)
            {
                yield break;
            }

            // Set only once a skybox exists, so IsBlending stays false otherwise.
            _blendEndTime = Time.time + duration;
            var targetSky = _resourceManager.GetSkybox(timeOfDay.ToString());
            var startExposure = skybox.GetFloat("_Exposure");
            skybox.SetTexture("_Skybox2", targetSky);

            // The blend steps evenly to 1: with 2 s and 4 ticks it waits 0.5 s per step and sets
            // 0.25, 0.5, 0.75, 1. With zero ticks the target sky is shown at once and exposure is
            // left as it was.
            for (var tick = 1; tick <= ticks; tick++)
            {
                yield return new WaitForSeconds(duration / ticks);
                var percent = (float)tick / ticks;
                skybox.SetFloat("_Blend", percent);
                skybox.SetFloat("_Exposure", Mathf.Lerp(startExposure, exposure, percent));
            }

            // The blended-to sky becomes the one shown
            skybox.SetTexture("_Skybox1", targetSky);
            // Resetting the blend after the swap keeps the shown image the same.
            skybox.SetFloat("_Blend", 0f);
        }
    }
}
