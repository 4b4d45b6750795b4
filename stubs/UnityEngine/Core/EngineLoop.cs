// Stand-in for the Unity player's main loop (stand-in-only entry points EngineLoop.Step and EngineLoop.Reset):
// lifecycle messages, coroutines, end-of-frame destroys and level loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        private class DestroyEntry
        {
            public Object mTarget;
            public float mTime;
        }

        private class LevelLoad
        {
            public string mName;
            public bool mAdditive;
            public AsyncOperation mOperation;
            public int mFrame;
        }

        internal static bool sBuildingAsset;
        private static bool sInStep;

        private static readonly List<GameObject> sObjects = new List<GameObject>();
        private static readonly List<Component> sPendingStart = new List<Component>();
        private static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
        private static readonly List<DestroyEntry> sDestroyQueue = new List<DestroyEntry>();
        private static readonly List<LevelLoad> sLevelLoads = new List<LevelLoad>();
        private static readonly List<string> sLevelNames = new List<string>();

        // One frame: time advances, pending Starts run, then Update, coroutines, LateUpdate, level loads,
        // end-of-frame coroutines and the destroys queued during the frame.
        public static void Step(float dt)
        {
            Time.Advance(dt);
            sInStep = true;
            try
            {
                Input.BeginFrame();
                RunPendingStarts();
                // Step sends no FixedUpdate or OnGUI message, unlike a Unity player, which also
                // sends both.
                CallOnLive("Update");
                RunCoroutines(false);
                CallOnLive("LateUpdate");
                RunLevelLoads();
                RunCoroutines(true);
                RunDestroyQueue();
                Input.EndFrame();
            }
            finally
            {
                sInStep = false;
            }
        }

        // Destroys everything (without messages) and resets Time, Input and the in-memory PlayerPrefs.
        public static void Reset()
        {
            sInStep = false;
            foreach (GameObject go in sObjects.ToArray())
            {
                MarkDestroyedSilently(go);
            }
            sObjects.Clear();
            sPendingStart.Clear();
            sCoroutines.Clear();
            sDestroyQueue.Clear();
            sLevelLoads.Clear();
            sLevelNames.Clear();
            Time.Reset();
            Input.Reset();
            PlayerPrefs.ResetMemory();
            Resources.ClearCache();
            Application.ResetState();
        }

        private static void MarkDestroyedSilently(GameObject go)
        {
            go.mDestroyed = true;
            foreach (Component c in go.mComponents)
            {
                c.mDestroyed = true;
            }
        }

        // Engine objects compare equal to null (and to each other) once destroyed, so the engine's own lists
        // find their entries by reference.
        internal static int IndexOfRef<T>(List<T> list, T item) where T : class
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (ReferenceEquals(list[i], item))
                {
                    return i;
                }
            }
            return -1;
        }

        internal static void RemoveRef<T>(List<T> list, T item) where T : class
        {
            int i = IndexOfRef(list, item);
            if (i >= 0)
            {
                list.RemoveAt(i);
            }
        }

        // Scene registry

        internal static void RegisterGameObject(GameObject go)
        {
            sObjects.Add(go);
        }

        internal static List<GameObject> SceneGameObjects()
        {
            List<GameObject> list = new List<GameObject>(sObjects.Count);
            foreach (GameObject go in sObjects)
            {
                if (!go.mDestroyed)
                {
                    list.Add(go);
                }
            }
            return list;
        }

        internal static IEnumerable<Object> EnumerateSceneObjects(Type type, bool includeInactive)
        {
            bool wantObjects = type.IsAssignableFrom(typeof(GameObject));
            bool wantComponents = type.IsAssignableFrom(typeof(Component)) || typeof(Component).IsAssignableFrom(type) || type.IsInterface;
            foreach (GameObject go in SceneGameObjects())
            {
                if (!includeInactive && !go.activeInHierarchy)
                {
                    continue;
                }
                if (wantObjects)
                {
                    yield return go;
                }
                if (wantComponents)
                {
                    foreach (Component c in go.mComponents.ToArray())
                    {
                        if (GameObject.Matches(c, type))
                        {
                            yield return c;
                        }
                    }
                }
            }
        }

        // Lifecycle

        internal static MethodInfo Message(object target, string name)
        {
            return MessageCache.FindMessage(target.GetType(), name, null);
        }

        private static bool IsEnabled(Component c)
        {
            Behaviour b = c as Behaviour;
            return b == null || b.mEnabled;
        }

        // Awake (once) and OnEnable for a component whose object is live.
        internal static void Activate(Component c)
        {
            if (c.mDestroyed || c is Transform || !c.mGameObject.IsLive)
            {
                return;
            }
            if (!c.mAwakeCalled)
            {
                c.mAwakeCalled = true;
                Call(c, "Awake");
                if (c.mDestroyed || !c.mGameObject.IsLive)
                {
                    return;
                }
            }
            if (IsEnabled(c) && !c.mEnableCalled)
            {
                c.mEnableCalled = true;
                if (!c.mStartCalled && EngineLoop.IndexOfRef(sPendingStart, c) < 0)
                {
                    sPendingStart.Add(c);
                }
                Call(c, "OnEnable");
            }
        }

        internal static void Deactivate(Component c, bool stopCoroutines)
        {
            if (stopCoroutines && c is MonoBehaviour)
            {
                StopCoroutines((MonoBehaviour)c);
            }
            if (c.mEnableCalled)
            {
                c.mEnableCalled = false;
                Call(c, "OnDisable");
            }
        }

        internal static void OnEnabledChanged(Behaviour b)
        {
            if (b.mGameObject == null || !b.mGameObject.IsLive)
            {
                return;
            }
            if (b.mEnabled)
            {
                Activate(b);
            }
            else
            {
                Deactivate(b, false);
            }
        }

        // Called after an object's activation or parent changed: its live subtree gets Awake/OnEnable or OnDisable.
        internal static void OnLiveChanged(GameObject go, bool wasLive)
        {
            bool live = go.IsLive;
            if (live == wasLive)
            {
                return;
            }
            WalkLive(go, live, true);
        }

        private static void WalkLive(GameObject go, bool live, bool isRoot)
        {
            if (!isRoot && !go.mActiveSelf)
            {
                return;
            }
            foreach (Component c in go.mComponents.ToArray())
            {
                if (live)
                {
                    Activate(c);
                }
                else
                {
                    Deactivate(c, true);
                }
            }
            foreach (Transform child in go.transform.mChildren.ToArray())
            {
                WalkLive(child.gameObject, live, false);
            }
        }

        private static void RunPendingStarts()
        {
            Component[] pending = sPendingStart.ToArray();
            foreach (Component c in pending)
            {
                if (c.mDestroyed || c.mStartCalled)
                {
                    RemoveRef(sPendingStart, c);
                    continue;
                }
                if (!c.mGameObject.IsLive || !IsEnabled(c))
                {
                    continue;
                }
                c.mStartCalled = true;
                RemoveRef(sPendingStart, c);
                MethodInfo start = Message(c, "Start");
                if (start != null)
                {
                    IEnumerator routine = SafeInvoke(c, start, null) as IEnumerator;
                    if (routine != null && c is MonoBehaviour && c.mGameObject.IsLive)
                    {
                        StartCoroutine((MonoBehaviour)c, routine);
                    }
                }
            }
        }

        private static void CallOnLive(string message)
        {
            foreach (GameObject go in sObjects.ToArray())
            {
                if (!go.IsLive)
                {
                    continue;
                }
                foreach (Component c in go.mComponents.ToArray())
                {
                    if (c.mStartCalled && !c.mDestroyed && IsEnabled(c) && go.IsLive)
                    {
                        Call(c, message);
                    }
                }
            }
        }

        // Sends a message with an optional argument to every live component (application pause, focus, quit, level loaded).
        internal static void SendToAll(string message, object arg)
        {
            foreach (GameObject go in sObjects.ToArray())
            {
                if (!go.IsLive)
                {
                    continue;
                }
                foreach (Component c in go.mComponents.ToArray())
                {
                    if (c.mDestroyed || c is Transform)
                    {
                        continue;
                    }
                    MethodInfo m = MessageCache.FindMessage(c.GetType(), message, arg);
                    if (m != null)
                    {
                        SafeInvoke(c, m, m.GetParameters().Length == 0 ? null : new object[] { arg });
                    }
                }
            }
        }

        private static void Call(Component c, string message)
        {
            MethodInfo m = Message(c, message);
            if (m != null)
            {
                object result = SafeInvoke(c, m, null);
                IEnumerator routine = result as IEnumerator;
                if (routine != null && c is MonoBehaviour && c.mGameObject.IsLive)
                {
                    StartCoroutine((MonoBehaviour)c, routine);
                }
            }
        }

        // Calls a script method; an exception is logged and the frame goes on, as in the player.
        internal static object SafeInvoke(object target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        // Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine();
            co.mOwner = owner;
            co.mRoutine = routine;
            sCoroutines.Add(co);
            Advance(co);
            return co;
        }

        private static void Advance(Coroutine co)
        {
            bool moved;
            try
            {
                moved = co.mRoutine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                moved = false;
            }
            if (!moved || co.mDone)
            {
                co.mDone = true;
                return;
            }
            object y = co.mRoutine.Current;
            co.mWaitingOn = y;
            co.mYieldFrame = Time.frameCount;
            WaitForSeconds wait = y as WaitForSeconds;
            if (wait != null)
            {
                co.mWaitUntil = Time.time + wait.mSeconds;
            }
            IEnumerator nested = y as IEnumerator;
            if (nested != null)
            {
                co.mWaitingOn = StartCoroutine(co.mOwner, nested);
            }
        }

        private static bool IsReady(Coroutine co, bool endOfFrame)
        {
            object w = co.mWaitingOn;
            if (w is WaitForEndOfFrame)
            {
                return endOfFrame;
            }
            if (endOfFrame)
            {
                return false;
            }
            if (w is Coroutine)
            {
                return ((Coroutine)w).mDone;
            }
            if (w is AsyncOperation)
            {
                return ((AsyncOperation)w).isDone;
            }
            if (w is WWW)
            {
                return ((WWW)w).isDone;
            }
            if (Time.frameCount <= co.mYieldFrame)
            {
                return false;
            }
            if (w is WaitForSeconds)
            {
                return Time.time >= co.mWaitUntil;
            }
            return true;
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in sCoroutines.ToArray())
            {
                if (!co.mDone && (co.mOwner.mDestroyed || !co.mOwner.mGameObject.IsLive))
                {
                    co.mDone = true;
                }
                if (co.mDone)
                {
                    sCoroutines.Remove(co);
                    continue;
                }
                if (IsReady(co, endOfFrame))
                {
                    Advance(co);
                    if (co.mDone)
                    {
                        sCoroutines.Remove(co);
                    }
                }
            }
        }

        // The coroutines of a destroyed or deactivated behaviour end.
        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in sCoroutines)
            {
                if (ReferenceEquals(co.mOwner, owner))
                {
                    co.mDone = true;
                }
            }
        }

        // Destroy

        internal static void QueueDestroy(Object target, float delay)
        {
            if (target.mDestroyPending && delay <= 0f)
            {
                return;
            }
            target.mDestroyPending = true;
            DestroyEntry e = new DestroyEntry();
            e.mTarget = target;
            e.mTime = Time.time + delay;
            sDestroyQueue.Add(e);
        }

        private static void RunDestroyQueue()
        {
            foreach (DestroyEntry e in sDestroyQueue.ToArray())
            {
                if (Time.time < e.mTime)
                {
                    continue;
                }
                sDestroyQueue.Remove(e);
                if (!e.mTarget.mDestroyed)
                {
                    e.mTarget.DestroyNow();
                }
            }
        }

        internal static void DestroyGameObject(GameObject go)
        {
            if (go.mDestroyed)
            {
                return;
            }
            if (go.IsLive)
            {
                WalkLive(go, false, true);
            }
            Transform parent = go.transform.parent;
            if (parent != null)
            {
                RemoveRef(parent.mChildren, go.transform);
            }
            DestroyTree(go);
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.mChildren.ToArray())
            {
                DestroyTree(child.gameObject);
            }
            foreach (Component c in go.mComponents.ToArray())
            {
                FinishComponent(c);
            }
            go.mDestroyed = true;
            RemoveRef(sObjects, go);
        }

        private static void FinishComponent(Component c)
        {
            if (c.mAwakeCalled)
            {
                c.mAwakeCalled = false;
                Call(c, "OnDestroy");
            }
            c.mDestroyed = true;
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                StopCoroutines(mb);
            }
        }

        internal static void DestroyComponent(Component c)
        {
            if (c.mDestroyed)
            {
                return;
            }
            if (c is Transform)
            {
                Debug.LogError("Destroying the Transform component is not permitted; destroy the GameObject instead.");
                return;
            }
            Deactivate(c, true);
            FinishComponent(c);
            if (c.mGameObject != null)
            {
                RemoveRef(c.mGameObject.mComponents, c);
            }
        }

        // Levels: a loaded level is a blank scene holding only an empty object named "<level>_Root".

        internal static AsyncOperation QueueLevelLoad(string name, bool additive, bool async)
        {
            LevelLoad load = new LevelLoad();
            load.mName = name;
            load.mAdditive = additive;
            load.mOperation = async ? new AsyncOperation() : null;
            // A load asked for during a frame happens at that frame's end (async ones a frame later); one asked for
            // between frames happens in the next frame (async ones a frame after that).
            load.mFrame = Time.frameCount + (sInStep ? 0 : 1) + (async ? 1 : 0);
            sLevelLoads.Add(load);
            return load.mOperation;
        }

        private static void RunLevelLoads()
        {
            foreach (LevelLoad load in sLevelLoads.ToArray())
            {
                if (Time.frameCount < load.mFrame)
                {
                    continue;
                }
                if (load.mOperation != null && !load.mOperation.allowSceneActivation)
                {
                    load.mOperation.mProgress = 0.9f;
                    continue;
                }
                sLevelLoads.Remove(load);
                LoadLevelNow(load.mName, load.mAdditive);
                if (load.mOperation != null)
                {
                    load.mOperation.Complete();
                }
            }
        }

        internal static void LoadLevelNow(string name, bool additive)
        {
            // The number sent with OnLevelWasLoaded is the order in which each level name was
            // first loaded since the last Reset (0 for the first), not the level's build-settings
            // index as in Unity.
            int index = sLevelNames.IndexOf(name);
            if (index < 0)
            {
                sLevelNames.Add(name);
                index = sLevelNames.Count - 1;
            }
            if (!additive)
            {
                foreach (GameObject go in SceneGameObjects())
                {
                    // Objects marked DontDestroyOnLoad, or DontSave by their hide flags, outlive the level.
                    if (go.transform.parent == null && !go.mDontDestroyOnLoad && (go.hideFlags & HideFlags.DontSave) == 0 && !go.mDestroyed)
                    {
                        go.DestroyNow();
                    }
                }
                Application.SetLoadedLevel(name);
            }
            new GameObject(name + "_Root");
            if (!additive)
            {
                SendToAll("OnLevelWasLoaded", index);
            }
        }
    }

    // Finds script methods by name (any visibility, declared on the type or a base type), cached.
    internal static class MessageCache
    {
        private static readonly Dictionary<(Type, string, Type), MethodInfo> sCache = new Dictionary<(Type, string, Type), MethodInfo>();

        internal static MethodInfo FindMessage(Type type, string name, object arg)
        {
            Type argType = arg == null ? null : arg.GetType();
            (Type, string, Type) key = (type, name, argType);
            MethodInfo found;
            if (sCache.TryGetValue(key, out found))
            {
                return found;
            }
            found = Search(type, name, argType);
            sCache[key] = found;
            return found;
        }

        private static MethodInfo Search(Type type, string name, Type argType)
        {
            MethodInfo fallback = null;
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition)
                    {
                        continue;
                    }
                    ParameterInfo[] ps = m.GetParameters();
                    if (argType == null)
                    {
                        if (ps.Length == 0)
                        {
                            return m;
                        }
                        if (ps.Length == 1 && !ps[0].ParameterType.IsValueType && fallback == null)
                        {
                            fallback = m;
                        }
                    }
                    else
                    {
                        if (ps.Length == 1 && ps[0].ParameterType.IsAssignableFrom(argType))
                        {
                            return m;
                        }
                        if (ps.Length == 0 && fallback == null)
                        {
                            fallback = m;
                        }
                    }
                }
                if (fallback != null)
                {
                    return fallback;
                }
            }
            return null;
        }
    }

    // Resolves type names written in prefab descriptions and AddComponent(string) across the loaded assemblies.
    internal static class TypeFinder
    {
        private static readonly Dictionary<string, Type> sCache = new Dictionary<string, Type>();

        internal static Type Find(string name)
        {
            Type found;
            if (sCache.TryGetValue(name, out found))
            {
                return found;
            }
            found = Search(name);
            if (found == null)
            {
                try
                {
                    Assembly.Load("Game");
                }
                catch (Exception)
                {
                }
                found = Search(name);
            }
            if (found != null)
            {
                sCache[name] = found;
            }
            return found;
        }

        private static Type Search(string name)
        {
            Type best = null;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                string an = a.GetName().Name;
                bool ours = an == "Game" || an == "Stubs";
                Type t = a.GetType(name, false);
                if (t == null && ours)
                {
                    foreach (Type candidate in SafeTypes(a))
                    {
                        if (candidate.Name == name)
                        {
                            t = candidate;
                            break;
                        }
                    }
                }
                if (t != null && (ours || best == null))
                {
                    best = t;
                    if (an == "Game")
                    {
                        return t;
                    }
                }
            }
            return best;
        }

        private static Type[] SafeTypes(Assembly a)
        {
            try
            {
                return a.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return Array.FindAll(e.Types, t => t != null);
            }
        }
    }
}
