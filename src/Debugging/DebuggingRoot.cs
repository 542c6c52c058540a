/*
 * Holds scene debugging switches. After Zenject injection, Initialise hides the child named
 * "Signposts". Every frame, Update syncs the Unity Profiler with the inspector's EnableProfiling
 * flag and toggles the signposts on the D key. Update depends on Initialise having set _signs.
 */
using Flutter.Extensions;
using UnityEngine;
using Zenject;

namespace Flutter.Debugging
{
    public class DebuggingRoot : MonoBehaviour
    {
        bool _isEnabled;
        Transform _signs;

        [Tooltip("Enables Profiling ***Development Build and Autoconnect Profiler must be enabled in the build settings***")]
        public bool EnableProfiling;

        bool _showSigns;

        [Inject]
        public void Initialise()
        {
            _isEnabled = false;
            // The lookup is non-recursive, so "Signposts" must be a direct child. If it is
            // missing, _signs is null and the SetActive calls throw.
            _signs = gameObject.transform.SearchForNamedChild("Signposts");

            _signs.gameObject.SetActive(false);
        }

        private void Update()
        {
            // Turn the profiler on or off
            EnableProfiler(EnableProfiling);

            // Toggle showing the Quest Signs
            if (Input.GetKeyDown(KeyCode.D))
                ToggleSigns();
        }

        void ToggleSigns()
        {
            // _showSigns starts false, which matches the hidden state set in Initialise, so the
            // first D press shows the signs.
            _showSigns = !_showSigns;

            _signs.gameObject.SetActive(_showSigns);
        }


        public void EnableDebugger(bool enable)
        {
            if (enable == _isEnabled) return;

            _isEnabled = enable;
        }

        public void EnableProfiler(bool enable)
        {
            // Because of the guard, the per-frame call from Update only writes the property when
            // the flag actually changes.
            if (UnityEngine.Profiling.Profiler.enabled != enable)
                UnityEngine.Profiling.Profiler.enabled = enable;
        }

        public void StartCodeProfile(string profiledCodeName)
        {
            
        }

        public void EndCodeProfile()
        {
            
        }
    }
}
