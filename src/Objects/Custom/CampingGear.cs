/*
 * Clickable camping item that switches between open and closed by setting animator triggers. It
 * plays its optional audio event only when opening with animation. A click on this class requests
 * an animated open. OpenGear does nothing when asked for the state it already has, so further
 * clicks set no more triggers. The animator is fetched during Zenject injection, so OpenGear must
 * not run before injection.
 */
using Flutter.Enums;
using Flutter.Interaction;
using Flutter.Managers;
using UnityEngine;
using Zenject;

namespace Flutter.Objects.Custom
{
    public class CampingGear : ClickableObject
    {
        public string OpenAudioEvent = string.Empty;

        private bool _isOpen;

        protected Animator _animator;
        private AudioManager _audioManager;
        /// <summary>
        /// The trigger hashes are computed once and shared by every instance, so triggers are set
        /// by integer ID rather than by string.
        /// </summary>
        private static int HashOpen = Animator.StringToHash("Open");
        private static int HashClose = Animator.StringToHash("Close");
        private static int HashOpenAnimate = Animator.StringToHash("OpenAnimate");

        public override UIPointerType PointerType
        {
            get { return UIPointerType.Interact; }
        }

        public bool IsOpen { get { return _isOpen; } }

        [Inject]
        void Initialise(AudioManager audioManager)
        {
            _animator = GetComponent<Animator>();
            _audioManager = audioManager;
        }

        protected override void Start()
        {
            base.Start();
        }

        public override void OnTargetClick()
        {
            OpenGear(true, false);

            base.OnTargetClick();
        }

        public virtual void OpenGear(bool isOpen, bool immediate)
        {
            // A trigger is set only when the state changes, so closing an item that is already
            // closed does nothing.
            if (_isOpen != isOpen)
            {
                _isOpen = isOpen;
                if (isOpen)
                {
                    // An immediate open uses the Open trigger with no sound. The animated path
                    // plays the audio event first, if one is set, and then sets OpenAnimate.
                    if (immediate)
                    {
                        _animator.SetTrigger(HashOpen);
                    }
                    else
                    {
                        if (OpenAudioEvent != string.Empty)
                            _audioManager.PlayOneShot(OpenAudioEvent, transform.position);
                        _animator.SetTrigger(HashOpenAnimate);
                    }
                }
                else
                    _animator.SetTrigger(HashClose);
            }
        }
    }
}
