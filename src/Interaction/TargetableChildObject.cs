/*
 * Child target that stores the TargetableObjectBase found on its parent transform in Awake, so
 * callers can reach it through GetParent.
 */
using Flutter.Enums;
using UnityEngine;

namespace Flutter.Interaction
{
    public class TargetableChildObject : TargetableObjectBase
    {
        private TargetableObjectBase _parentObject;

        private void Awake()
        {
            _parentObject = transform.parent.GetComponent<TargetableObjectBase>();
        }

        public TargetableObjectBase GetParent()
        {
            return _parentObject;
        }
    }
}
