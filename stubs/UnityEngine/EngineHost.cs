// Part of the Unity engine stand-in: EngineHost, the headless frame loop, object registry and lifecycle.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        /// <summary>
        /// Each Frame call advances game time by exactly this step, while Unity's frame length
        /// follows the real clock.
        /// </summary>
        public const float FrameTime = 1f / 30f;

        // settings
        public static string PlayerPrefsPath = "./playerprefs.txt";
        public static string Version = "1.0.0";
        public static string BundleIdentifier = "com.example.game";
        public static SystemLanguage Language = SystemLanguage.English;
        public static string HttpProxy;
        public static Action<string> UrlOpened;

        public static event Action BeforeUpdate;
        public static event Action Resetting;

        static readonly List<GameObject> gameObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<ScriptableObject> scriptableObjects = new List<ScriptableObject>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();
        static int deferDepth;
        static string pendingScene;
        static string activeScene = "";
        static int frameCount;

        // True while Frame() runs; code running between frames counts as before the next frame.
        internal static bool InFrame { get; private set; }

        public static int FrameCount
        {
            get { return frameCount; }
        }

        public static string ActiveSceneName
        {
            get { return activeScene; }
        }

        // Seconds of game time at the start of the current frame.
        internal static double Now
        {
            // Derived from the frame count alone, so time stands still between Frame calls and no
            // time scale applies; at frame 45 it reads 1.5 seconds.
            get { return frameCount / 30.0; }
        }

        public static void RegisterScene(string name, Action builder)
        {
            scenes[name] = builder;
        }

        public static void RegisterResource(string path, Object asset)
        {
            resources[path] = asset;
        }

        internal static Object LoadResource(string path)
        {
            Object asset;
            resources.TryGetValue(path, out asset);
            return asset;
        }

        // A GameObject that is an asset (a prefab): no messages, not found, survives scene loads.
        public static GameObject CreatePrefab(string name)
        {
            GameObject go = new GameObject(name);
            go.isAssetRoot = true;
            return go;
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Frame();
            }
        }

        public static void RunSeconds(float seconds)
        {
            RunFrames((int)Math.Ceiling(seconds / FrameTime - 1e-4));
        }

        public static void Frame()
        {
            InFrame = true;
            try
            {
                RunFrame();
            }
            finally
            {
                InFrame = false;
            }
        }

        static void RunFrame()
        {
            Input.BeginFrame();
            if (BeforeUpdate != null)
            {
                BeforeUpdate();
            }
            RunStarts();
            // FixedUpdate is sent exactly once per frame, right before Update, whereas Unity may
            // run it zero or several times in one frame depending on elapsed time.
            SendToStarted("FixedUpdate");
            Physics.CheckTriggers();
            SendToStarted("Update");
            Coroutines.RunPass(false);
            SendToStarted("LateUpdate");
            Coroutines.RunPass(true);
            ProcessDestroys();
            ProcessSceneLoad();
            frameCount++;
        }

        public static void ApplicationPause(bool paused)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (!mb.destroyed && mb.awoken && mb.owner.activeInHierarchy && !mb.owner.IsAsset)
                {
                    Messages.Send(mb, "OnApplicationPause", paused);
                }
            }
        }

        public static void Reset()
        {
            if (Resetting != null)
            {
                Resetting();
            }
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (!go.destroyed && go.transform.parentTransform == null)
                {
                    DestroyGameObjectNow(go);
                }
            }
            foreach (GameObject go in gameObjects)
            {
                go.destroyed = true;
            }
            foreach (ScriptableObject so in scriptableObjects)
            {
                so.destroyed = true;
            }
            gameObjects.Clear();
            behaviours.Clear();
            scriptableObjects.Clear();
            scenes.Clear();
            resources.Clear();
            pendingDestroy.Clear();
            pendingAwake = new List<MonoBehaviour>();
            deferDepth = 0;
            pendingScene = null;
            activeScene = "";
            frameCount = 0;
            Coroutines.Clear();
            Physics.ClearTriggers();
            Input.Clear();
            Random.InitState(Random.DefaultSeed);
            PlayerPrefs.Reload();
        }

        // input
        public static void SetKey(KeyCode key, bool down)
        {
            Input.QueueKey(key, down);
        }

        public static void SetMouse(Vector3 position, bool buttonDown)
        {
            Input.QueueMouse(position, buttonDown);
        }

        // ---- scene loading ----

        internal static void RequestSceneLoad(string name)
        {
            pendingScene = name;
        }

        static void ProcessSceneLoad()
        {
            if (pendingScene == null)
            {
                return;
            }
            string name = pendingScene;
            pendingScene = null;
            Action builder;
            if (!scenes.TryGetValue(name, out builder))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered.");
                return;
            }
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (!go.destroyed && go.transform.parentTransform == null && !go.dontDestroyOnLoad && !go.isAssetRoot)
                {
                    DestroyGameObjectNow(go);
                }
            }
            activeScene = name;
            BeginDefer();
            try
            {
                builder();
            }
            finally
            {
                EndDefer();
            }
        }

        // ---- registry ----

        internal static void RegisterGameObject(GameObject go)
        {
            gameObjects.Add(go);
        }

        internal static GameObject[] LiveGameObjects()
        {
            return gameObjects.ToArray();
        }

        internal static List<Object> FindObjects(Type type, bool includeInactiveAndAssets)
        {
            List<Object> result = new List<Object>();
            bool wantGameObjects = type.IsAssignableFrom(typeof(GameObject));
            foreach (GameObject go in gameObjects)
            {
                if (go.destroyed || (!includeInactiveAndAssets && (go.IsAsset || !go.activeInHierarchy)))
                {
                    continue;
                }
                if (wantGameObjects)
                {
                    result.Add(go);
                }
                foreach (Component c in go.components)
                {
                    if (!c.destroyed && type.IsInstanceOfType(c))
                    {
                        result.Add(c);
                    }
                }
            }
            foreach (ScriptableObject so in scriptableObjects)
            {
                if (!so.destroyed && type.IsInstanceOfType(so))
                {
                    result.Add(so);
                }
            }
            return result;
        }

        // ---- components and lifecycle ----

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == typeof(Transform))
            {
                return go.transform;
            }
            if (type == typeof(RectTransform))
            {
                return SwapToRectTransform(go);
            }
            if (type.IsAbstract || type.IsInterface || !typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogError("AddComponent: cannot add " + type.FullName);
                return null;
            }
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type required in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                {
                    if (required != null && !required.IsAbstract && !required.IsInterface && go.GetComponent(required) == null)
                    {
                        AddComponent(go, required);
                    }
                }
            }
            Component component = (Component)Activator.CreateInstance(type, true);
            Cloner.FillSerializableDefaults(component);
            AttachComponent(go, component);
            return component;
        }

        // Adds the component to the object; Awake/OnEnable now, or later when deferred.
        internal static void AttachComponent(GameObject go, Component component)
        {
            component.owner = go;
            go.components.Add(component);
            MonoBehaviour mb = component as MonoBehaviour;
            if (mb == null)
            {
                return;
            }
            behaviours.Add(mb);
            if (go.IsAsset)
            {
                return;
            }
            if (deferDepth > 0)
            {
                pendingAwake.Add(mb);
            }
            else if (go.activeInHierarchy)
            {
                Activate(mb);
            }
        }

        static RectTransform SwapToRectTransform(GameObject go)
        {
            Transform old = go.transform;
            RectTransform rt = old as RectTransform;
            if (rt != null)
            {
                return rt;
            }
            rt = new RectTransform();
            rt.owner = go;
            rt.CopyLocalValuesFrom(old);
            rt.parentTransform = old.parentTransform;
            if (old.parentTransform != null)
            {
                List<Transform> siblings = old.parentTransform.children;
                siblings[siblings.IndexOf(old)] = rt;
            }
            rt.children = old.children;
            foreach (Transform child in rt.children)
            {
                child.parentTransform = rt;
            }
            go.components[go.components.IndexOf(old)] = rt;
            go.transformComponent = rt;
            old.destroyed = true;
            return rt;
        }

        // While deferred (scene builder, Instantiate), Awake/OnEnable wait until the outermost end.
        internal static void BeginDefer()
        {
            deferDepth++;
        }

        internal static void EndDefer()
        {
            deferDepth--;
            if (deferDepth > 0)
            {
                return;
            }
            while (pendingAwake.Count > 0)
            {
                List<MonoBehaviour> list = pendingAwake;
                pendingAwake = new List<MonoBehaviour>();
                foreach (MonoBehaviour mb in list)
                {
                    if (!mb.destroyed && mb.owner != null && !mb.owner.IsAsset && mb.owner.activeInHierarchy)
                    {
                        Activate(mb);
                    }
                }
            }
        }

        static void Activate(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Messages.Send(mb, "Awake");
            }
            if (!mb.destroyed && mb.enabled && !mb.onEnableCalled && mb.owner.activeInHierarchy)
            {
                mb.onEnableCalled = true;
                Messages.Send(mb, "OnEnable");
            }
        }

        static void Deactivate(MonoBehaviour mb)
        {
            Coroutines.StopAll(mb);
            if (mb.onEnableCalled)
            {
                mb.onEnableCalled = false;
                Messages.Send(mb, "OnDisable");
            }
        }

        static void CollectActiveSubtree(Transform t, List<GameObject> result)
        {
            if (!t.gameObject.activeSelfValue)
            {
                return;
            }
            result.Add(t.gameObject);
            foreach (Transform child in t.children)
            {
                CollectActiveSubtree(child, result);
            }
        }

        internal static void HierarchyActiveChanged(GameObject go, bool nowActive)
        {
            if (go.IsAsset)
            {
                return;
            }
            // The subtree whose activeInHierarchy flipped: the object and its self-active descendants.
            List<GameObject> affected = new List<GameObject>();
            affected.Add(go);
            foreach (Transform child in go.transform.children)
            {
                CollectActiveSubtree(child, affected);
            }
            foreach (GameObject g in affected)
            {
                foreach (Component c in g.components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb == null || mb.destroyed)
                    {
                        continue;
                    }
                    if (!nowActive)
                    {
                        Deactivate(mb);
                    }
                    else if (deferDepth > 0)
                    {
                        pendingAwake.Add(mb);
                    }
                    else if (g.activeInHierarchy)
                    {
                        Activate(mb);
                    }
                }
            }
        }

        internal static void BehaviourEnabledChanged(MonoBehaviour mb)
        {
            if (mb.owner == null || mb.destroyed || mb.owner.IsAsset)
            {
                return;
            }
            if (!mb.enabled)
            {
                if (mb.onEnableCalled)
                {
                    mb.onEnableCalled = false;
                    Messages.Send(mb, "OnDisable");
                }
            }
            else if (deferDepth > 0)
            {
                pendingAwake.Add(mb);
            }
            else if (mb.owner.activeInHierarchy)
            {
                Activate(mb);
            }
        }

        static void RunStarts()
        {
            for (int round = 0; round < 100; round++)
            {
                bool any = false;
                foreach (MonoBehaviour mb in behaviours.ToArray())
                {
                    if (!mb.started && IsRunning(mb) && mb.awoken)
                    {
                        mb.started = true;
                        any = true;
                        Messages.Send(mb, "Start");
                    }
                }
                if (!any)
                {
                    return;
                }
            }
        }

        static bool IsRunning(MonoBehaviour mb)
        {
            return !mb.destroyed && mb.enabled && mb.owner.activeInHierarchy && !mb.owner.IsAsset;
        }

        static void SendToStarted(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.started && IsRunning(mb))
                {
                    Messages.Send(mb, message);
                }
            }
        }

        // ---- destroy ----

        internal static void QueueDestroy(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed || pendingDestroy.Contains(obj))
            {
                return;
            }
            GameObject go = obj as GameObject;
            Component component = obj as Component;
            if ((go != null && go.IsAsset) || (component != null && component.owner.IsAsset))
            {
                Debug.LogError("Destroying assets is not permitted to avoid data loss.");
                return;
            }
            pendingDestroy.Add(obj);
        }

        static void ProcessDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                Object[] list = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object obj in list)
                {
                    DestroyNow(obj);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (go != null)
            {
                DestroyGameObjectNow(go);
                return;
            }
            Component component = obj as Component;
            if (component != null)
            {
                if (component is Transform)
                {
                    Debug.LogError("Can't destroy Transform component of '" + component.name + "'.");
                    return;
                }
                MonoBehaviour mb = component as MonoBehaviour;
                if (mb != null)
                {
                    Deactivate(mb);
                    if (mb.awoken)
                    {
                        Messages.Send(mb, "OnDestroy");
                    }
                    behaviours.Remove(mb);
                }
                component.owner.components.Remove(component);
                component.destroyed = true;
                return;
            }
            ScriptableObject so = obj as ScriptableObject;
            if (so != null)
            {
                // A destroyed ScriptableObject gets no OnDisable or OnDestroy message here, unlike
                // Unity, which sends both.
                scriptableObjects.Remove(so);
            }
            obj.destroyed = true;
        }

        static void CollectSubtree(Transform t, List<GameObject> result)
        {
            result.Add(t.gameObject);
            foreach (Transform child in t.children)
            {
                CollectSubtree(child, result);
            }
        }

        // By reference: a destroyed Object equals every other destroyed one, so List.Remove could take
        // another destroyed entry and leave this one behind.
        static void RemoveReference<T>(List<T> list, T item) where T : class
        {
            int index = list.FindIndex(x => ReferenceEquals(x, item));
            if (index >= 0)
            {
                list.RemoveAt(index);
            }
        }

        static void DestroyGameObjectNow(GameObject go)
        {
            List<GameObject> all = new List<GameObject>();
            CollectSubtree(go.transform, all);
            foreach (GameObject g in all)
            {
                foreach (Component c in g.components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && !mb.destroyed)
                    {
                        Deactivate(mb);
                    }
                }
            }
            foreach (GameObject g in all)
            {
                foreach (Component c in g.components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && !mb.destroyed && mb.awoken)
                    {
                        Messages.Send(mb, "OnDestroy");
                    }
                }
            }
            Transform parent = go.transform.parentTransform;
            if (parent != null)
            {
                parent.children.Remove(go.transform);
                go.transform.parentTransform = null;
            }
            foreach (GameObject g in all)
            {
                foreach (Component c in g.components)
                {
                    c.destroyed = true;
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null)
                    {
                        RemoveReference(behaviours, mb);
                    }
                }
                g.destroyed = true;
                RemoveReference(gameObjects, g);
            }
        }
    }
}
