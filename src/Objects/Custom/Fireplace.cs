/*
 * Clickable fireplace whose click toggles a fire effect, starting or stopping the child particle
 * system named fire and switching the child light to match. Start disables its collider, so it
 * ignores clicks until EnableClick turns the collider on. Setting IsFireBurning updates the
 * visuals only when the value changes.
 */
using UnityEngine;
using Flutter.Extensions;
using Flutter.Interaction;
using Flutter.Enums;

namespace Flutter.Objects.Custom
{
    public class Fireplace : ClickableObject
    {
        private bool _isFireBurining;

        private Collider _collider;
        private ParticleSystem _fireParticle;
        private Light _light;

        public bool IsFireBurning
        {
            get { return _isFireBurining; }
            set
            {
                if (_isFireBurining != value)
                {
                    _isFireBurining = value;
                    SetFireBurning(_isFireBurining);
                }
            }
        }

        public override UIPointerType PointerType
        {
            get { return UIPointerType.Interact; }
        }

        protected override void Start()
        {
            _collider = GetComponent<Collider>();
            _collider.enabled = false;

            _light = transform.SearchForNamedChild<Light>("Fire light");
            _fireParticle = transform.SearchForNamedChild<ParticleSystem>("fire");

            // SetFireBurning is called directly rather than through the property. The field is
            // already false, so the property's change check would skip it and leave the effects in
            // their scene state.
            SetFireBurning(false);
        }

        public override void OnTargetClick()
        {
            IsFireBurning = !IsFireBurning;
            base.OnTargetClick();
        }

        private void SetFireBurning(bool burning)
        {
            if (burning)
            {
                _fireParticle.Play();
            }
            else
            {
                _fireParticle.Stop();
            }

            _light.enabled = burning;
        }

        public void EnableClick(bool enable)
        {
            _collider.enabled = enable;
        }
    }
}
