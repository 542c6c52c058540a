// Stand-in for Unity (UnityEngine): Object - name, identity, null semantics of destroyed objects, Instantiate (deep clone), Destroy, FindObjectOfType. Written from what the game's scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        private static int _nextId;

        private string _name = "";
        private int _instanceId = ++_nextId;

        internal bool IsDestroyed;

        // Creation order (and identity) of every object.
        internal int InstanceId => _instanceId;

        public string name
        {
            get => GetName();
            set => SetName(value);
        }

        internal virtual string GetName() => _name;

        internal virtual void SetName(string value) => _name = value;

        /// <summary>
        /// Ids here count up from 1 in creation order; in Unity, objects made at run time get
        /// negative instance ids.
        /// </summary>
        public int GetInstanceID() => _instanceId;

        public override string ToString() => IsDestroyed ? "null" : name + " (" + GetType().FullName + ")";

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object x, Object y)
        {
            bool xNull = ReferenceEquals(x, null), yNull = ReferenceEquals(y, null);
            if (xNull && yNull)
            {
                return true;
            }
            if (yNull)
            {
                return x.IsDestroyed;
            }
            if (xNull)
            {
                return y.IsDestroyed;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public static implicit operator bool(Object exists) => !ReferenceEquals(exists, null) && !exists.IsDestroyed;

        // Destroyed at the end of the frame (or t seconds later).
        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj != null)
            {
                Engine.DestroyLater(obj, t);
            }
        }


        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (T found in Engine.FindAll<T>())
            {
                return found;
            }
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object => Engine.FindAll<T>().ToArray();

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Clone(original, null, false, default, default);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Clone(original, parent, false, default, default);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Clone(original, null, true, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Clone(original, parent, true, position, rotation);
        }

        // A GameObject (or a component's GameObject) is cloned with its children and components; serialised fields are
        // copied and references into the cloned tree point at the clones. Awake/OnEnable run once the clone is in place.
        private static Object Clone(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                // MemberwiseClone carries every field over to the copy, private unserialised ones
                // too, and runs no constructor; Unity's Instantiate copies only serialised data,
                // so the copy's other fields keep the values its constructor and field
                // initialisers give.
                var copy = (Object)original.MemberwiseClone();
                copy._instanceId = ++_nextId;
                CopySerialized(original, copy, typeof(Object), new Dictionary<Object, Object>(), 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject clone;
            Engine.SuspendWake++;
            try
            {
                clone = CloneTree(source, map);
                foreach (KeyValuePair<Object, Object> pair in map)
                {
                    if (pair.Key is Component component)
                    {
                        Type stop = component is Transform ? typeof(Transform) : typeof(Component);
                        CopySerialized(pair.Key, pair.Value, stop, map, 0);
                        if (component is Behaviour behaviour)
                        {
                            ((Behaviour)pair.Value).EnabledField = behaviour.EnabledField;
                        }
                    }
                }
                clone.name = source.name + "(Clone)";
                Transform t = clone.transform;
                if (parent != null)
                {
                    t.SetParent(parent, false);
                }
                if (placed)
                {
                    t.SetPositionAndRotation(position, rotation);
                }
                else if (parent == null)
                {
                    t.SetPositionAndRotation(source.transform.position, source.transform.rotation);
                }
            }
            finally
            {
                Engine.SuspendWake--;
            }
            if (clone.activeInHierarchy)
            {
                Engine.Activate(clone);
            }
            return map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name);
            clone.ActiveSelfField = source.activeSelf;
            clone.layer = source.layer;
            clone.tag = source.tag;
            Transform from = source.transform;
            if (from.GetType() != typeof(Transform))
            {
                clone.AddComponent(from.GetType());
            }
            Transform to = clone.transform;
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            map[source] = clone;
            map[from] = to;
            foreach (Component component in source.ComponentList)
            {
                if (!(component is Transform))
                {
                    var copy = (Component)Activator.CreateInstance(component.GetType(), true);
                    clone.Attach(copy);
                    map[component] = copy;
                }
            }
            for (int i = 0; i < from.childCount; i++)
            {
                GameObject child = CloneTree(from.GetChild(i).gameObject, map);
                child.transform.SetParent(to, false);
            }
            return clone;
        }

        // Unity's serialisation rules: public and [SerializeField] fields of serialisable types, declared below `stop`.
        private static void CopySerialized(object from, object to, Type stop, Dictionary<Object, Object> map, int depth)
        {
            for (Type type = from.GetType(); type != null && type != stop && type != typeof(Object) && type != typeof(object); type = type.BaseType)
            {
                if (type == typeof(MonoBehaviour) || type == typeof(Behaviour))
                {
                    break;
                }
                foreach (FieldInfo field in JsonUtility.SerializedFields(type, true))
                {
                    field.SetValue(to, CopyValue(field.GetValue(from), map, depth));
                }
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object obj:
                    return map.TryGetValue(obj, out Object mapped) ? mapped : obj;
                case string _:
                    return value;
                case Array array:
                    var arrayCopy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        arrayCopy.SetValue(CopyValue(array.GetValue(i), map, depth), i);
                    }
                    return arrayCopy;
                case IList list when value.GetType().IsGenericType:
                    var listCopy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list)
                    {
                        listCopy.Add(CopyValue(item, map, depth));
                    }
                    return listCopy;
            }
            Type type = value.GetType();
            if (type.IsValueType)
            {
                return value;
            }
            if (depth >= 10)
            {
                return null;
            }
            object instance = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
            CopySerialized(value, instance, typeof(object), map, depth + 1);
            return instance;
        }
    }
}
