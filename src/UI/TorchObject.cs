using UnityEngine;

namespace Flutter.UI
{
    /// <summary>
    /// The torch tool: held where the controller is; a click turns its light on or off.
    /// </summary>
    public class TorchObject : MonoBehaviour
    {
        private Light _light;

        private Light TorchLight
        {
            get
            {
                if (_light == null)
                {
                    // Looked up on first use and cached; passing true also finds a light on an
                    // inactive child.
                    _light = GetComponentInChildren<Light>(true);
                }

                return _light;
            }
        }

        public void ShouldRender(bool render)
        {
            gameObject.SetActive(render);
        }

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            transform.SetPositionAndRotation(position, rotation);
        }

        public void ToggleOnOff()
        {
            // Only the Light is switched; the torch object stays active.
            TorchLight.enabled = !TorchLight.enabled;
        }
    }
}
