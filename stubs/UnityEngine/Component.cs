// Stand-in for Unity (UnityEngine): scene graph - Component, a part of a GameObject. Written from what the game's scripts call.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unity's Component also has TryGetComponent, GetComponentsInParent and SendMessage, which
    /// this stub lacks. Its lookups all pass straight to the GameObject.
    /// </summary>
    public class Component : Object
    {
        internal GameObject GameObjectField;

        public GameObject gameObject => GameObjectField;

        public Transform transform => GameObjectField?.transform;

        public string tag
        {
            get => GameObjectField.tag;
            set => GameObjectField.tag = value;
        }

        public bool CompareTag(string tag) => GameObjectField.CompareTag(tag);

        internal override string GetName() => GameObjectField != null ? GameObjectField.name : base.GetName();

        internal override void SetName(string value)
        {
            if (GameObjectField != null)
            {
                GameObjectField.name = value;
            }
            else
            {
                base.SetName(value);
            }
        }

        public T GetComponent<T>() => GameObjectField.GetComponent<T>();

        public Component GetComponent(Type type) => GameObjectField.GetComponent(type);

        public T[] GetComponents<T>() => GameObjectField.GetComponents<T>();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GameObjectField.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => GameObjectField.GetComponentsInChildren<T>(includeInactive);

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) => GameObjectField.GetComponentsInChildren(includeInactive, result);

        public T GetComponentInParent<T>(bool includeInactive = false) => GameObjectField.GetComponentInParent<T>(includeInactive);
    }
}
