// Replacement for Zenject: MonoInstaller, a scene component that adds bindings to its scene context's container.
// Written from what the game's scripts call.
using UnityEngine;

namespace Zenject
{
    public abstract class MonoInstaller : MonoBehaviour
    {
        private DiContainer _container;

        protected DiContainer Container => _container;

        public virtual void Start()
        {
        }

        public abstract void InstallBindings();

        internal void InstallInto(DiContainer container)
        {
            _container = container;
            InstallBindings();
        }
    }

    public abstract class MonoInstaller<TDerived> : MonoInstaller
    {
    }
}
