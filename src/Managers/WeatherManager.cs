/*
 * Drives the scene's time of day and weather: ambient and fog values, sun colour, skybox, tent and
 * mushroom emissives, particle effects (rain, lightning, fireflies, rays, dust, rainbow) and
 * music. Zenject calls Initialise to collect its dependencies and child objects. ChangeTimeOfDay
 * switches particles, then either snaps everything through ResetTimeOfDay or starts
 * ChangeLightingSetting, which lerps the lighting over 100 ticks, waits for the skybox blender and
 * then commits _currentTimeOfDay. The _isTransitioning flag queues transitions one after another
 * and suppresses lightning flashes while one runs. Music requests are queued and applied by
 * Update, so several requests in one frame become one change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Flutter.Characters.Butterfly;
using Flutter.Data;
using Flutter.Enums;
using Flutter.Extensions;
using Flutter.Objects;
using Flutter.Objects.Custom;
using Flutter.UI;
using UnityEngine;
using Zenject;
using Random = UnityEngine.Random;

namespace Flutter.Managers
{
    /// <summary>
    /// ExecuteInEditMode makes Unity also call Start and Update in the editor outside play mode.
    /// </summary>
    [ExecuteInEditMode]
    public class WeatherManager : MonoBehaviour
    {
        /// <summary>
        /// percent is transition progress. ResetTimeOfDay passes 1, and ChangeLightingSetting
        /// passes values stepping by 0.01 from about 0.01 up to about 1.
        /// </summary>
        public delegate void OnTimeOfDayTransitionHandler(TimeOfDay fromTimeOfDay, TimeOfDay toTimeOfDay, float percent);

        /// <summary>
        /// Set to the target at the start of ChangeTimeOfDay, so it leads CurrentTimeOfDay, which
        /// only changes when a transition finishes or a reset runs.
        /// </summary>
        public TimeOfDay TransitioningTimeOfDay { get; private set; }
        /// <summary>
        /// Initialise sets this to 1, and nothing in this class changes it afterwards.
        /// </summary>
        public int DayNumber { get; private set; }

        /// <summary>
        /// Field-injected by Zenject. ResetTimeOfDay skips persisting the time of day when this is
        /// null.
        /// </summary>
        [Inject] private DataManager _dataManager;

        private AudioController _audioController;

        private AudioManager _audioManager;
        /// <summary>
        /// Transitions and rainbow fades split their duration into this many waits, paired with a
        /// 0.01 step so that progress reaches 1.
        /// </summary>
        private const int TicksPerTransition = 100;
        /// <summary>
        /// GetLightingSettings maps each TimeOfDay to one of these assets, and any unlisted value
        /// falls back to DaySettings.
        /// </summary>
        [SerializeField]
        public LightingSettings DaySettings;
        [SerializeField]
        public LightingSettings DuskSettings;
        [SerializeField]
        public LightingSettings NightSettings;
        [SerializeField]
        public LightingSettings StormSettings;
        [SerializeField]
        public LightingSettings StormNightSettings;
        [SerializeField]
        public LightingSettings CloudyNightSettings;
        /// <summary>
        /// Base duration in seconds. With 60, a transition to Day takes about 30 s and any other
        /// transition about 60 s, a rainbow fade-in about 240 s and a fade-out about 60 s. Waits
        /// are rounded up to whole frames, so real times run slightly longer.
        /// </summary>
        public float LightTransitionTime = 60f;
        /// <summary>
        /// Day gives the tent black, and every other time of day, storms included, gives it the
        /// (2,2,2) colour.
        /// </summary>
        private readonly Color tentDayColor = Color.black;
        private readonly Color tentNightColor = new Color(2, 2, 2);
        /// <summary>
        /// Found under the player's transform in Initialise, not under this object.
        /// </summary>
        private ParticleSystem _rainParticles;
        public Light SunLight;
        /// <summary>
        /// GetCubeMap chooses among these during a reset. The storm cubemap serves StormDay,
        /// StormNight and CloudyNight alike.
        /// </summary>
        [SerializeField]

        private Cubemap _dayCubeMap;
        [SerializeField]
        private Cubemap _duskCubeMap;
        [SerializeField]
        private Cubemap _nightCubeMap;
        [SerializeField]
        private Cubemap _stormCubeMap;

        /// <summary>
        /// ResetTimeOfDay raises this once with percent 1. ChangeLightingSetting raises it after
        /// every tick, with CurrentTimeOfDay still holding the starting value.
        /// </summary>
        public event OnTimeOfDayTransitionHandler OnTimeOfDayTransition;
        /// <summary>
        /// Cached shader property ID for "_TintColor", used by the rainbow SetColor calls.
        /// Initialise fills it before it calls EnableRainbow.
        /// </summary>
        private int _tintColorIndex;
        private GameObject _fireFlies;
        /// <summary>
        /// True from the first frame of ChangeLightingSetting until it commits the new time of day.
        /// Later transitions wait on it, CycleTimeOfDay polls it and LightningFlash refuses to run
        /// while it is set.
        /// </summary>
        private bool _isTransitioning;
        private GodRayParticleManager _godRayManager;
        private TentObject _tentObject;


        private MushroomEmissiveManager _mushroomEmissiveManager;
        private SkyboxBlender _skyboxBlender;

        /// <summary>
        /// A public field, so Unity serializes it and it can be set in the inspector. During a
        /// transition it keeps the old value, which supplies the "from" settings and event
        /// argument.
        /// </summary>
        public TimeOfDay _currentTimeOfDay;

        public TimeOfDay CurrentTimeOfDay => _currentTimeOfDay;
        private ParticleSystem _lightning;
        private GameObject _rays;
        private GameObject _dust;
        private GameObject _rainbow;

        /// <summary>
        /// The rainbow fades lerp only the tint alpha, between 0 and 0.4, keeping it white.
        /// </summary>
        private readonly Color _clearWhiteFade = new Color(1, 1, 1, 0);
        private readonly Color _fullRainbowColor = new Color(1, 1, 1, 0.4f);

        public void Start()
        {
            // Initialise caches the same ID. PropertyToID gives the same value for the same name,
            // so assigning it twice changes nothing.
            _tintColorIndex = Shader.PropertyToID("_TintColor");
        }

        /// <summary>
        /// Music request queued by ChangeTimeOfDay and consumed by Update, holding only the most
        /// recent time of day.
        /// </summary>
        private bool _pendingMusicChange;
        private TimeOfDay _pendingMusicTimeOfDay;
        private bool _pendingMusicChangeImmediate;

        private void Update()
        {
            // The flag is cleared before the call, so each queued request reaches the audio
            // controller once.
            if (_pendingMusicChange)
            {
                _pendingMusicChange = false;
                _audioController.SetTimeOfDay(_pendingMusicTimeOfDay, _pendingMusicChangeImmediate);
            }
        }

        /// <summary>
        /// Zeroes skybox exposure and all three ambient colours, leaving fog and the sun untouched.
        /// ResetTimeOfDay restores them from the lighting settings.
        /// </summary>
        public void BlackOutScene()
        {
            RenderSettings.skybox.SetFloat("_Exposure", 0f);
            RenderSettings.ambientSkyColor = Color.black;
            RenderSettings.ambientEquatorColor = Color.black;
            RenderSettings.ambientGroundColor = Color.black;
        }

        /// <summary>
        /// strength 1, 2 or 3 sets 25, 150 or 300 particles per second. Any other value leaves the
        /// previous rate, and a disabled call leaves the rate alone. Lightning is toggled
        /// separately, even while rain is off.
        /// </summary>
        public void StartRainEffect(bool enable, int strength = 1, bool lightning = false)
        {
            _rainParticles.gameObject.SetActive(enable);

            if (enable == true)
            {
                // The emission module is a struct handle, and assigning rateOverTime through it
                // writes to the particle system.
                var rainParticleEmission = _rainParticles.emission;
                switch (strength)
                {
                    case 1:
                        rainParticleEmission.rateOverTime = 25;
                        break;
                    case 2:
                        rainParticleEmission.rateOverTime = 150;
                        break;
                    case 3:
                        rainParticleEmission.rateOverTime = 300;
                        break;
                    default:
                        break;
                }
            }

            _lightning.gameObject.SetActive(lightning);
        }

        private Coroutine _stormAmbienceCoroutine;

        /// <summary>
        /// Cycle through time-of-day, from Day to Night
        /// </summary>
        /// <returns></returns>
        private IEnumerator CycleTimeOfDay()
        {
            // Each pass advances one enum value until Night, then wraps to Day, so the first
            // transition goes to the value after Day.
            var newTimeOfDay = TimeOfDay.Day;

            while (true)
            {
                if (newTimeOfDay < TimeOfDay.Night)
                {
                    newTimeOfDay++;
                }
                else
                {
                    newTimeOfDay = TimeOfDay.Day;
                }

                StartCoroutine(ChangeLightingSetting(newTimeOfDay));

                // StartCoroutine runs ChangeLightingSetting up to its first yield, and that sets
                // _isTransitioning before this check, so the loop waits for the whole transition.
                while (_isTransitioning == true)
                {
                    yield return new WaitForEndOfFrame();
                }
            }
        }

        /// <summary>
        /// Zenject method injection. It wires the skybox blender, audio, tent and player, looks up
        /// named children, and registers this manager with the player and the audio controller.
        /// transform.Find returns null for a missing child, so .gameObject then throws.
        /// </summary>
        [Inject]
        public void Initialise(SkyboxBlender skyboxBlender, GodRayParticleManager godRayManager, PlayerRoot player, AudioManager audioManager, AudioController audioController, TentObject tent)
        {
            _skyboxBlender = skyboxBlender;
            _tintColorIndex = Shader.PropertyToID("_TintColor");
            _mushroomEmissiveManager = transform.SearchForNamedChild<MushroomEmissiveManager>("Mushrooms");
            DayNumber = 1;
            _tentObject = tent;
            _godRayManager = godRayManager;
            _fireFlies = transform.Find("Fireflies").gameObject;
            _rainParticles = player.transform.SearchForNamedChild<ParticleSystem>("Rain_particles");
            _rainParticles.gameObject.SetActive(false);
            _lightning = transform.SearchForNamedChild<ParticleSystem>("Lightning");
            _lightning.gameObject.SetActive(false);
            _rays = transform.Find("Rays").gameObject;
            _dust = transform.Find("Dust").gameObject;
            _rainbow = transform.Find("Rainbow").gameObject;
            // Renderer.material gives this renderer its own material instance, so the tint changes
            // affect only this rainbow.
            _rainbowMaterial = this._rainbow.GetComponent<Renderer>().material;
            _audioManager = audioManager;
            _audioController = audioController;
            player.RegisterWeatherManager(this);
            _audioController.InjectWeather(this);



            // Starts with every effect off until the first ChangeTimeOfDay chooses which to show.
            EnableFireflies(false);
            EnableRainbow(false, false);
            EnableDayTimeParticles(false);
        }

        public void EnableFireflies(bool enable)
        {
            if (_fireFlies != null)
            {
                _fireFlies.SetActive(enable);
            }
        }
        Material _rainbowMaterial;
        /// <summary>
        /// EnableRainbow method allows for the rainbow effect to be enabled/disabled
        /// </summary>
        /// <param name="enable">Enable/Disable rainbow</param>
        /// <param name="fade">Fade the rainbow in and out</param>
        public void EnableRainbow(bool enable, bool fade)
        {
            if (fade)
            {
                StartCoroutine(FadeRainbow(enable));
            }
            else
            {
                _rainbowMaterial.SetColor(_tintColorIndex, _fullRainbowColor);
                _rainbow.SetActive(enable);
            }
        }
        /// <summary>
        /// IEnumerator that fades in and out the rainbow shader
        /// </summary>
        /// <param name="fadeIn">Should we be fading in or out</param>
        /// <returns>IEnumerator</returns>
        private IEnumerator FadeRainbow(bool fadeIn)
        {
            // Activated even for a fade-out so the fading tint stays visible, then set to the
            // final state at the end.
            _rainbow.SetActive(true);

            var waitTime = new WaitForSeconds(0.05f);
            // With LightTransitionTime 60, a fade-in waits 2.4 s per tick (about 240 s in total)
            // and a fade-out 0.6 s per tick (about 60 s).
            var tickTime = fadeIn ? (LightTransitionTime * 4) / TicksPerTransition : LightTransitionTime / TicksPerTransition;

            const float percentPerTick = 0.01f;
            float percent = 0;

            while (percent < 1)
            {
                _rainbowMaterial.SetColor(_tintColorIndex, fadeIn ? Color.Lerp(_clearWhiteFade, _fullRainbowColor, percent) : Color.Lerp(_fullRainbowColor, _clearWhiteFade, percent));

                percent += percentPerTick;
                yield return new WaitForSeconds(tickTime);
            }

            _rainbow.SetActive(fadeIn);
        }

        public void EnableDayTimeParticles(bool enable)
        {
            if (_rays != null)
            {
                _rays.SetActive(enable);
            }

            if (_dust != null)
            {
                _dust.SetActive(enable);
            }
        }

        /// <summary>
        /// Reset time-of-day to setting
        /// </summary>
        /// <returns></returns>
        private void ResetTimeOfDay(TimeOfDay timeOfDay)
        {
            // Snaps straight to the target state without lerping. It resets the tent and mushrooms
            // (duration 0), kills all coroutines, sets the skybox, ambient, fog and sun values,
            // commits the state and notifies listeners with percent 1.
            var newLightingSettings = GetLightingSettings(timeOfDay);

            if (_tentObject != null)
            {
                _tentObject.ResetEmissive(timeOfDay == TimeOfDay.Day ? tentDayColor : tentNightColor, timeOfDay);
            }

            if (_mushroomEmissiveManager != null)
            {
                _mushroomEmissiveManager.SetTimeOfDay(timeOfDay, 0);
            }

            // Stops every coroutine started on this MonoBehaviour, including transitions, the
            // skybox blend started here, rainbow fades, flashes and storm ambience, so none
            // overwrite the snapped values. The flag is cleared because the stopped transition
            // never reaches its own reset.
            StopAllCoroutines();
            _isTransitioning = false;

            // Update Skybox(es)
            if (RenderSettings.skybox != null)
            {
                // Puts the target cubemap in the _Skybox1 slot with _Blend at 0. Exposure, ambient
                // and fog values are applied only when a skybox material exists.
                RenderSettings.skybox.SetTexture("_Skybox1", GetCubeMap(timeOfDay));
                RenderSettings.skybox.SetFloat("_Blend", 0f);

                RenderSettings.skybox.SetFloat("_Exposure", newLightingSettings.SkyBoxExposure);
                RenderSettings.ambientSkyColor = newLightingSettings.SkyColor;
                RenderSettings.ambientEquatorColor = newLightingSettings.EquatorColor;
                RenderSettings.ambientGroundColor = newLightingSettings.GroundColor;
                RenderSettings.fogStartDistance = newLightingSettings.FogStartDistance;
                RenderSettings.fogEndDistance = newLightingSettings.FogEndDistance;
                RenderSettings.fogColor = newLightingSettings.FogColor;
            }

            if (SunLight != null)
            {
                SunLight.color = newLightingSettings.DirectionalLightColor;
            }

            // The previous value is kept so the event reports where the change came from.
            var fromTimeOfDay = _currentTimeOfDay;
            _currentTimeOfDay = timeOfDay;
            if (_dataManager != null)
            {
                _dataManager.SetTimeOfDay(timeOfDay);
            }

            if (OnTimeOfDayTransition != null)
            {
                OnTimeOfDayTransition(fromTimeOfDay, timeOfDay, 1);
            }

            // Restarted here because StopAllCoroutines above ended any earlier ambience loop.
            if (timeOfDay == TimeOfDay.StormNight)
            {
                _stormAmbienceCoroutine = StartCoroutine(StormyNightAmbience());
            }
        }

        private Cubemap GetCubeMap(TimeOfDay timeOfDay)
        {
            // Unlisted values fall through to the day cubemap via the default label.
            Cubemap cubemap = null;

            switch (timeOfDay)
            {
                default:
                case TimeOfDay.Day:
                    cubemap = _dayCubeMap;
                    break;
                case TimeOfDay.Dusk:
                    cubemap = _duskCubeMap;
                    break;
                case TimeOfDay.Night:
                    cubemap = _nightCubeMap;
                    break;
                case TimeOfDay.StormDay:
                case TimeOfDay.StormNight:
                case TimeOfDay.CloudyNight:
                    cubemap = _stormCubeMap;
                    break;
            }

            return cubemap;
        }

        /// <summary>
        /// Change time-of-day from current to target setting
        /// </summary>
        /// <param name="timeOfDay"></param>
        public void ChangeTimeOfDay(TimeOfDay timeOfDay, bool immediate = false)
        {
            // Any storm lightning loop is ended first. It restarts only when the new target is
            // StormNight, after a reset or once the transition completes.
            if (_stormAmbienceCoroutine != null)
            {
                StopCoroutine(_stormAmbienceCoroutine);
                _stormAmbienceCoroutine = null;
            }

            // Day shows rays and dust, Dusk and Night show fireflies, and storm or cloudy values
            // show neither. Unlisted values leave the particles as they were.
            switch (timeOfDay)
            {
                case TimeOfDay.Day:
                    EnableFireflies(false);
                    EnableDayTimeParticles(true);
                    break;
                case TimeOfDay.Dusk:
                case TimeOfDay.Night:
                    EnableFireflies(true);
                    EnableDayTimeParticles(false);
                    break;
                case TimeOfDay.StormDay:
                case TimeOfDay.StormNight:
                case TimeOfDay.CloudyNight:
                    EnableFireflies(false);
                    EnableDayTimeParticles(false);
                    break;
            }

            TransitioningTimeOfDay = timeOfDay;
            if (immediate)
            {
                ResetTimeOfDay(timeOfDay);
            }
            else
            {
                // A transition already running makes this one wait, because ChangeLightingSetting
                // polls _isTransitioning before starting.
                StartCoroutine(ChangeLightingSetting(timeOfDay));
            }

            // slightly convoluted logic to ensure we don't change music twice in the one frame, which could happen with the day-change logic
            _pendingMusicChangeImmediate = immediate || _pendingMusicChange;
            _pendingMusicChange = true;
            _pendingMusicTimeOfDay = timeOfDay;
        }

        private LightingSettings GetLightingSettings(TimeOfDay timeOfDay)
        {
            // Unlisted values return DaySettings through the default label.
            switch (timeOfDay)
            {
                default:
                case TimeOfDay.Day:
                    return DaySettings;

                case TimeOfDay.Dusk:
                    return DuskSettings;

                case TimeOfDay.Night:
                    return NightSettings;
                
                case TimeOfDay.StormDay:
                    return StormSettings;

                case TimeOfDay.CloudyNight:
                    return CloudyNightSettings;

                case TimeOfDay.StormNight:
                    return StormNightSettings;
            }
        }

        private IEnumerator ChangeLightingSetting(TimeOfDay newTimeOfDay)
        {
            // Polls every 0.1 s, so queued transitions run in call order, each starting after the
            // previous one commits.
            while (_isTransitioning == true)
            {
                yield return new WaitForSeconds(0.1f);
            }
            
            // Transitions to Day take half the time: 60 gives 30 s, and any other target gives 60
            // s.
            var adjustedTransitionTime = newTimeOfDay == TimeOfDay.Day ? LightTransitionTime * 0.5f : LightTransitionTime;

            // Set before the first yield so callers see it as soon as StartCoroutine returns.
            _isTransitioning = true;

            // Read after the wait, so a queued transition starts from the previous transition's
            // committed target.
            var currentLightingSettings = GetLightingSettings(CurrentTimeOfDay);
            var targetLightingSettings = GetLightingSettings(newTimeOfDay);

            if (_skyboxBlender != null)
            {
                // The skybox blend, tent and mushrooms all get the same duration as the ambient
                // lerp so they move together. God rays are on only for Day.
                StartCoroutine(_skyboxBlender.BlendSkybox(newTimeOfDay, targetLightingSettings.SkyBoxExposure, adjustedTransitionTime, TicksPerTransition));
            }

            if (_godRayManager != null)
            {
                _godRayManager.EnableGodRays(newTimeOfDay == TimeOfDay.Day);
            }

            if (_tentObject != null)
            {
                _tentObject.ChangeEmissive(newTimeOfDay == TimeOfDay.Day ? tentDayColor : tentNightColor, adjustedTransitionTime, newTimeOfDay);
            }

            if (_mushroomEmissiveManager != null)
            {
                _mushroomEmissiveManager.SetTimeOfDay(newTimeOfDay, adjustedTransitionTime);
            }

            // div by 100 otherwise this tick-time would only be the time per transition which would always be the same
            var tickTime = adjustedTransitionTime / TicksPerTransition;

            // 100 ticks per transition
            const float percentPerTick = 0.01f;
            var percent = 0f;
            while (percent < 1)
            {
                #region Update Ambient Lighting colours
                RenderSettings.ambientSkyColor = Color.Lerp(currentLightingSettings.SkyColor, targetLightingSettings.SkyColor, percent);
                RenderSettings.ambientEquatorColor = Color.Lerp(currentLightingSettings.EquatorColor, targetLightingSettings.EquatorColor, percent);
                RenderSettings.ambientGroundColor = Color.Lerp(currentLightingSettings.GroundColor, targetLightingSettings.GroundColor, percent);
                RenderSettings.fogStartDistance = Mathf.Lerp(currentLightingSettings.FogStartDistance, targetLightingSettings.FogStartDistance, percent);
                RenderSettings.fogEndDistance = Mathf.Lerp(currentLightingSettings.FogEndDistance, targetLightingSettings.FogEndDistance, percent);
                RenderSettings.fogColor = Color.Lerp(currentLightingSettings.FogColor, targetLightingSettings.FogColor, percent);
                SunLight.color = Color.Lerp(currentLightingSettings.DirectionalLightColor, targetLightingSettings.DirectionalLightColor, percent);
                #endregion

                percent += percentPerTick;

                yield return new WaitForSeconds(tickTime);

                // Raised after the wait with the incremented percent, so listeners see progress
                // already applied on the previous step.
                if (OnTimeOfDayTransition != null)
                {
                    OnTimeOfDayTransition(CurrentTimeOfDay, newTimeOfDay, percent);
                }
            }

            // Need to wait until skyboxes have finished blending
            while (_skyboxBlender.IsBlending)
            {
                yield return new WaitForSeconds(tickTime);
            }

            // Committed only after both the ambient lerp and the skybox blend have finished.
            _currentTimeOfDay = newTimeOfDay;

            _dataManager.SetTimeOfDay(newTimeOfDay);

            if (newTimeOfDay == TimeOfDay.StormNight)
            {
                _stormAmbienceCoroutine = StartCoroutine(StormyNightAmbience());
            }

            // Clearing this releases any queued ChangeLightingSetting and allows lightning flashes
            // again.
            _isTransitioning = false;
        }

        private IEnumerator StormyNightAmbience()
        {
            // The first flash comes no sooner than 50 s after entering StormNight: a 30 s delay
            // plus a random 20–40 s gap before each flash.
            yield return new WaitForSeconds(30);

            while (true)
            {
                yield return new WaitForSeconds(Random.Range(20f, 40f));
                // A larger dist delays the thunder more and makes it quieter. dist 0.5 gives
                // volume 1.5, dist 1 gives 0.75, and dist 2 gives 0.375.
                float dist = Random.Range(0.5f, 2f);
                PlayLightningFlash(dist, 0.75f / dist);
            }
        }

        public void PlayLightningFlash(float thunderDelay, float thunderVolume)
        {
            // thunderDelay is passed to PlayOneShot along with the event path. The flash coroutine
            // starts at once.
            _audioManager.PlayOneShot("event:/SFX/World Sounds/ThunderClapLoudPlaceholder", thunderDelay);
            StartCoroutine(LightningFlash());
        }

        private IEnumerator LightningFlash()
        {
            // Skipped entirely during a transition, so a flash never fights the lighting lerp.
            if (_isTransitioning == false)
            {
                // Color.white * 2 gives components of 2, brighter than plain white.
                Color flashColor = Color.white * 2f;

                var currentLightingSettings = GetLightingSettings(CurrentTimeOfDay);

                const float percentPerTick = 0.05f;
                float percent = 0f;

                RenderSettings.ambientSkyColor = flashColor;
                RenderSettings.ambientEquatorColor = flashColor;
                RenderSettings.ambientGroundColor = flashColor;
                SunLight.color = flashColor;

                // The flash colour holds for one frame, then fades back over about 20 frames,
                // roughly 0.33 s at 60 fps. Fog is left untouched.
                yield return new WaitForEndOfFrame();

                while (percent < 1f)
                {
                    percent += percentPerTick;
                    // The stored settings are read once before the flash. Color.Lerp clamps t, so
                    // the last step lands on them.
                    RenderSettings.ambientSkyColor = Color.Lerp(flashColor, currentLightingSettings.SkyColor, percent);
                    RenderSettings.ambientEquatorColor = Color.Lerp(flashColor, currentLightingSettings.EquatorColor, percent);
                    RenderSettings.ambientGroundColor = Color.Lerp(flashColor, currentLightingSettings.GroundColor, percent);
                    SunLight.color = Color.Lerp(flashColor, currentLightingSettings.DirectionalLightColor, percent);

                    yield return new WaitForEndOfFrame();
                }
            }
            else
            {
                // Keeps the method a valid iterator that finishes on its first step.
                yield return null;
            }
        }
    }
}
