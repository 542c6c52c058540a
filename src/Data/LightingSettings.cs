/*
 * Serializable bundle of skybox, sky, equator and ground colour, fog and directional light values
 * for one lighting setup, with a static Clone that copies every field into a new instance so the
 * copy can change without touching the source.
 */
using System;
using UnityEngine;

namespace Flutter.Data
{
    [Serializable]
    public class LightingSettings
    {
        
        public float SkyBoxExposure;
        public Color SkyBoxTint;
        public Color SkyColor;
        public Color EquatorColor;
        public Color GroundColor;
        public Color FogColor;
        public float FogStartDistance;
        public float FogEndDistance;
        public Color DirectionalLightColor;

        /// <summary>
        /// Color is a struct, so each field is copied by value; a null argument throws
        /// NullReferenceException.
        /// </summary>
        public static LightingSettings Clone(LightingSettings lightingSettings)
        {
            return new LightingSettings()
            {
                SkyBoxExposure = lightingSettings.SkyBoxExposure,
                SkyBoxTint = lightingSettings.SkyBoxTint,
                SkyColor = lightingSettings.SkyColor,
                EquatorColor = lightingSettings.EquatorColor,
                GroundColor = lightingSettings.GroundColor,
                FogColor = lightingSettings.FogColor,
                FogStartDistance = lightingSettings.FogStartDistance,
                FogEndDistance = lightingSettings.FogEndDistance,
                DirectionalLightColor = lightingSettings.DirectionalLightColor
            };
        }
    }
}
