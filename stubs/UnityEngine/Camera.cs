// Stand-in for Unity (UnityEngine): Camera - its field of view and the perspective projection of its transform; Render draws nothing. Written from what the game's scripts call.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        // Vertical, in degrees.
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float aspect = 16f / 9f;
        public RenderTexture targetTexture;

        // The first enabled camera tagged MainCamera in the scene.
        public static Camera main
        {
            get
            {
                foreach (Camera camera in Object.FindObjectsOfType<Camera>())
                {
                    if (camera.enabled && camera.CompareTag("MainCamera"))
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        // No renderer: the target stays as it is (blank).
        public void Render()
        {
        }

        // x, y: 0..1 across the view (0.5, 0.5 in the middle); z: the distance in front of the camera.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight = TanHalfFov * local.z;
            return new Vector3(0.5f + 0.5f * local.x / (halfHeight * aspect), 0.5f + 0.5f * local.y / halfHeight, local.z);
        }

        // From the near plane through the viewport point (z ignored).
        public Ray ViewportPointToRay(Vector3 position)
        {
            var local = new Vector3((position.x * 2f - 1f) * TanHalfFov * aspect, (position.y * 2f - 1f) * TanHalfFov, 1f);
            Vector3 direction = transform.rotation * local;
            return new Ray(transform.position + direction * nearClipPlane, direction);
        }

        private float TanHalfFov => (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
    }
}
