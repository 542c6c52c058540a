// Replacement for Zenject: SceneContext - installs a scene's installers, injects the scene, resolves NonLazy bindings and
// ticks the ITickables each frame. Written from what the game's scripts call and what play/ needs to set a scene up.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Zenject
{
    [DefaultExecutionOrder(-9999)]
    public class SceneContext : MonoBehaviour
    {
        // Installed into a parent container first (project-wide bindings, e.g. GlobalInstaller); the scene's own
        // installers go into a child container that sees the parent's bindings.
        public List<MonoInstaller> ParentInstallers = new List<MonoInstaller>();
        public List<MonoInstaller> Installers = new List<MonoInstaller>();

        public DiContainer Container { get; private set; }

        private List<ITickable> _tickables = new List<ITickable>();

        private void Awake()
        {
            DiContainer parent = null;
            if (ParentInstallers.Count > 0)
            {
                parent = new DiContainer();
                foreach (var installer in ParentInstallers)
                    installer.InstallInto(parent);
            }
            Container = new DiContainer(parent);
            foreach (var installer in Installers)
                installer.InstallInto(Container);

            foreach (var root in SceneManager.GetActiveScene().GetRootGameObjects())
            {
                foreach (var behaviour in root.GetComponentsInChildren<MonoBehaviour>(true))
                    Container.Inject(behaviour);
            }
            parent?.ResolveNonLazy();
            Container.ResolveNonLazy();
            _tickables = Container.ResolveAll<ITickable>();
        }

        private void Update()
        {
            foreach (var tickable in _tickables)
                tickable.Tick();
        }
    }
}
