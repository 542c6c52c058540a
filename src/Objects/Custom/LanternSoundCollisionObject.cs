/*
 * Collision sound object that looks up its draggable on its parent rather than on itself, in place
 * of the base Awake setup.
 */
using Flutter.Interaction;
using UnityEngine;

namespace Flutter.Objects.Custom
{
    public class LanternSoundCollisionObject : SoundCollisionObject
    {
        protected override void Awake()
        {
            _dragable = transform.parent.GetComponent<DragableObject>();
            _isDragableObject = _dragable != null;
        }
    }
}
