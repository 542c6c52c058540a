/*
 * Builds the main scene's dependency graph for Zenject. Inspector-assigned scene objects are bound
 * as single instances, and components found by child name under the main camera, the player and
 * the controller are bound next. Managers that the container creates itself follow, then prefab
 * factories. All name lookups run while bindings are installed, so the named children must already
 * exist in the scene. A missing child yields null, and a later dereference of it throws.
 */
using Flutter.Characters.Butterfly;
using Flutter.Characters.Capybara;
using Flutter.Characters.Toucan;
using Flutter.Data;
using Flutter.Debugging;
using Flutter.Extensions;
using Flutter.Managers;
using Flutter.Objects;
using Flutter.Objects.Custom;
using Flutter.Quest;
using Flutter.UI;
using Flutter.UI.Journal;
using Flutter.Utilities;
using IxriLia.Debugging;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace Flutter
{
    public class MainInstaller : MonoInstaller<MainInstaller>
    {
        /// <summary>
        /// These fields are filled in the inspector. InstallBindings binds most of them;
        /// AttractionObjectsRootInstance is optional, and the prefab fields feed only
        /// InstallFactories.
        /// </summary>
        public GameManager GameManagerInstance;
        [Header("UI Elements")]
        public PlayerRoot PlayerRootInstance;
        public DebuggingRoot DebuggingRootInstance;
        public TorchObject TorchObjectInstance;
        public PointerObject PointerObjectInstance;
        public SceneSettings SceneSettingsInstance;
        public InspectStickObject InspectStickObjectInstance;
        public TeleportUIObject TeleportUIObjectInstance;
        public HintUI HintUIInstance;
        public LanternDragable LanternDragableInstance;

        [Header("Journal Elements")]
        public JournalModel BookModelInstance;
        public JournalPhotoSelectionUI JournalPhotoSelectionUIInstance;
        public DiaryBookmarkManager DiaryBookmarkManagerInstance;
        public CapybaraBookmark CapybaraBookmarkInstance;
        public JournalSettingsButton JournalLoadSettingsPageInstance;
        public Flutter.UI.Journal.ResetGame JournalResetGameScreen;

        [Header("Environment Elements")]
        public AttractionObjectsRoot AttractionObjectsRootInstance;
        public ButterfliesRoot ButterfliesRootNode;
        public CapybaraRoot CapybaraRootInstance;
        public ToucanRoot ToucanRootInstance;
        public TentObject TentInstance;

        [Header("Managers")]
        public WeatherManager WeatherManagerInstance;
        public GodRayParticleManager GodRayParticleManagerInstance;
        public PathingManager PathingManagerInstance;

        [Header("Prefabs")]
        public ButterflyController ButterflyPrefab;
        public GodRay GodRayPrefab;
        public HintText HintTextPrefab;
        public GameObject HalfOrangePrefab;

        public Flutter.UI.Journal.Bookmark BookmarkPrefab;
        public ClickableJournalField ClickableJournalPrefab;
        public FeedbackEffect FeedbackEffectPrefab;

        public override void Start()
        {
            // ToOADate gives local time as fractional days. Comparing this value with the one
            // logged from InstallBindings shows how much time passed between install and Start.
            Debug.LogFormat("MainInstaller Start {0}", System.DateTime.Now.ToOADate());
        }

        public override void InstallBindings()
        {
            Debug.LogFormat("MainInstaller Awake {0}", System.DateTime.Now.ToOADate());

            // Camera.main returns the first enabled camera tagged MainCamera, or null. Every
            // lookup below that goes through the camera depends on it.
            var MainCamera = Camera.main;

            // Scene Core Settings
            Container.BindInstance(PlayerRootInstance).AsSingle();
            Container.BindInstance(DebuggingRootInstance).AsSingle();
            Container.BindInstance(GameManagerInstance).AsSingle();
            Container.BindInstance(TorchObjectInstance).AsSingle();
            Container.BindInstance(PointerObjectInstance).AsSingle();
            Container.BindInstance(SceneSettingsInstance).AsSingle();
            Container.BindInstance(InspectStickObjectInstance).AsSingle();
            Container.BindInstance(TeleportUIObjectInstance).AsSingle();

            Container.BindInstance(WeatherManagerInstance).AsSingle();
            Container.BindInstance(ButterfliesRootNode).AsSingle();
            Container.BindInstance(CapybaraRootInstance).AsSingle();
            Container.BindInstance(ToucanRootInstance).AsSingle();
            Container.BindInstance(GodRayParticleManagerInstance).AsSingle();
            Container.BindInstance(PathingManagerInstance).AsSingle();
            Container.BindInstance(LanternDragableInstance).AsSingle();
            Container.BindInstance(TentInstance).AsSingle();
            Container.BindInstance(HintUIInstance).AsSingle();

            Container.BindInstance(MainCamera).AsSingle();
            // The lookup is non-recursive, so CameraUI must be a direct child of the camera. If it
            // is missing, the next line throws.
            var cameraUI = MainCamera.transform.SearchForNamedChild<CameraUI>("CameraUI");
            Container.BindInstance(cameraUI).AsSingle();
            // PhotoSelectionUI is searched for under CameraUI, not under the camera itself.
            Container.BindInstance(cameraUI.transform.SearchForNamedChild<PhotoSelectionUI>("PhotoSelectionUI"));
            Container.BindInstance(PlayerRootInstance.transform.SearchForNamedChild<RadialUIObject>("RadialUI"))
                .AsSingle();
            // PictureCapture lives on the "ScreenshotCamera" child, while FadeToBlack must sit on
            // the main camera object itself.
            Container.BindInstance(MainCamera.transform.SearchForNamedChild<PictureCapture>("ScreenshotCamera"))
                .AsSingle();
            Container.BindInstance(MainCamera.GetComponent<FadeToBlack>()).AsSingle();

            Container.BindInstance(BookModelInstance).AsSingle();
            Container.BindInstance(JournalPhotoSelectionUIInstance).AsSingle();
            Container.BindInstance(DiaryBookmarkManagerInstance).AsSingle();
            Container.BindInstance(CapybaraBookmarkInstance).AsSingle();
            Container.BindInstance(JournalLoadSettingsPageInstance).AsSingle();
            Container.BindInstance(JournalResetGameScreen).AsSingle();

            // The same "GvrControllerPointer" child supplies both the GvrTrackedController and the
            // GvrArmModel. ControllerVisual is then searched for under that pointer.
            var controllerPointer =
                PlayerRootInstance.transform.SearchForNamedChild<GvrTrackedController>("GvrControllerPointer");
            Container.BindInstance(controllerPointer).AsSingle();
            Container.BindInstance(PlayerRootInstance.transform.SearchForNamedChild<GvrArmModel>("GvrControllerPointer"))
                .AsSingle();
            Container.BindInstance(
                    controllerPointer.transform.SearchForNamedChild<GvrControllerVisual>("ControllerVisual"))
                .AsSingle();
            // Scenes may leave this field empty, and then nothing of this type is bound.
            if (AttractionObjectsRootInstance != null)
            {
                Container.BindInstance(AttractionObjectsRootInstance).AsSingle();
            }

            // FromNew with AsSingle lets the container construct one instance the first time it is
            // requested and inject that instance's own dependencies.
            Container.Bind<PointerUIController>().FromNew().AsSingle();
            Container.Bind<InteractToolManager>().FromNew().AsSingle();

            // JournalManager
            Container.Bind<JournalManager>().FromNew().AsSingle();

            Container.Bind<CameraManager>().FromNew().AsSingle();

            Container.Bind<ToolManager>().FromNew().AsSingle();
            Container.Bind<TorchManager>().FromNew().AsSingle();
            Container.Bind<ButterflyManager>().FromNew().AsSingle();
            Container.Bind<AnalyticsManager>().FromNew().AsSingle();
            Container.Bind<ResourceManager>().FromNew().AsSingle();
            Container.Bind<InspectStickManager>().FromNew().AsSingle();
            Container.Bind<AudioController>().FromNew().AsSingle();
            Container.Bind<AudioManager>().FromNew().AsSingle();

            Container.Bind<CameraData>().FromNew().AsSingle();

            Container.Bind<QuestManager>().FromNew().AsSingle();
            Container.Bind<TeleportManager>().FromNew().AsSingle();
            // AsSingle shares one instance per concrete type, so the QuestManager ticked through
            // ITickable is the same one injected elsewhere.
            Container.Bind<ITickable>().To<QuestManager>().AsSingle();

            Container.Bind<QuestFactory>().FromNew().AsSingle();
            Container.Bind<UIManager>().FromNew().AsSingle();
            Container.Bind<ToolSelectionManager>().FromNew().AsSingle();

            Container.Bind<SkyboxBlender>().FromNew().AsSingle(); // Cinematic Skybox Item

            // NonLazy Items, need to set them up before other things that refer to them
            Container.Bind<CharacterManager>().FromNew().AsSingle().NonLazy();
            Container.Bind<SceneChanger>().FromNew().AsSingle();

            // PointerManager
            Container.Bind<PointerManager>().FromNew().AsSingle();

            // ViewportManager
            Container.Bind<ViewportManager>().FromNew().AsSingle().NonLazy();

            // Tickables
            Container.Bind<ITickable>().To<PointerManager>().AsSingle();
            // PointerManager and ViewportManager get per-frame Tick calls through these bindings
            // while reusing the singletons bound above.
            Container.Bind<ITickable>().To<ViewportManager>().AsSingle();

            // Only root objects are scanned, and the name match is case-sensitive. Each matching
            // root that has an EliasPlayer component adds its own binding.
            foreach (var obj in SceneManager.GetActiveScene().GetRootGameObjects())
            {
                if (obj.name.Contains("Elias"))
                {
                    EliasPlayer eliasPlayer = obj.GetComponent<EliasPlayer>();

                    if (eliasPlayer != null)
                    {
                        Container.BindInstance(eliasPlayer);
                    }
                }
            }

            // Factories are registered last, after all the instances they may inject.
            InstallFactories();
        }

        // Installs prefab factories
        void InstallFactories()
        {
            // Each factory instantiates its prefab, returns the requested component, and names the
            // new GameObject. It also parents the object under a group object with the given name.
            Container.BindFactory<ButterflyController, ButterflyController.Factory>()
                .FromComponentInNewPrefab(ButterflyPrefab)
                .WithGameObjectName("Butterfly")
                .UnderTransformGroup("ButterflyRoot");

            // HalfOrangePrefab is a plain GameObject, so the HalfOrange component is taken from
            // the new instance.
            Container.BindFactory<HalfOrange, HalfOrange.Factory>()
                .FromComponentInNewPrefab(HalfOrangePrefab)
                .WithGameObjectName("HalfOrange")
                .UnderTransformGroup("Oranges");


            Container.BindFactory<GodRay, GodRay.Factory>()
                .FromComponentInNewPrefab(GodRayPrefab)
                .WithGameObjectName("GodRay")
                .UnderTransformGroup("GodRays");

            Container.BindFactory<FeedbackEffect, FeedbackEffect.Factory>()
                .FromComponentInNewPrefab(FeedbackEffectPrefab)
                .WithGameObjectName("FeedbackEffect")
                .UnderTransformGroup("FeedbackEffects");

            // Bookmark and ClickableJournalField set no transform group, so their new objects are
            // not gathered under a named parent.
            Container.BindFactory<Bookmark, Bookmark.Factory>()
                .FromComponentInNewPrefab(BookmarkPrefab)
                .WithGameObjectName("Butterfly Bookmark");

            Container.BindFactory<ClickableJournalField, ClickableJournalField.Factory>()
                .FromComponentInNewPrefab(ClickableJournalPrefab)
                .WithGameObjectName("ClickableText");

            Container.BindFactory<HintText, HintText.Factory>()
                .FromComponentInNewPrefab(HintTextPrefab)
                .WithGameObjectName("Hint")
                .UnderTransformGroup("Hints");
        }
    }
}
