/*
 * Abstract base for everything the pointer can target. It holds the pointer colour and the
 * targetable flag, plus empty virtual hooks for enter, exit and touch-pad release that subclasses
 * override.
 */
using Flutter.Enums;
using UnityEngine;

namespace Flutter.Interaction
{
    public abstract class TargetableObjectBase : MonoBehaviour
    {
        public Color PointerColor { get; protected set; }
        public bool IsTargetable
        {
            get
            {
                return _isTargetable;
            }
            set
            {
                _isTargetable = value;           
            }
        }
        public virtual UIPointerType PointerType
        {
            get
            {
                return UIPointerType.NoTool;
            }
        }

        /// <summary>
        /// Targetable by default.
        /// </summary>
        private bool _isTargetable = true;

        protected virtual void Start()
        {
            
        }

        public virtual void OnTargetEnter()
        {
        }

        public virtual void OnTargetExit()
        {
        }

        public virtual void OnTouchPadUp(Vector2 position)
        {

        }

        /// <summary>
        /// By default, only the Interact tool may act on the object.
        /// </summary>
        public virtual bool ToolCanInteract(UITool tool)
        {
            return tool == UITool.Interact;
        }
    }
}
