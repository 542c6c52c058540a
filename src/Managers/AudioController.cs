/*
 * Drives game audio through an AudioManager and FMOD: time-of-day music transitions and stingers
 * chosen by preset name, crossfaded ambience loops, cursor clicks and material-based collision
 * sounds. Zenject calls Initialise, and InjectWeather must run before any ambience change because
 * crossfades read the weather manager's light transition time. SetTimeOfDay is the main entry: it
 * moves the music on from the remembered _currentTimeOfDay, then swaps the ambience loop and
 * toggles positional emitters. Coroutines run on the injected player object, and the ambience
 * fields track one current instance and one fading-out instance, so a new change can cut an
 * unfinished fade.
 */
using FMOD;
using FMOD.Studio;
using FMODUnity;
using Flutter.Enums;
using Flutter.Extensions;
using Flutter.Objects;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using Debug = UnityEngine.Debug;

namespace Flutter.Managers
{
    /// <summary>
    /// A plain class rather than a MonoBehaviour, so every coroutine below is started and stopped
    /// on _player.
    /// </summary>
    public class AudioController 
    {
        private AudioManager _audioManager;
        private PlayerRoot _player;
        private WeatherManager _weatherManager;
        private string _cursorSound;

        /// <summary>
        /// Starts empty so EnablePositionalAmbience does nothing until InjectWeather fills it.
        /// </summary>
        private StudioEventEmitter[] _ambiencePoints = new StudioEventEmitter[0];

        public AudioController()
        {
            _cursorSound = "event:/UI/Cursor/CursorSelect5_tonal";
            // -1 serves as a start value meaning no time of day has been set yet;
            // PlayTimeOfDayMusic checks for it by casting back to int.
            _currentTimeOfDay = (TimeOfDay)(-1);

            _cursorUseParam = true;
            _cursorTone = 1;
            // The starting Tone of 2 is never heard, because PlayCursorSound overwrites Tone
            // before every parameterised play.
            _cursorToneParam = (new Dictionary<string, float>() { { "Tone", 2.0f } });
        }

        /// <summary>
        /// Zenject method injection. The player is kept as the host for all coroutines, so it must
        /// exist before any fade starts.
        /// </summary>
        [Inject]
        private void Initialise(AudioManager audioManager, EliasPlayer eliasPlayer, PlayerRoot player)
        {
            _audioManager = audioManager;
            _player = player;
        }

        public void InjectWeather(WeatherManager weatherManager)
        {
            _weatherManager = weatherManager;
            // Collects every FMOD emitter under the child named AmbiencePoints; these are the
            // positional sources switched on for day weather and off otherwise.
            _ambiencePoints = _weatherManager.transform.SearchForNamedChild("AmbiencePoints", false)
                .GetComponentsInChildren<StudioEventEmitter>();
        }

        public void PlayEndGameStinger(float delay = 0f)
        {
            // MusicFadeTime equals the fade-down length in FadeMusicLevelCoroutine (5 steps of 0.1
            // s). The stinger therefore starts at delay + 0.5 s, when the music has reached its
            // quiet level, and the music stays down for 6 s after that.
            FadeMusicLevel(delay, 6.0f);
            _audioManager.PlayOneShot("event:/Music/Stingers/GameFinish", (delay + MusicFadeTime));
        }
        public void PlayDiscoveryStinger(bool isComplete = false, float delay = 0.0f)
        {
            // The preset is picked by completion and the current time of day. Day and StormDay
            // share a preset, as do Night and CloudyNight.
            string soundEvent = string.Empty;
            if (isComplete)
            {
                switch (_currentTimeOfDay)
                {
                    case TimeOfDay.Day:
                    case TimeOfDay.StormDay:
                        soundEvent = "Butterfly Documented - Day";
                        break;
                    case TimeOfDay.Dusk:
                        soundEvent = "Butterfly Documented - Dusk";
                        break;
                    case TimeOfDay.Night:
                    case TimeOfDay.CloudyNight:
                        soundEvent = "Butterfly Documented - Night";
                        break;
                    case TimeOfDay.StormNight:
                        soundEvent = "Butterfly Documented - Stormy";
                        break;
                }
            }
            else
            {
                switch (_currentTimeOfDay)
                {
                    case TimeOfDay.Day:
                    case TimeOfDay.StormDay:
                        soundEvent = "Butterfly Discovered - Day";
                        break;
                    case TimeOfDay.Dusk:
                        soundEvent = "Butterfly Discovered - Dusk";
                        break;
                    case TimeOfDay.Night:
                    case TimeOfDay.CloudyNight:
                        soundEvent = "Butterfly Discovered - Night";
                        break;
                    case TimeOfDay.StormNight:
                        soundEvent = "Butterfly Discovered - Stormy";
                        break;
                }
            }
            // A failure in the preset call is logged with the preset name and time of day instead
            // of reaching the caller.
            try
            {
                _audioManager.PlayEliasPreset(soundEvent);
            }
            catch(Exception e)
            {
                Debug.LogFormat("Exception playing \"{0}\".  Current TimeOfDay = {1}", soundEvent, _currentTimeOfDay);
                Debug.LogFormat("Exception Was:{0}", e.ToString());
            }
        }
        public void PlayDiscoveryPerchStinger(float delay = 0.0f)
        {
            _audioManager.PlayOneShot("event:/Music/Stingers/stg_new_species_perch", (delay + 0.5f));
        }
        public void PlayFriendshipLevelUpStinger()
        {
            // Uses the same time-of-day grouping as the discovery stingers; a time of day with no
            // case plays nothing.
            switch (_currentTimeOfDay)
            {
                case TimeOfDay.Day:
                case TimeOfDay.StormDay:
                    _audioManager.PlayEliasPreset("Friendship Sting - Day");
                    break;
                case TimeOfDay.Dusk:
                    _audioManager.PlayEliasPreset("Friendship Sting - Dusk");
                    break;
                case TimeOfDay.Night:
                case TimeOfDay.CloudyNight:
                    _audioManager.PlayEliasPreset("Friendship Sting - Night");
                    break;
                case TimeOfDay.StormNight:
                    _audioManager.PlayEliasPreset("Friendship Sting - Stormy");
                    break;
            }
        }

        /// <summary>
        /// Plays the preset or presets that take the music from _currentTimeOfDay to timeOfDay,
        /// then records the new value; asking for the current value does nothing. The immediate
        /// flag only affects Day, Dusk and Night, where it restarts the target from silence instead
        /// of chaining from the previous state.
        /// </summary>
        private void PlayTimeOfDayMusic(TimeOfDay timeOfDay, bool immediate)
        {
            if(_currentTimeOfDay != timeOfDay)
            {
                // On the first call, a non-Day target first starts Day music and treats Day as
                // current, so the chains below have a starting point. For example, a first
                // non-immediate Night plays Day lvl 1 from Silence, then Day to Dusk, then Dusk to
                // Night.
                if((int)_currentTimeOfDay == -1 && timeOfDay != TimeOfDay.Day)
                {
                    _audioManager.PlayEliasPreset("Day lvl 1 from Silence", true);
                    _currentTimeOfDay = TimeOfDay.Day;
                }

                switch (timeOfDay)
                {
                    case TimeOfDay.Day:
                        if (immediate)
                        {
                            _audioManager.PlayEliasPreset("Day lvl 1 from Silence", true);
                        }
                        else
                        {
                            // Only Stormy Night has its own route back to Day; any other previous
                            // state restarts Day from silence.
                            if(_currentTimeOfDay == TimeOfDay.StormNight)
                            {
                                _audioManager.PlayEliasPreset("Stormy Night to Day");
                            }
                            else
                            {
                                _audioManager.PlayEliasPreset("Day lvl 1 from Silence", true);
                            }
                        }
                        break;
                    case TimeOfDay.Dusk:
                        if (immediate)
                        {
                            _audioManager.PlayEliasPreset("Dusk from Silence", true);
                        }
                        else
                        {
                            _audioManager.PlayEliasPreset("Day to Dusk");
                        }
                        break;
                    case TimeOfDay.Night:
                        if (immediate)
                        {
                            _audioManager.PlayEliasPreset("Night from Silence", true);
                        }
                        else
                        {
                            // From Day the music passes through Dusk first. It then continues with
                            // Dusk to Night unless it came from Stormy Night.
                            if (_currentTimeOfDay == TimeOfDay.Day)
                            {
                                _audioManager.PlayEliasPreset("Day to Dusk");
                            }

                            if (_currentTimeOfDay == TimeOfDay.StormNight)
                            {
                                _audioManager.PlayEliasPreset("StormyNight to Night");
                            }
                            else
                            {
                                _audioManager.PlayEliasPreset("Dusk to Night");
                            }
                        }
                        break;
                    case TimeOfDay.StormDay:
                        // From any state other than Night or CloudyNight, Night music is started
                        // first and the same Cloudy Night to Stormy Day transition follows.
                        if (_currentTimeOfDay == TimeOfDay.CloudyNight || _currentTimeOfDay == TimeOfDay.Night)
                        {
                            _audioManager.PlayEliasPreset("Cloudy Night to Stormy Day");
                        }
                        else
                        {
                            _audioManager.PlayEliasPreset("Night from Silence");
                            _audioManager.PlayEliasPreset("Cloudy Night to Stormy Day");
                        }
                        break;
                    case TimeOfDay.StormNight:
                        _audioManager.PlayEliasPreset("Stormy Day to Stormy Night");
                        break;
                    case TimeOfDay.CloudyNight:
                        Debug.LogFormat("set cloudy night from {0}", _currentTimeOfDay);
                        // From Day, Day to Dusk plays first; Dusk to Cloudy Night then plays
                        // whatever the previous state was.
                        if (_currentTimeOfDay == TimeOfDay.Day)
                        {
                            _audioManager.PlayEliasPreset("Day to Dusk");
                        }
                        else
                        {
                            if (_currentTimeOfDay == TimeOfDay.Night)
                            {
                                _audioManager.PlayEliasPreset("Day to Dusk");
                            }
                        }

                        _audioManager.PlayEliasPreset("Dusk to Cloudy Night");
                        break;
                }
                // Updated only after the switch because every case reads the old value.
                _currentTimeOfDay = timeOfDay;
            }
        }

        public void SetCursorSound(string eventName)
        {
            _cursorSound = eventName;
        }
        public void PlayCursorSound()
        {
            // Only the parameterised cursor event uses Tone. Calls alternate between Tone 1 and a
            // tone that cycles 2, 3, 4, so successive clicks on a fresh controller give 1, 2, 1,
            // 3, 1, 4, 1, 2.
            if (_cursorSound.StartsWith("event:/UI/Cursor/CursorSelect6_params"))
            {
                _cursorUseParam = !_cursorUseParam;
                if(_cursorUseParam)
                {
                    _cursorTone ++;
                    if (_cursorTone == 5) { _cursorTone = 2; }
                    _cursorToneParam["Tone"] = _cursorTone;
                }
                else
                {
                    _cursorToneParam["Tone"] = 1;
                }
                
                _audioManager.PlayOneShot(_cursorSound, 0f, _cursorToneParam);
            }
            else
            {
                _audioManager.PlayOneShot(_cursorSound);
            }
        }
        
        /// <summary>
        /// Stops any tracked music event with fade-out, then starts the Day preset from silence.
        /// </summary>
        public void PlayMusic(string musicEventName = "")
        {
            StopMusic();
            _audioManager.PlayEliasPreset("Day lvl 1 from Silence", true);
        }
        public void StopMusic()
        {
            if(_musicEvent.HasValue)
            {
                _musicEvent.Value.stop(STOP_MODE.ALLOWFADEOUT);
                _musicEvent = null;
            }
        }
        /// <summary>
        /// Restarts the dip if one is already running, so two coroutines never step the same volume
        /// at once. Does nothing while no music event is tracked.
        /// </summary>
        public void FadeMusicLevel(float delay, float fadeTime)
        {
            if(_musicEvent.HasValue)
            {
                if (_musicFadeCoroutine != null)
                {
                    _player.StopCoroutine(_musicFadeCoroutine);
                }
                _musicFadeCoroutine = _player.StartCoroutine(FadeMusicLevelCoroutine(delay, fadeTime));
            }
        }

        /// <summary>
        /// Lowers the music in MusicFadeSteps equal steps 0.1 s apart and holds it at
        /// MusicFadeLevel for fadeTime. It then raises it in the same steps and finally pins it to
        /// 1. From a volume of 1: step = (1 - 0.5) / 5 = 0.1, giving 0.9, 0.8 … 0.5 over 0.5 s,
        /// then back up to 1.0.
        /// </summary>
        private IEnumerator FadeMusicLevelCoroutine(float delay, float fadeTime)
        {
            yield return new WaitForSeconds(delay);

            EventInstance eventInstance = _musicEvent.Value;
            float currentVolume = 1f;
            float finalVolume = 0;

            // A failed volume read is only logged; the fade still runs with whatever values came
            // back.
            RESULT result = _musicEvent.Value.getVolume(out currentVolume, out finalVolume);
            if(result != RESULT.OK)
            {
                Debug.LogFormat("FMOD GetMusicVolume result error:{0}", result.ToString());
            }

            float volumeStep = (currentVolume - MusicFadeLevel) / MusicFadeSteps;
            float volume = currentVolume;
            
            for (int i = 0; i < MusicFadeSteps; i++)
            {
                volume -= volumeStep;
                eventInstance.setVolume(volume);
                yield return new WaitForSeconds(0.1f);
            }

            // set the music level to the chosen qutiet level
            eventInstance.setVolume(MusicFadeLevel);

            // wait for the passed fade time before restoring the level
            yield return new WaitForSeconds(fadeTime);

            for (int i = 0; i < MusicFadeSteps; i++)
            {
                volume += volumeStep;
                eventInstance.setVolume(volume);
                yield return new WaitForSeconds(0.1f);
            }

            // Restores full volume whatever the starting level was, which also removes float drift
            // from the stepped rise.
            eventInstance.setVolume(1f);
        }

        /// <summary>
        /// Path of the ambience last requested; PlayAmbience ignores a repeated request for the
        /// same path.
        /// </summary>
        private string _currentAmbienceEventName;
        /// <summary>
        /// The ambience loop currently playing or fading in.
        /// </summary>
        private EventInstance? _currentAmbienceEvent;
        /// <summary>
        /// The previous loop while it fades out. It is cleared by the fade's completion callback,
        /// or cut short by the next change or by StopAmbience.
        /// </summary>
        private EventInstance? _fadingOutAmbienceEvent;
        private Coroutine _fadingOutAmbienceCoroutine;
        private Coroutine _fadingInAmbienceCoroutine;
        /// <summary>
        /// Time of day the music was last moved to; it holds -1 until the first SetTimeOfDay.
        /// </summary>
        private TimeOfDay _currentTimeOfDay;

        private Coroutine _musicFadeCoroutine;
        /// <summary>
        /// Quiet level, dip duration in seconds and step count for music dips; 5 steps of 0.1 s
        /// give the 0.5 s in MusicFadeTime.
        /// </summary>
        private const float MusicFadeLevel = 0.5f;
        private const float MusicFadeTime = 0.5f;
        private const int MusicFadeSteps = 5;
        /// <summary>
        /// Flipped on each parameterised cursor click to alternate the plain and cycling tones.
        /// </summary>
        private bool _cursorUseParam;
        private float _cursorTone;
        private IDictionary<string, float> _cursorToneParam;
        private EventInstance? _musicEvent;

        /// <summary>
        /// Music goes first so PlayTimeOfDayMusic still sees the previous time of day. Positional
        /// ambience is set last because PlayAmbience can switch it off through StopAmbience.
        /// </summary>
        public void SetTimeOfDay(TimeOfDay timeOfDay, bool immediate)
        {
            PlayTimeOfDayMusic(timeOfDay, immediate);

            switch(timeOfDay)
            {
                case TimeOfDay.CloudyNight:
                    PlayAmbience("event:/AMB/amb_day_wind_deep", 0.75f);
                    break;
                case TimeOfDay.Dusk:
                    PlayAmbience("event:/AMB/AMB_jungle_dusk", 1f);
                    break;
                case TimeOfDay.StormDay:
                    PlayAmbience("event:/AMB/AMB_rain_day", 1f);
                    break;
                case TimeOfDay.StormNight:
                    PlayAmbience("event:/AMB/AMB_rain_night", 1f);
                    break;
                case TimeOfDay.Night:
                    PlayAmbience("event:/AMB/AMB_jungle_night", 1f);
                    break;
                // Covers Day and any value without its own case, including the -1 start value.
                default:
                    PlayAmbience("event:/AMB/AMB_jungle_day", 1f);
                    break;
            }

            // Emitters under AmbiencePoints play only during Day and StormDay.
            EnablePositionalAmbience(timeOfDay == TimeOfDay.Day || timeOfDay == TimeOfDay.StormDay);
        }

        private void EnablePositionalAmbience(bool isEnabled)
        {
            for (int i = 0; i < _ambiencePoints.Length; i++)
            {
                if(isEnabled)
                {
                    _ambiencePoints[i].Play();
                }
                else
                {
                    _ambiencePoints[i].Stop();
                }
            }
        }

        private void PlayAmbience(string ambienceEventName, float volume)
        {
            // Calls outside play mode, or for the path already requested, change nothing.
            if(Application.isPlaying && _currentAmbienceEventName != ambienceEventName)
            {
                _currentAmbienceEventName = ambienceEventName;

                // The crossfade length comes from the weather lighting, so InjectWeather must have
                // run; _weatherManager is null until then.
                float lightTransitionTime = _weatherManager.LightTransitionTime;

                bool hasCurrentAmbience = _currentAmbienceEvent.HasValue;

                if(hasCurrentAmbience)
                {
                    // A previous fade still in progress is cut. Its coroutine is stopped, so its
                    // callback never runs and the fields are cleared here instead. The old
                    // instance is stopped and released at once. The unfinished fade-in of the
                    // current loop is also stopped, leaving that loop at its partial volume to
                    // fade out from.
                    if(_fadingOutAmbienceEvent.HasValue)
                    {
                        if (_fadingOutAmbienceCoroutine != null)
                        {
                            _player.StopCoroutine(_fadingOutAmbienceCoroutine);
                            _fadingOutAmbienceCoroutine = null;
                        }

                        _fadingOutAmbienceEvent.Value.stop(STOP_MODE.IMMEDIATE);
                        _fadingOutAmbienceEvent.Value.release();
                        _fadingOutAmbienceEvent = null;

                        if(_fadingInAmbienceCoroutine != null)
                        {
                            _player.StopCoroutine(_fadingInAmbienceCoroutine);
                            _fadingInAmbienceCoroutine = null;
                        }    
                    }

                    if(_currentAmbienceEvent.HasValue)
                    {
                        // The current loop becomes the fading one; the callback clears these
                        // fields once FadeAudioEvent has stopped and released it.
                        _fadingOutAmbienceEvent = _currentAmbienceEvent;
                        _fadingOutAmbienceCoroutine = _player.StartCoroutine(
                            FadeAudioEvent(_currentAmbienceEvent.Value, lightTransitionTime, 0f, true, () =>
                            {
                                _fadingOutAmbienceCoroutine = null;
                                _fadingOutAmbienceEvent = null;
                            }));
                    }
                }
                else
                {
                    // With nothing playing, this clears any leftover fading instance and turns the
                    // positional emitters off. The name set above is kept, because no current
                    // event exists for StopAmbience to clear it.
                    StopAmbience();
                }

                if (!string.IsNullOrEmpty(ambienceEventName))
                {
                    _currentAmbienceEvent = RuntimeManager.CreateInstance(ambienceEventName);

                    // In a crossfade the new loop starts silent and rises to volume over the same
                    // time the old one falls to 0. With a 3 s transition, after 1.5 s each is at
                    // half its level.
                    if(hasCurrentAmbience)
                    {
                        _currentAmbienceEvent.Value.setVolume(0f);
                        _currentAmbienceEvent.Value.start();
                        _fadingInAmbienceCoroutine = _player.StartCoroutine(FadeAudioEvent(_currentAmbienceEvent.Value, lightTransitionTime, volume, false, () => { _fadingInAmbienceCoroutine = null; }));
                    }
                    else
                    {
                        _currentAmbienceEvent.Value.setVolume(volume);
                        _currentAmbienceEvent.Value.start();
                    }
                }
            }
        }

        /// <summary>
        /// Moves an instance's volume linearly from its current value to toVolume over fadeTime
        /// seconds, one step per frame. It can then stop and release the instance, and it runs
        /// onCompleteAction last. Example: start 1, target 0, fadeTime 2; after 0.5 s of frames
        /// lerp = 0.25, so volume = 0.75. Clamp01 stops the last frame from overshooting.
        /// </summary>
        private IEnumerator FadeAudioEvent(EventInstance eventInstance, float fadeTime, float toVolume, bool destroyOnComplete, Action onCompleteAction)
        {
            yield return new WaitForSeconds(0);

            // The hash code is only a fallback label for the log message when the event path
            // cannot be read.
            string eventName = eventInstance.GetHashCode().ToString();

            EventDescription eventDescription;
            if (eventInstance.getDescription(out eventDescription) == RESULT.OK)
            {
                eventDescription.getPath(out eventName);
            }

            float elapsedTime = 0f;
            float startVolume = 0, finalVolume = 0;

            // If the volume cannot be read, no fade happens and the instance is not released.
            // onCompleteAction still runs, so the caller's fields are cleared either way.
            if (eventInstance.getVolume(out startVolume, out finalVolume) == RESULT.OK)
            {
                // A fadeTime of 0 or less skips the loop and leaves the volume unchanged before
                // any stop.
                while (elapsedTime < fadeTime)
                {
                    elapsedTime += Time.deltaTime;
                    var lerp = Mathf.Clamp01(elapsedTime / fadeTime);
                    var value = startVolume + (lerp * (toVolume - startVolume));

                    eventInstance.setVolume(value);
                    yield return new WaitForSeconds(0);
                }

                if (destroyOnComplete)
                {
                    eventInstance.stop(STOP_MODE.IMMEDIATE);
                    eventInstance.release();
                }
            }
            else
            {
                Debug.LogFormat("Unable to get volume for fading ambience event {0}", eventName);
            }

            // Not reached when the coroutine is stopped through StopCoroutine, which is why
            // callers clear the matching fields themselves when they stop it.
            if(onCompleteAction != null)
            {
                onCompleteAction();
            }
        }

        /// <summary>
        /// The current loop gets its FMOD fade-out, while a loop already fading is cut at once. The
        /// name is cleared so the same ambience can be requested again.
        /// </summary>
        public void StopAmbience()
        {
            if (_currentAmbienceEvent.HasValue)
            {
                _currentAmbienceEvent.Value.stop(STOP_MODE.ALLOWFADEOUT);
                _currentAmbienceEvent.Value.release();
                _currentAmbienceEvent = null;
                _currentAmbienceEventName = string.Empty;
            }

            if(_fadingOutAmbienceEvent.HasValue)
            {
                if (_fadingOutAmbienceCoroutine != null)
                {
                    _player.StopCoroutine(_fadingOutAmbienceCoroutine);
                    _fadingOutAmbienceCoroutine = null;
                }

                _fadingOutAmbienceEvent.Value.stop(STOP_MODE.IMMEDIATE);
                _fadingOutAmbienceEvent.Value.release();
                _fadingOutAmbienceEvent = null;
            }

            EnablePositionalAmbience(false);
        }

        /// <summary>
        /// Both objects need a SoundCollisionObject, and an empty event name from the lookup means
        /// the pair has no sound.
        /// </summary>
        public void PlayCollisionAudio(SoundCollisionObject dragableObject, SoundCollisionObject staticObject, Vector3 position)
        {
            if (dragableObject != null && staticObject != null)
            {
                string eventName = GetObjectCollisionEvent(dragableObject.ObjectMaterial, staticObject.ObjectMaterial);

                if (eventName != string.Empty)
                {
                    _audioManager.PlayOneShot(eventName, position);
                }
            }
        }

        /// <summary>
        /// Looks up the sound by the hit object's material first, then by the dragged object's.
        /// Pairs are not symmetric: Rock dragged onto Wood gives RockHitWood, while Wood dragged
        /// onto Rock matches no inner case and returns an empty string. Fruit as the hit material
        /// gives the fruit sound for any dragged material, and Water always returns a splash.
        /// </summary>
        private string GetObjectCollisionEvent(ObjectMaterial dragableMaterial, ObjectMaterial staticMaterial)
        {
            switch (staticMaterial)
            {
                case ObjectMaterial.Ground:
                    switch (dragableMaterial)
                    {
                        case ObjectMaterial.Metal:
                        case ObjectMaterial.Cup:
                            return "event:/SFX/World Sounds/RockHitGround";
                        case ObjectMaterial.Rock:
                            return "event:/SFX/World Sounds/RockHitGround";
                        case ObjectMaterial.Wood:
                            return "event:/SFX/World Sounds/StickHitGround";
                        case ObjectMaterial.Fruit:
                            return "event:/SFX/World Sounds/FruitHitGround";
                    }
                    break;
                case ObjectMaterial.Cup:
                case ObjectMaterial.Metal:
                    switch (dragableMaterial)
                    {
                        case ObjectMaterial.Metal:
                            return "event:/SFX/World Sounds/MetalHitMetal";
                        case ObjectMaterial.Fruit:
                            return "event:/SFX/World Sounds/FruitHitGround";
                    }
                    break;
                case ObjectMaterial.Wood:
                    switch (dragableMaterial)
                    {
                        case ObjectMaterial.Rock:
                            return "event:/SFX/World Sounds/RockHitWood";
                        case ObjectMaterial.Fruit:
                            return "event:/SFX/World Sounds/FruitHitGround";
                        case ObjectMaterial.Metal:
                        case ObjectMaterial.Cup:
                            return "event:/SFX/World Sounds/MetalHitMetal";
                    }
                    break;
                case ObjectMaterial.Rock:
                    switch (dragableMaterial)
                    {
                        case ObjectMaterial.Rock:
                            return "event:/SFX/World Sounds/RockHitRock";
                        case ObjectMaterial.Fruit:
                            return "event:/SFX/World Sounds/FruitHitGround";
                        case ObjectMaterial.Metal:
                        case ObjectMaterial.Cup:
                            return "event:/SFX/World Sounds/MetalHitMetal";

                    }
                    break;
                case ObjectMaterial.Fruit: 
                    return "event:/SFX/World Sounds/FruitHitGround";
                case ObjectMaterial.Water:
                    switch (dragableMaterial)
                    {
                        case ObjectMaterial.Rock:
                            return "event:/SFX/World Sounds/RockSplash";
                        case ObjectMaterial.Cup:
                            return "event:/SFX/World Sounds/CupHitWater";
                        default:
                            return "event:/SFX/World Sounds/RockSplash";
                    }
            }

            // Reached for every unlisted pair, including hit materials that have no case.
            return string.Empty;
        }

        /// <summary>
        /// GetComponent gives null when the component is missing, and the other overload treats
        /// null as no sound.
        /// </summary>
        public void PlayCollisionAudio(GameObject dragableObject, GameObject collisionObject, Vector3 position)
        {
            var dragableMaterial = dragableObject.GetComponent<SoundCollisionObject>();
            var staticMaterial = collisionObject.GetComponent<SoundCollisionObject>();

            PlayCollisionAudio(dragableMaterial, staticMaterial, position);
        }
    }
}
