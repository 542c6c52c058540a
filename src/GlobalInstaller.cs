/*
 * Registers global bindings with Zenject: the GlobalSettings component on this installer's
 * GameObject, plus single container-built DataManager and WorldData instances.
 */
using Flutter.Data;
using Zenject;

namespace Flutter
{
    public class GlobalInstaller : MonoInstaller<GlobalInstaller>
    {
        public override void InstallBindings()
        {
            // Scene Core Settings
            Container.BindInstance(GetComponent<GlobalSettings>()).AsSingle();

            Container.Bind<DataManager>().FromNew().AsSingle();
            Container.Bind<WorldData>().FromNew().AsSingle();
        }
    }
}
