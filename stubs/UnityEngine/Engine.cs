// Stand-in for Unity (UnityEngine): Engine - the stand-in's own hooks, not Unity API: scenes and resources that play/ registers, assets, and the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        private static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
        private static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();
        private static readonly Dictionary<Type, int> _orders = new Dictionary<Type, int>();
        private static readonly HashSet<string> _noArgument = new HashSet<string>
        {
            "Awake", "OnEnable", "Start", "Update", "LateUpdate", "FixedUpdate", "OnDisable", "OnDestroy", "OnApplicationQuit"
        };

        // Live GameObjects (scene and assets) in creation order; roots in sibling order.
        private static readonly List<GameObject> _objects = new List<GameObject>();
        private static readonly List<GameObject> _assetRoots = new List<GameObject>();
        internal static readonly List<GameObject> SceneRoots = new List<GameObject>();

        // Awoken behaviours in execution order ([DefaultExecutionOrder], then creation).
        private static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> _pendingStart = new List<MonoBehaviour>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<(Object obj, float time)> _pendingDestroy = new List<(Object, float)>();

        internal static readonly Dictionary<string, Object> RegisteredResources = new Dictionary<string, Object>();
        internal static string ActiveSceneName = "";

        // While > 0, Awake/OnEnable wait (Instantiate builds the clone first).
        internal static int SuspendWake;

        private static int _assetDepth;
        private static bool _loading;
        private static bool _inFrame;
        private static string _pendingScene;

        public static string ResourcesPath { get; set; } = DefaultResourcesPath;

        // Set by Application.Quit.
        public static bool QuitRequested { get; private set; }

        private static string DefaultResourcesPath => Path.Combine(AppContext.BaseDirectory, "Resources");

        internal static bool InAssetScope => _assetDepth > 0;

        public static void RegisterScene(string name, Action build) => _scenes[name] = build;

        // An asset that Resources.Load/LoadAll hand out for this path ("Folder/Name", no extension).
        public static void RegisterResource(string path, Object asset) => RegisteredResources[path.Replace('\\', '/').Trim('/')] = asset;

        // GameObjects created inside are assets (prefabs): in no scene, never awoken, kept across scene loads.
        public static IDisposable AssetScope()
        {
            _assetDepth++;
            return new Scope();
        }

        // The key is down (GetKey and GetKeyDown) during the next frame.
        public static void PressKey(KeyCode key) => Input.Press(key);

        // One frame of the loop.
        public static void Frame(float deltaTime)
        {
            if (_inFrame)
            {
                throw new InvalidOperationException("Engine.Frame is already running.");
            }
            _inFrame = true;
            try
            {
                Time.Advance(deltaTime);
                Input.BeginFrame();
                RunStarts();
                SendToReady("Update");
                RunCoroutines(false);
                Guarded(() => Animator.UpdateAll(deltaTime));
                Guarded(() => AI.NavMeshAgent.UpdateAll(deltaTime));
                SendToReady("LateUpdate");
                // FixedUpdate runs once per frame here, after LateUpdate, and Physics.Simulate
                // then steps the whole frame's deltaTime at once. Unity runs FixedUpdate and its
                // physics step on a fixed timestep instead, zero or more times per frame, before
                // Update.
                SendToReady("FixedUpdate");
                Guarded(() => Physics.Simulate(deltaTime));
                RunCoroutines(true);
                RunDestroys();
            }
            finally
            {
                _inFrame = false;
            }
            if (_pendingScene != null)
            {
                string scene = _pendingScene;
                _pendingScene = null;
                LoadScene(scene);
            }
        }

        // Drops every scene object, asset, registration and static state of the stand-ins (each type's internal static Reset()).
        public static void Reset()
        {
            foreach (GameObject go in _objects)
            {
                go.IsDestroyed = true;
                foreach (Component component in go.ComponentList)
                {
                    component.IsDestroyed = true;
                }
            }
            _objects.Clear();
            _assetRoots.Clear();
            SceneRoots.Clear();
            _behaviours.Clear();
            _pendingStart.Clear();
            _coroutines.Clear();
            _pendingDestroy.Clear();
            _scenes.Clear();
            RegisteredResources.Clear();
            ActiveSceneName = "";
            SuspendWake = 0;
            _assetDepth = 0;
            _loading = false;
            _inFrame = false;
            _pendingScene = null;
            QuitRequested = false;
            ResourcesPath = DefaultResourcesPath;
            foreach (Type type in typeof(Engine).Assembly.GetTypes())
            {
                MethodInfo reset = type.GetMethod("Reset", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (reset != null && !type.IsGenericTypeDefinition)
                {
                    reset.Invoke(null, null);
                }
            }
        }

        // Calls `method` (with arg, or none if it takes none) on every script of the object, as Unity sends
        // OnTriggerEnter, OnCollisionEnter… (disabled scripts included).
        internal static void SendMessageTo(GameObject go, string method, object arg)
        {
            foreach (Component component in go.ComponentList.ToArray())
            {
                if (component is MonoBehaviour behaviour && !behaviour.IsDestroyed)
                {
                    Send(behaviour, method, arg);
                }
            }
        }

        internal static void Quit()
        {
            if (!QuitRequested)
            {
                QuitRequested = true;
                SendToAll("OnApplicationQuit", null);
            }
        }

        // Scenes: the current one is destroyed, the builder runs with Awake/OnEnable held back, then they run in execution order.
        internal static void LoadScene(string name)
        {
            if (!_scenes.TryGetValue(name, out Action build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            // Outside Frame, the old scene is torn down and the new one built before this call
            // returns, whereas Unity's SceneManager.LoadScene completes only in the next frame. A
            // load asked for during Frame or during another load is held in _pendingScene and done
            // once the current Frame ends; only the last name asked for is kept.
            if (_inFrame || _loading)
            {
                _pendingScene = name;
                return;
            }
            _loading = true;
            try
            {
                foreach (GameObject root in SceneRoots.ToArray())
                {
                    DestroyNow(root);
                }
                _pendingDestroy.RemoveAll(p => p.obj == null);
                ActiveSceneName = name;
                SuspendWake++;
                try
                {
                    build();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                finally
                {
                    SuspendWake--;
                }
                var scripts = new List<MonoBehaviour>();
                foreach (GameObject go in SceneObjects())
                {
                    if (go.activeInHierarchy)
                    {
                        scripts.AddRange(go.ComponentList.OfType<MonoBehaviour>());
                    }
                }
                foreach (MonoBehaviour script in scripts.OrderBy(OrderOf).ThenBy(s => s.InstanceId))
                {
                    if (!script.IsDestroyed && script.gameObject.activeInHierarchy)
                    {
                        Wake(script);
                    }
                }
            }
            finally
            {
                _loading = false;
            }
        }

        // Object registry.
        internal static void AddObject(GameObject go)
        {
            _objects.Add(go);
            AddRoot(go);
        }

        internal static List<GameObject> RootList(GameObject go) => go.IsAsset ? _assetRoots : SceneRoots;

        internal static void AddRoot(GameObject go) => RootList(go).Add(go);

        internal static void RemoveRoot(GameObject go)
        {
            SceneRoots.Remove(go);
            _assetRoots.Remove(go);
        }

        internal static IEnumerable<GameObject> SceneObjects() => _objects.Where(go => !go.IsDestroyed && !go.IsAsset).ToArray();

        // Components of type T on active scene objects (FindObjectsOfType).
        internal static List<T> FindAll<T>() where T : Object
        {
            var result = new List<T>();
            foreach (GameObject go in _objects)
            {
                if (typeof(T) == typeof(GameObject))
                {
                    if (go.activeInHierarchy)
                    {
                        result.Add(go as T);
                    }
                    continue;
                }
                if (go.activeInHierarchy)
                {
                    foreach (Component component in go.ComponentList)
                    {
                        if (component is T found)
                        {
                            result.Add(found);
                        }
                    }
                }
            }
            return result;
        }

        // Activation: the object (now active in the hierarchy) and its active children get Awake (once) and OnEnable.
        internal static void Activate(GameObject go)
        {
            if (SuspendWake > 0 || go.IsAsset)
            {
                return;
            }
            foreach (Component component in go.ComponentList.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    return;
                }
                if (component is MonoBehaviour behaviour && !behaviour.IsDestroyed)
                {
                    Wake(behaviour);
                }
            }
            Transform transform = go.transform;
            foreach (Transform child in transform)
            {
                if (child.gameObject.activeSelf && child.parent == transform)
                {
                    Activate(child.gameObject);
                }
            }
        }

        // The object and its children went inactive: OnDisable, and their coroutines stop.
        internal static void Deactivate(GameObject go)
        {
            foreach (Component component in go.ComponentList.ToArray())
            {
                if (component is MonoBehaviour behaviour)
                {
                    StopCoroutines(behaviour, c => true);
                    if (behaviour.EnableCalled)
                    {
                        behaviour.EnableCalled = false;
                        Send(behaviour, "OnDisable", null);
                    }
                }
            }
            foreach (Transform child in go.transform)
            {
                if (child.gameObject.activeSelf)
                {
                    Deactivate(child.gameObject);
                }
            }
        }

        internal static void Wake(MonoBehaviour behaviour)
        {
            if (SuspendWake > 0)
            {
                return;
            }
            if (!behaviour.Awoken)
            {
                behaviour.Awoken = true;
                int index = _behaviours.FindIndex(b => OrderOf(b) > OrderOf(behaviour));
                _behaviours.Insert(index < 0 ? _behaviours.Count : index, behaviour);
                Send(behaviour, "Awake", null);
            }
            Enable(behaviour);
        }

        internal static void EnabledChanged(MonoBehaviour behaviour)
        {
            if (behaviour.enabled)
            {
                if (behaviour.Awoken && SuspendWake == 0)
                {
                    Enable(behaviour);
                }
            }
            else if (behaviour.EnableCalled)
            {
                behaviour.EnableCalled = false;
                Send(behaviour, "OnDisable", null);
            }
        }

        private static void Enable(MonoBehaviour behaviour)
        {
            if (behaviour.enabled && !behaviour.EnableCalled && !behaviour.IsDestroyed && behaviour.gameObject.activeInHierarchy)
            {
                behaviour.EnableCalled = true;
                if (!behaviour.Started && !_pendingStart.Contains(behaviour))
                {
                    _pendingStart.Add(behaviour);
                }
                Send(behaviour, "OnEnable", null);
            }
        }

        // Destruction.
        internal static void DestroyLater(Object obj, float t)
        {
            _pendingDestroy.Add((obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            switch (obj)
            {
                case GameObject go:
                    if (!go.IsDestroyed)
                    {
                        SendDestroyMessages(go);
                        if (!go.IsDestroyed)
                        {
                            go.transform.Unlink();
                            MarkDestroyed(go);
                        }
                    }
                    break;
                case Transform transform:
                    Debug.LogError("Can't destroy Transform component of '" + transform.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
                    break;
                case Component component:
                    if (component is MonoBehaviour behaviour)
                    {
                        SendDestroyMessages(behaviour);
                        Forget(behaviour);
                    }
                    component.gameObject.Detach(component);
                    component.IsDestroyed = true;
                    break;
                default:
                    obj.IsDestroyed = true;
                    break;
            }
        }

        private static void SendDestroyMessages(GameObject go)
        {
            foreach (Component component in go.ComponentList.ToArray())
            {
                if (component is MonoBehaviour behaviour)
                {
                    SendDestroyMessages(behaviour);
                }
            }
            foreach (Transform child in go.transform)
            {
                SendDestroyMessages(child.gameObject);
            }
        }

        private static void SendDestroyMessages(MonoBehaviour behaviour)
        {
            StopCoroutines(behaviour, c => true);
            if (behaviour.EnableCalled)
            {
                behaviour.EnableCalled = false;
                Send(behaviour, "OnDisable", null);
            }
            if (behaviour.Awoken && !behaviour.IsDestroyed)
            {
                behaviour.Awoken = false;
                Send(behaviour, "OnDestroy", null);
            }
        }

        private static void MarkDestroyed(GameObject go)
        {
            go.IsDestroyed = true;
            _objects.Remove(go);
            foreach (Component component in go.ComponentList)
            {
                component.IsDestroyed = true;
                if (component is MonoBehaviour behaviour)
                {
                    Forget(behaviour);
                }
            }
            foreach (Transform child in go.transform)
            {
                MarkDestroyed(child.gameObject);
            }
        }

        private static void Forget(MonoBehaviour behaviour)
        {
            _behaviours.Remove(behaviour);
            _pendingStart.Remove(behaviour);
        }

        private static void RunDestroys()
        {
            float now = Time.time;
            var due = _pendingDestroy.Where(p => p.time <= now).ToList();
            _pendingDestroy.RemoveAll(p => p.time <= now);
            foreach ((Object obj, float _) in due)
            {
                if (obj != null)
                {
                    DestroyNow(obj);
                }
            }
        }

        // Coroutines.
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (owner.IsDestroyed || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(owner, routine, methodName);
            _coroutines.Add(coroutine);
            coroutine.Advance();
            return coroutine;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine coroutine in _coroutines)
            {
                if (coroutine.Owner == (object)owner && which(coroutine))
                {
                    coroutine.Stop();
                }
            }
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            int frame = Time.FrameCount;
            float time = Time.time;
            foreach (Coroutine coroutine in _coroutines.ToArray())
            {
                if (!coroutine.Done && coroutine.Ready(endOfFrame, frame, time))
                {
                    coroutine.Advance();
                }
            }
            // Those waiting on a coroutine that ended in this pass go on now.
            for (bool again = !endOfFrame; again;)
            {
                again = false;
                foreach (Coroutine coroutine in _coroutines.ToArray())
                {
                    if (!coroutine.Done && coroutine.WaitsOnEnded(frame))
                    {
                        coroutine.Advance();
                        again = true;
                    }
                }
            }
            _coroutines.RemoveAll(c => c.Done);
        }

        // Messages (Awake, Start, Update…), found by name on the script's class or its bases, private ones included.
        private static void RunStarts()
        {
            for (int pass = 0; pass < 10 && _pendingStart.Count > 0; pass++)
            {
                MonoBehaviour[] ready = _pendingStart.Where(b => b.isActiveAndEnabled).OrderBy(OrderOf).ThenBy(b => b.InstanceId).ToArray();
                if (ready.Length == 0)
                {
                    return;
                }
                foreach (MonoBehaviour behaviour in ready)
                {
                    if (!behaviour.Started && !behaviour.IsDestroyed && behaviour.isActiveAndEnabled)
                    {
                        _pendingStart.Remove(behaviour);
                        behaviour.Started = true;
                        Send(behaviour, "Start", null);
                    }
                }
            }
        }

        private static void SendToReady(string message)
        {
            foreach (MonoBehaviour behaviour in _behaviours.ToArray())
            {
                if (behaviour.Started && !behaviour.IsDestroyed && behaviour.isActiveAndEnabled)
                {
                    Send(behaviour, message, null);
                }
            }
        }

        private static void SendToAll(string message, object arg)
        {
            foreach (MonoBehaviour behaviour in _behaviours.ToArray())
            {
                if (!behaviour.IsDestroyed)
                {
                    Send(behaviour, message, arg);
                }
            }
        }

        // Exceptions thrown by a script are printed ("Error: ") and the loop goes on, as in Unity.
        private static void Send(MonoBehaviour behaviour, string message, object arg)
        {
            MethodInfo method = FindMessage(behaviour.GetType(), message);
            if (method == null)
            {
                return;
            }
            try
            {
                object[] args = method.GetParameters().Length == 0 ? null : new[] { arg };
                object result = method.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, args, null);
                // Any message whose method returns IEnumerator is started as a coroutine in this
                // stub, Update and LateUpdate included. Unity runs only some messages, such as
                // Start, as coroutines and reports an error for an Update written as one.
                if (result is IEnumerator routine)
                {
                    behaviour.StartCoroutine(routine);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private static MethodInfo FindMessage(Type type, string name)
        {
            if (!_messages.TryGetValue((type, name), out MethodInfo found))
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (Type t = type; found == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
                {
                    found = t.GetMethods(flags).FirstOrDefault(m => m.Name == name && !m.IsGenericMethodDefinition
                        && m.GetParameters().Length <= (_noArgument.Contains(name) ? 0 : 1));
                }
                _messages[(type, name)] = found;
            }
            return found;
        }

        private static int OrderOf(MonoBehaviour behaviour)
        {
            Type type = behaviour.GetType();
            if (!_orders.TryGetValue(type, out int order))
            {
                order = type.GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0;
                _orders[type] = order;
            }
            return order;
        }

        private static void Guarded(Action step)
        {
            try
            {
                step();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private sealed class Scope : IDisposable
        {
            private bool _disposed;

            public void Dispose()
            {
                if (!_disposed)
                {
                    _disposed = true;
                    _assetDepth--;
                }
            }
        }
    }
}
