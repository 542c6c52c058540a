using Flutter.Enums;
using UnityEngine;

namespace Flutter.Utilities
{
    /// <summary>
    /// Marks what a photo of this object shows (the camera finds it on the colliders in its sights).
    /// </summary>
    public class CameraTarget : MonoBehaviour
    {
        public CameraSubject Subject;
    }
}
