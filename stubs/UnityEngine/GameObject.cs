// Stand-in for Unity (UnityEngine): scene graph - GameObject (name, active state, layer, tag, components). Written from what the game's scripts call.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        private readonly List<Component> _components = new List<Component>();

        // Components added because a [RequireComponent] asked for them: the first AddComponent of that type gets them
        // (so that building a scene in code gives one Rigidbody, not two, whichever comes first).
        private readonly List<Component> _required = new List<Component>();
        private readonly bool _asset;
        private string _name;
        private Transform _transform;

        internal bool ActiveSelfField = true;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            _name = name;
            _asset = Engine.InAssetScope;
            _transform = new Transform();
            Attach(_transform);
            Engine.AddObject(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        internal List<Component> ComponentList => _components;

        // Assets (prefabs) live outside the scene: never awoken, never active in the hierarchy.
        internal bool IsAsset => _transform.parent == null ? _asset : _transform.parent.gameObject.IsAsset;

        // Active state along the parent chain, whether asset or scene object.
        internal bool ActiveInTree => ActiveSelfField && (_transform.parent == null || _transform.parent.gameObject.ActiveInTree);

        public Transform transform => _transform;

        public GameObject gameObject => this;

        public bool activeSelf => ActiveSelfField;

        public bool activeInHierarchy => !IsDestroyed && !IsAsset && ActiveInTree;

        public int layer { get; set; }

        /// <summary>
        /// Any string is accepted as a tag in this stub, unlike Unity, whose setter throws for a
        /// tag that is not defined in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool CompareTag(string tag) => this.tag == tag;

        internal override string GetName() => _name;

        internal override void SetName(string value) => _name = value;

        public void SetActive(bool value)
        {
            if (ActiveSelfField == value)
            {
                return;
            }
            bool before = activeInHierarchy;
            ActiveSelfField = value;
            bool after = activeInHierarchy;
            if (before != after)
            {
                if (after)
                {
                    Engine.Activate(this);
                }
                else
                {
                    Engine.Deactivate(this);
                }
            }
        }

        internal void Attach(Component component)
        {
            component.GameObjectField = this;
            _components.Add(component);
        }

        internal void Detach(Component component) => _components.Remove(component);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        // As in Unity: [RequireComponent] types are added first; a Transform subtype (RectTransform) replaces the Transform.
        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (!componentType.IsInstanceOfType(_transform))
                {
                    var replacement = (Transform)Activator.CreateInstance(componentType, true);
                    replacement.GameObjectField = this;
                    replacement.TakeOver(_transform);
                    _components[0] = replacement;
                    _transform.IsDestroyed = true;
                    _transform = replacement;
                }
                return _transform;
            }
            Component claimed = _required.Find(c => c.GetType() == componentType);
            if (claimed != null)
            {
                _required.Remove(claimed);
                return claimed;
            }
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                Type required = require.m_Type0;
                if (required != null && !required.IsAbstract && GetComponent(required) == null)
                {
                    _required.Add(AddComponent(required));
                }
            }
            var component = (Component)Activator.CreateInstance(componentType, true);
            Attach(component);
            if (component is MonoBehaviour behaviour && activeInHierarchy)
            {
                Engine.Wake(behaviour);
            }
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in _components)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component component in _components)
            {
                if (type.IsInstanceOfType(component))
                {
                    return component;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            var result = new List<T>();
            Collect(this, result, false, false);
            return result.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            Collect(this, result, true, includeInactive);
            return result.Count > 0 ? result[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            Collect(this, result, true, includeInactive);
            return result.ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
        {
            result.Clear();
            Collect(this, result, true, includeInactive);
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (Transform t = _transform; t != null; t = t.parent)
            {
                if (includeInactive || t.gameObject.ActiveInTree)
                {
                    T found = t.gameObject.GetComponent<T>();
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return default;
        }

        // Depth first: the object's own components, then each child's subtree (inactive ones only when asked).
        private static void Collect<T>(GameObject go, List<T> result, bool children, bool includeInactive)
        {
            if (children && !includeInactive && !go.ActiveInTree)
            {
                return;
            }
            foreach (Component component in go._components)
            {
                if (component is T found)
                {
                    result.Add(found);
                }
            }
            if (children)
            {
                for (int i = 0; i < go._transform.childCount; i++)
                {
                    Collect(go._transform.GetChild(i).gameObject, result, true, includeInactive);
                }
            }
        }

        // Active scene objects only; a name, or a path from a root ("a/b/c").
        public static GameObject Find(string name)
        {
            string[] parts = name.Trim('/').Split('/', 2);
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (parts.Length == 1 ? go.name == name : go.transform.parent == null && go.name == parts[0])
                {
                    GameObject found = parts.Length == 1 ? go : go.transform.Find(parts[1])?.gameObject;
                    if (found != null && found.activeInHierarchy)
                    {
                        return found;
                    }
                }
            }
            return null;
        }
    }
}
