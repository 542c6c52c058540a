/*
 * Completes when the lantern is lit. When drag god rays are enabled, it also uses each completion
 * poll to show one guiding god ray at a time: one on the lantern when it is free, one at the drop
 * position while it is being dragged, and none once it is attached. Rays are created lazily and
 * faded out and cleared on completion.
 */
using Flutter.Managers;
using Flutter.Objects.Custom;
using Flutter.UI;
using UnityEngine;

namespace Flutter.Quest
{
    public class QuestLightLantern : QuestNode
    {
        #region fields
        bool _showDragGodRays;

        Lantern _lantern;
        LanternDragable _lanternDragable;

        GodRay.Factory _godrayFactory;
        GodRay _pickupLanternGodray;
        GodRay _dropLanternGodray;

        Vector3 _dropGodRayPosition;
        #endregion

        #region public API
        public QuestLightLantern(string id, int day, 
            LanternDragable lanternDragable, 
            bool showDragGodRays, Vector3 dropGodRayPosition, GodRay.Factory godrayFactory) : base(id, day)
        {
            ID = id;
            _lanternDragable = lanternDragable;
            // Falls back to a Lantern component on the same object when the dragable exposes none.
            _lantern = _lanternDragable.Lantern;
            if (_lantern == null)
            {
                _lantern = _lanternDragable.GetComponent<Lantern>();
            }

            _dropGodRayPosition = dropGodRayPosition;
            _showDragGodRays = showDragGodRays;
            _godrayFactory = godrayFactory;
        }

        public override void OnActive()
        {
            CreatePickupGodray();
            base.OnActive();
        }

        public override bool CheckCompleted()
        {
            // Each poll updates the rays as well as returning the lit state. Without
            // _showDragGodRays no ray is ever created, because the Create methods also check the
            // flag.
            if (_showDragGodRays)
            {
                if (_lanternDragable.IsDragging)
                {
                    CreateDropGodray();
                }
                else if (_lanternDragable.IsAttached)
                {
                    // Once the lantern is attached, both guide rays are removed. Completion then
                    // depends only on IsLit.
                    DestroyDropGodray();
                    DestroyPickupGodray();
                }
                else
                {
                    CreatePickupGodray();
                }

            }
            return _lantern.IsLit;
        }

        public override void OnComplete()
        {
            DestroyPickupGodray();
            DestroyDropGodray();
            base.OnComplete();
        }
        #endregion


        void CreatePickupGodray()
        {//pickup from pedestal
            if (_showDragGodRays)
            {
                DestroyDropGodray();
                // Only one pickup ray exists at a time, and the drop ray is cleared first, so the
                // two never show together.
                if (_pickupLanternGodray == null)
                {
                    // Parented to the lantern so the ray follows it.
                    _pickupLanternGodray = _godrayFactory.Create(_lantern.transform.position, _lantern.transform);
                }
            } 
        }

        void CreateDropGodray()
        {//hover over drop position
            if (_showDragGodRays)
            {
                DestroyPickupGodray();
                if (_dropLanternGodray == null)
                {
                    // Placed at a fixed world point with no parent.
                    _dropLanternGodray = _godrayFactory.Create(_dropGodRayPosition, null);
                }
            }
        }

        void DestroyPickupGodray()
        {
            if (_pickupLanternGodray != null)
            {
                _pickupLanternGodray.FadeAndDestroy();
                // Cleared after fading so a later Create call can build a new ray.
                _pickupLanternGodray = null;
            }
        }

        void DestroyDropGodray()
        {
            if (_dropLanternGodray != null)
            {
                _dropLanternGodray.FadeAndDestroy();
                _dropLanternGodray = null;
            }
        }
    }
}
