// Stand-in for Unity (UnityEngine): Camera - its field of view and target; Render draws nothing. Written from what the game's scripts call.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        // Vertical, in degrees.
        public float fieldOfView = 60f;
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
    }
}
