/*
 * Plays FMOD Studio events and drives the Elias music player. One-shots are fire-and-forget: each
 * is created, positioned, given optional parameters, started and released at once, or deferred by
 * a coroutine on the player object when a delay is given. PlayEvent instead hands the started
 * instance back to the caller, who can check it with IsStillPlaying and stop it with
 * StopIfPlaying. Initialise, normally run through Zenject injection, must come first, since
 * one-shots and Elias calls use the player and Elias references it stores.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Flutter;
using Flutter.Objects;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;
using Zenject;

namespace Flutter.Managers
{
    public class AudioManager
    {
        private PlayerRoot _player;
        private EliasPlayer _eliasPlayer;

        [Inject]
        public void Initialise(PlayerRoot player, EliasPlayer eliasPlayer)
        {
            _player = player;
            _eliasPlayer = eliasPlayer;

        }

        public void PlayOneShot(string eventName, float delay = 0f, IDictionary<string, float> parameters = null)
        {
            // The position is read now, so a delayed one-shot plays where the player was at call
            // time, not where they are when it fires.
            var position = _player.transform.position;
            PlayOneShot(eventName, position, delay, parameters);
        }

        public void PlayOneShot(string eventName, Vector3 position, float delay = 0f, IDictionary<string, float> parameters = null)
        {
            if (delay > 0)
            {
                // The coroutine runs on the player MonoBehaviour, so it stops if that object is
                // disabled or destroyed before the delay ends.
                _player.StartCoroutine(PlayAfterDelay(eventName, position, delay, parameters));
            }
            else
            {
                try
                {
                    EventInstance? instance = RuntimeManager.CreateInstance(eventName);
                    if (instance != null)
                    {
                        var eventInstance = (EventInstance)instance;

                        // fixed 3D mode means the sound source is player position, and subsequently we wait until the vo has loaded to play it - therefor we also apply the intended position when told
                        eventInstance.set3DAttributes(position.To3DAttributes());

                        if (parameters != null)
                        {
                            foreach (var kvp in parameters)
                            {
                                // Parameters are set before start so the sound begins with them
                                // applied.
                                eventInstance.setParameterValue(kvp.Key, kvp.Value);
                            }
                        }
                        eventInstance.start();
                        // Releasing right after start lets FMOD free the instance once it
                        // finishes; no handle is kept.
                        eventInstance.release();
                    }
                    else
                    {
                        Debug.LogWarningFormat("Null event returned when trying to play {0} OneShot", new object[] { eventName });
                    }
                }
                catch (Exception e)
                {
                    // Errors are logged as warnings and swallowed, so a bad event path does not
                    // throw to the caller.
                    Debug.LogWarningFormat("Unhandled error while attempting to play Oneshot event {0}\n{1}", new object[] { eventName, e.ToString() });
                }

            }
        }

        private IEnumerator PlayAfterDelay(string eventName, Vector3 position, float delay, IDictionary<string, float> parameters)
        {
            yield return new WaitForSeconds(delay);
            // Calls back with zero delay, so the sound plays immediately once the wait is over.
            PlayOneShot(eventName, position, 0f, parameters);
        }

        public EventInstance? PlayEvent(string eventName, Vector3 position)
        {
            try
            {
                var instance = RuntimeManager.CreateInstance(eventName);
                // fixed 3D mode means the sound source is player position, and subsequently we wait until the vo has loaded to play it - therefor we also apply the intended position when told
                instance.set3DAttributes(position.To3DAttributes());

                instance.start();
                // Not released: the caller owns this instance and is expected to stop it.
                return instance;
            }
            catch (Exception e)
            {
                Debug.LogWarningFormat("Unhandled error while attempting to play event {0}\n{1}", eventName, e.ToString());
            }
            
            // Null means the event could not be created or started.
            return null;

        }
        
        public void StopIfPlaying(EventInstance? eventInstance)
        {
            // ALLOWFADEOUT lets the event's authored fade-out play instead of cutting the sound
            // off.
            if(IsStillPlaying(eventInstance))
                eventInstance?.stop(STOP_MODE.ALLOWFADEOUT);
        }

        public bool IsStillPlaying(EventInstance? eventInstance)
        {
            if (eventInstance != null)
            {
                FMOD.Studio.PLAYBACK_STATE state;
                if (((EventInstance) eventInstance).getPlaybackState(out state) == FMOD.RESULT.OK)
                {
                    // Only PLAYING counts. A null handle, a failed state query, or states such as
                    // STARTING, SUSTAINING or STOPPING all give false, so StopIfPlaying leaves
                    // those alone.
                    return state == PLAYBACK_STATE.PLAYING;
                }
            }
            return false;
        }

        public void PlayEliasPreset(string presetName, bool allowRequiredThemeMissmatch = false)
        {
            Debug.LogFormat("Playing <color=#0000ffff>Elias</color> preset: \"{0}\"", presetName);

            // allowRequiredThemeMissmatch is passed through unchanged to the Elias player.
            _eliasPlayer.RunActionPreset(presetName, allowRequiredThemeMissmatch);
        }

        public void PlayEliasStinger(string stingerName, int stingerLevel = 1, bool isUrgent = false)
        {
            
            Debug.LogFormat("Playing <color=#0000ffff>Elias</color> Stinger: \"{0}\"", stingerName);

            // The stinger's name and level are packed into an event built against the player's
            // Elias instance and handed to QueueEvent.
            var eliasEvent = new EliasPlayStinger
            {
                name = stingerName,
                level = stingerLevel
            };

            _eliasPlayer.QueueEvent(eliasEvent.CreatePlayerStingerEvent(_eliasPlayer.Elias));
            
        }



    }
}
