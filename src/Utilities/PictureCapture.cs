using Flutter.Characters;
using Flutter.Enums;
using Flutter.UI;
using UnityEngine;
using Zenject;

namespace Flutter.Utilities
{
    /// <summary>
    /// Takes the photo from the screenshot camera when asked, with what the camera UI has in its sights.
    /// </summary>
    [RequireComponent(typeof(Camera))]
    public class PictureCapture : MonoBehaviour
    {
        public delegate void PhotoTaken(string subjectID, AnimalController subject, Texture2D photo);
        public event PhotoTaken OnPhotoTaken;

        public delegate void PhotoSubjectsCaptured(CameraSubject subjects);
        public event PhotoSubjectsCaptured OnPhotoSubjectsCaptured;

        /// <summary>
        /// Set to take a photo at the end of this frame's updates.
        /// </summary>
        public bool ShouldCapture { get; set; }

        private Camera _camera;
        private CameraUI _cameraUI;

        [Inject]
        public void Initialise(CameraUI cameraUI)
        {
            _cameraUI = cameraUI;
            _camera = GetComponent<Camera>();
        }

        // After the updates, so the camera UI has found this frame's subjects
        private void LateUpdate()
        {
            if (!ShouldCapture)
            {
                return;
            }

            // Cleared first, so a handler that sets it again gets a photo on the next frame
            // instead of looping.
            ShouldCapture = false;
            var photo = TakePicture();

            if (OnPhotoTaken != null)
            {
                OnPhotoTaken(_cameraUI.PhotoSubjectID, _cameraUI.PhotoSubjectController, photo);
            }

            if (OnPhotoSubjectsCaptured != null)
            {
                OnPhotoSubjectsCaptured(_cameraUI.SubjectsHit);
            }
        }

        private Texture2D TakePicture()
        {
            int width = _cameraUI.PhotoWidth, height = _cameraUI.PhotoHeight;
            // The 24-bit depth buffer lets the render be depth-tested.
            var target = new RenderTexture(width, height, 24);
            _camera.targetTexture = target;
            _camera.Render();

            // ReadPixels copies from the active render texture, so this must come before it.
            RenderTexture.active = target;
            var photo = new Texture2D(width, height, TextureFormat.RGB24, false);
            photo.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            // Apply uploads the read pixels so the texture can be drawn.
            photo.Apply();

            RenderTexture.active = null;
            // Unset before the release so the camera draws to the screen again and holds no freed
            // target.
            _camera.targetTexture = null;
            target.Release();
            Destroy(target);
            // Not destroyed here: the event handlers own the photo.
            return photo;
        }
    }
}
