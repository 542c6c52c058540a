/*
 * Base click target that needs a Collider and shows the NoTool pointer. OnTargetClick raises
 * OnTargetClicked with itself as the sender. The long-press hooks are empty virtuals that
 * subclasses such as LongClickObject override.
 */
using System;
using Flutter.Enums;
using UnityEngine;

namespace Flutter.Interaction
{
    [RequireComponent(typeof(Collider))]
    public class ClickableObject : TargetableObjectBase
    {
        public delegate void OnTargetClickHandler(ClickableObject clickableObject);
        public event OnTargetClickHandler OnTargetClicked;

        public bool CancelPressOnLostFocus = true;

        public override UIPointerType PointerType
        {
            get
            {
                return UIPointerType.NoTool;
            }
        }

        protected override void Start()
        {
            base.Start();
        }

        public virtual void OnTargetClick()
        {
            if(OnTargetClicked != null)
            {
                OnTargetClicked(this);
            }
        }

        /// <summary>
        /// Receives how long the button has been held; the default does nothing with it.
        /// </summary>
        public virtual void OnTargetLongPress(TimeSpan buttonPressTime)
        {
        }

        public virtual void OnTargetLongPressEnd(TimeSpan buttonPressTime)
        {
        }
    }
}
