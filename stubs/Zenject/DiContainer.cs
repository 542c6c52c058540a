// Replacement for Zenject: DiContainer - bindings, resolving by type, injection of [Inject] members and prefab factories.
// Written from what the game's scripts call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Zenject
{
    public class DiContainer
    {
        private const BindingFlags Declared =
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private readonly DiContainer _parent;
        private readonly List<Binding> _bindings = new List<Binding>();
        // AsSingle bindings of one concrete type share one instance (as in Zenject 5).
        private readonly Dictionary<Type, object> _singletons = new Dictionary<Type, object>();
        private readonly HashSet<Type> _constructing = new HashSet<Type>();
        private readonly HashSet<object> _injected;

        public DiContainer(DiContainer parent = null)
        {
            _parent = parent;
            _injected = parent?._injected ?? new HashSet<object>(ReferenceEqualityComparer.Instance);
        }

        public ConcreteBinder<T> Bind<T>()
        {
            return new ConcreteBinder<T>(Add(typeof(T), typeof(T)));
        }

        public ConcreteBinder<T> BindInstance<T>(T instance)
        {
            if (IsNull(instance))
                throw new ZenjectException($"Found null instance with type '{typeof(T).Name}' in BindInstance");
            var binding = Add(typeof(T), instance.GetType());
            binding.HasInstance = true;
            binding.Instance = instance;
            return new ConcreteBinder<T>(binding);
        }

        public FactoryBinder<T> BindFactory<T, TFactory>() where TFactory : Factory<T>
        {
            var binder = new FactoryBinder<T>();
            var binding = Add(typeof(TFactory), typeof(TFactory));
            binding.Single = true;
            binding.Setup = factory => ((Factory<T>)factory).Maker = () => InstantiatePrefab(binder);
            return binder;
        }

        public T Resolve<T>()
        {
            return (T)Resolve(typeof(T), false, null);
        }

        public List<T> ResolveAll<T>()
        {
            var all = new List<T>();
            for (var c = this; c != null; c = c._parent)
                all.AddRange(c._bindings.Where(b => b.Contract == typeof(T)).Select(b => (T)c.Provide(b)));
            return all;
        }

        // Fills the [Inject]/[InjectOptional] fields and properties, then calls the [Inject] methods, base classes first.
        public void Inject(object obj)
        {
            // An object already injected through this container, or any container sharing its set,
            // is skipped, so a second Inject call does nothing; Zenject's Inject fills the object
            // again on every call.
            if (IsNull(obj) || !_injected.Add(obj))
                return;
            var types = new List<Type>();
            for (var t = obj.GetType(); t != null && t != typeof(object); t = t.BaseType)
                types.Insert(0, t);
            foreach (var t in types)
            {
                foreach (var field in t.GetFields(Declared))
                {
                    if (IsInjected(field, out bool optional))
                        field.SetValue(obj, Resolve(field.FieldType, optional, obj.GetType()));
                }
                foreach (var property in t.GetProperties(Declared))
                {
                    if (IsInjected(property, out bool optional))
                        property.SetValue(obj, Resolve(property.PropertyType, optional, obj.GetType()));
                }
            }
            var called = new HashSet<MethodInfo>();
            foreach (var t in types)
            {
                foreach (var method in t.GetMethods(Declared))
                {
                    // An override is called through its base method (virtual dispatch), once.
                    var root = method.GetBaseDefinition();
                    if (method.IsDefined(typeof(InjectAttribute), true) && called.Add(root))
                        Call(root, obj, ResolveParameters(root.GetParameters(), obj.GetType()));
                }
            }
        }

        internal void ResolveNonLazy()
        {
            foreach (var binding in _bindings.Where(b => b.NonLazy).ToList())
                Provide(binding);
        }

        private Binding Add(Type contract, Type concrete)
        {
            var binding = new Binding { Owner = this, Contract = contract, Concrete = concrete };
            _bindings.Add(binding);
            return binding;
        }

        private object Resolve(Type type, bool optional, Type forType)
        {
            for (var c = this; c != null; c = c._parent)
            {
                var matches = c._bindings.Where(b => b.Contract == type).ToList();
                if (matches.Count > 1)
                    throw new ZenjectException($"Found multiple matches when only one was expected for type '{type.Name}'"
                        + (forType != null ? $" while building object with type '{forType.Name}'" : ""));
                if (matches.Count == 1)
                    return c.Provide(matches[0]);
            }
            if (optional)
                return null;
            throw new ZenjectException($"Unable to resolve type '{type.Name}'"
                + (forType != null ? $" while building object with type '{forType.Name}'" : ""));
        }

        private object Provide(Binding binding)
        {
            if (binding.HasInstance)
            {
                Inject(binding.Instance); // an instance is injected before it is first handed out
                return binding.Instance;
            }
            if (binding.Single && _singletons.TryGetValue(binding.Concrete, out var single))
                return single;
            var obj = Construct(binding.Concrete);
            if (binding.Single)
                _singletons[binding.Concrete] = obj; // cached before injection, so member injection may be circular
            binding.Setup?.Invoke(obj);
            Inject(obj);
            return obj;
        }

        private object Construct(Type type)
        {
            if (typeof(UnityEngine.Object).IsAssignableFrom(type))
                throw new ZenjectException($"Type '{type.Name}' can't be made with FromNew: it is a Unity object");
            var ctors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            var ctor = ctors.FirstOrDefault(c => c.IsDefined(typeof(InjectAttribute), false))
                ?? ctors.Where(c => c.IsPublic).OrderBy(c => c.GetParameters().Length).FirstOrDefault();
            if (ctor == null && !type.IsValueType)
                throw new ZenjectException($"Type '{type.Name}' has no public constructor");
            if (!_constructing.Add(type))
                throw new ZenjectException($"Found circular dependency when creating type '{type.Name}'");
            try
            {
                return ctor == null ? Activator.CreateInstance(type) : Call(ctor, null, ResolveParameters(ctor.GetParameters(), type));
            }
            finally
            {
                _constructing.Remove(type);
            }
        }

        private object[] ResolveParameters(ParameterInfo[] parameters, Type forType)
        {
            var args = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                var p = parameters[i];
                bool optional = p.IsOptional || p.IsDefined(typeof(InjectOptionalAttribute), false);
                args[i] = Resolve(p.ParameterType, optional, forType) ?? (p.HasDefaultValue ? p.DefaultValue : null);
            }
            return args;
        }

        // A factory's Create: the prefab is cloned inactive, named, put under its group, injected, then activated
        // (so its Awake runs after injection, as in Zenject).
        private T InstantiatePrefab<T>(FactoryBinder<T> binder)
        {
            var prefab = binder.Prefab as GameObject ?? (binder.Prefab as Component)?.gameObject;
            if (prefab == null)
                throw new ZenjectException($"No prefab given to FromComponentInNewPrefab for '{typeof(T).Name}'");
            bool wasActive = prefab.activeSelf;
            GameObject go;
            if (wasActive)
                prefab.SetActive(false);
            try
            {
                go = binder.TransformGroup == null
                    ? UnityEngine.Object.Instantiate(prefab)
                    : UnityEngine.Object.Instantiate(prefab, TransformGroup(binder.TransformGroup));
            }
            finally
            {
                if (wasActive)
                    prefab.SetActive(true);
            }
            if (binder.GameObjectName != null)
                go.name = binder.GameObjectName;
            var behaviours = go.GetComponentsInChildren<MonoBehaviour>(true);
            foreach (var behaviour in behaviours)
                Inject(behaviour);
            if (wasActive)
                go.SetActive(true);
            var result = behaviours.OfType<T>().FirstOrDefault();
            if (result == null)
                throw new ZenjectException($"Could not find component '{typeof(T).Name}' in the prefab '{prefab.name}'");
            return result;
        }

        private static Transform TransformGroup(string name)
        {
            var group = SceneManager.GetActiveScene().GetRootGameObjects().FirstOrDefault(g => g.name == name)
                ?? new GameObject(name);
            return group.transform;
        }

        // Calls a constructor or method, letting its own exception through rather than a TargetInvocationException.
        private static object Call(MethodBase method, object target, object[] args)
        {
            try
            {
                return method is ConstructorInfo ctor ? ctor.Invoke(args) : method.Invoke(target, args);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Throw(e.InnerException);
                throw;
            }
        }

        private static bool IsInjected(MemberInfo member, out bool optional)
        {
            optional = member.IsDefined(typeof(InjectOptionalAttribute), false);
            return optional || member.IsDefined(typeof(InjectAttribute), false);
        }

        private static bool IsNull(object obj)
        {
            return obj == null || (obj is UnityEngine.Object unityObject && unityObject == null);
        }
    }
}
