using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace Flutter.Managers
{
    /// <summary>
    /// Responsible for scene transitions.
    /// </summary>
    public class SceneChanger
    {
        /// <summary>
        /// Optional, so this may be null; ResetAudio checks for that before use.
        /// </summary>
        [InjectOptional]
        private AudioController _audioController;

        public SceneChanger() : base() { }
        
        ///<summary>Changes the scene from EntryScene to the main game scene.</summary>
        public void LoadGameScene()
        {
            // Music and ambience are stopped before every scene load; without a controller this
            // only logs, and the load still goes ahead.
            ResetAudio();

            SceneManager.LoadScene("MainScene");
        }

        ///<summary>Changes scene from the main game back to the Entry Scene.</summary>
        public void LoadEntryScene()
        {
            ResetAudio();

            SceneManager.LoadScene("EntryScene");
        }

        ///<summary>Shows a Goodbye screen scene.</summary>
        public void LoadExitScene()
        {
            ResetAudio();

            SceneManager.LoadScene("ExitScene");
        }

        
        private void ResetAudio()
        {
            if (_audioController != null)
            {
                _audioController.StopAmbience();
                _audioController.StopMusic();
            }
            else
            {
                //shouldn't really get to this point, but this acts as an extra safety net.
                Debug.LogFormat("Unable to reset audio before changing scene (AudioController Missing)");
            }
        }
    }
}
