/*
 * Zenject installer for the start scene. It binds the player root, the main camera and that
 * camera's FadeToBlack component as instances, and creates single AudioController, AudioManager
 * and SceneChanger objects. It then scans the active scene's root objects and binds the player
 * component found on any whose name contains the searched text.
 */
using Flutter.UI;
using Flutter.Managers;
using Flutter.Objects;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace Flutter
{
    public class StartSceneInstaller : MonoInstaller<StartSceneInstaller>
    {
        public PlayerRoot PlayerRootInstance;

        public override void InstallBindings()
        {
            // Camera.main must find a camera tagged MainCamera, since its FadeToBlack component is
            // read straight away.
            var mainCamera = Camera.main;
            Container.BindInstance<PlayerRoot>(PlayerRootInstance).AsSingle();
            Container.BindInstance<Camera>(mainCamera).AsSingle();
            Container.BindInstance<FadeToBlack>(mainCamera.GetComponent<FadeToBlack>()).AsSingle();

            Container.Bind<AudioController>().FromNew().AsSingle();
            Container.Bind<AudioManager>().FromNew().AsSingle();
            Container.Bind<SceneChanger>().FromNew().AsSingle();

            // HACK : We need to find the elias character root hidden in the scene
            var rootObjects = SceneManager.GetActiveScene().GetRootGameObjects();
            foreach (var rootObj in rootObjects)
            {
                if (rootObj.name.Contains("Elias"))
                {
                    var eliasPlayer = rootObj.GetComponent<EliasPlayer>();
                    if (eliasPlayer != null)
                    {
                        // Bound once for each matching root object that has the component.
                        Container.BindInstance<EliasPlayer>(eliasPlayer);
                    }
                }
            }
        }
    }
}
