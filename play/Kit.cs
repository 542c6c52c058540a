using System;
using UnityEngine;

namespace Flutter.Play
{
    /// <summary>Small helpers for building scenes and prefabs in code, as Unity's editor would have laid them out.</summary>
    public static class Kit
    {
        /// <summary>A new object under the parent (a root when null) at a local position.</summary>
        public static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
        {
            var go = new GameObject(name);
            if (parent != null)
                go.transform.SetParent(parent, false);
            go.transform.localPosition = new Vector3(x, y, z);
            return go;
        }

        /// <summary>A new child of this object at a local position.</summary>
        public static GameObject Child(this GameObject parent, string name, float x = 0, float y = 0, float z = 0)
        {
            return Obj(name, parent.transform, x, y, z);
        }

        /// <summary>Adds a component and sets its inspector fields.</summary>
        public static T With<T>(this GameObject go, Action<T> set = null) where T : Component
        {
            var component = go.AddComponent<T>();
            if (set != null)
                set(component);
            return component;
        }

        /// <summary>A new child holding one component.</summary>
        public static T Child<T>(this GameObject parent, string name, Action<T> set = null, float x = 0, float y = 0, float z = 0)
            where T : Component
        {
            return parent.Child(name, x, y, z).With(set);
        }
    }
}
