/*
 * Gives click and long-press feedback on a mesh. A click toggles its tint between gray and white;
 * holding jitters it, and past three seconds turns it red and straightens it. Release restores
 * white and the starting rotation.
 */
using UnityEngine;

namespace Flutter.Interaction
{
    [RequireComponent(typeof(MeshRenderer))]
    public class LongClickObject : ClickableObject
    {
        private bool _toggle;
        private Quaternion _startRotation;
        private MeshRenderer _meshRenderer;

        protected override void Start()
        {
            base.Start();
            PointerColor = new Color(0.8f, 0.6f, 1f);
            _startRotation = transform.rotation;
            _meshRenderer = GetComponent<MeshRenderer>();
        }

        public override void OnTargetClick()
        {
            _toggle = !_toggle;
            // Accessing material gives this renderer its own material copy, so only this object
            // changes colour.
            _meshRenderer.material.color = _toggle ? Color.gray : Color.white;
            base.OnTargetClick();
        }

        public override void OnTargetLongPress(System.TimeSpan buttonPressTime)
        {
            if (buttonPressTime.TotalSeconds > 3f)
            {
                _meshRenderer.material.color = Color.red;
                transform.rotation = _startRotation;
            }
            else
            {
                // Random offsets of 0 to 5 degrees per axis from the start rotation, chosen anew
                // on each call.
                transform.rotation = _startRotation * Quaternion.Euler(Random.Range(-0f,5f), Random.Range(-0f, 5f), Random.Range(-0f, 5f));
            }
        }

        public override void OnTargetLongPressEnd(System.TimeSpan buttonPressTime)
        {
            _meshRenderer.material.color = Color.white;
            transform.rotation = _startRotation;
        }
    }
}
