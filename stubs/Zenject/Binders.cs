// Replacement for Zenject: the binding records and the fluent binders that Bind, BindInstance and BindFactory return.
// Written from what the game's scripts call.
using System;

namespace Zenject
{
    internal class Binding
    {
        public DiContainer Owner;
        public Type Contract;
        public Type Concrete;
        public bool HasInstance;
        public object Instance;
        public bool Single;
        public bool NonLazy;
        public Action<object> Setup; // runs on a new instance before its injection (factories get their maker here)
    }

    public class ConcreteBinder<TContract>
    {
        private readonly Binding _binding;

        internal ConcreteBinder(Binding binding)
        {
            _binding = binding;
        }

        public ConcreteBinder<TContract> To<TConcrete>() where TConcrete : TContract
        {
            _binding.Concrete = typeof(TConcrete);
            return this;
        }

        public ConcreteBinder<TContract> FromNew()
        {
            return this;
        }

        public ConcreteBinder<TContract> AsSingle()
        {
            _binding.Single = true;
            return this;
        }

        public void NonLazy()
        {
            _binding.NonLazy = true;
        }
    }

    public class FactoryBinder<T>
    {
        internal UnityEngine.Object Prefab;
        internal string GameObjectName;
        internal string TransformGroup;

        public FactoryBinder<T> FromComponentInNewPrefab(UnityEngine.Object prefab)
        {
            Prefab = prefab;
            return this;
        }

        public FactoryBinder<T> WithGameObjectName(string name)
        {
            GameObjectName = name;
            return this;
        }

        public FactoryBinder<T> UnderTransformGroup(string group)
        {
            TransformGroup = group;
            return this;
        }
    }
}
