// Stand-in for the Unity engine's runtime, written for this project (not Unity's code): the
// frame loop with its messages and coroutines, scene loading, Instantiate and Destroy, and the
// static Time, Input, Application, Screen, Debug and Resources classes the game's scripts call.
// Engine is the host's side: the player program registers scene builders and placeholders,
// feeds input and runs frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Engine
    {
        static long nextId;
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<KeyValuePair<float, Object>> destroyQueue = new List<KeyValuePair<float, Object>>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static string pendingScene;

        /// <summary>True while a scene builder runs: objects made then enter the scene when it ends.</summary>
        public static bool Building { get; private set; }

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; private set; }

        internal static long NextId()
        {
            return ++nextId;
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
            go.entered = !Building;
        }

        /// <summary>Objects in the scene (or kept across scenes), in the order they were made.</summary>
        public static IEnumerable<GameObject> LiveObjects()
        {
            return objects.Where(IsLive).ToList();
        }

        static bool IsLive(GameObject go)
        {
            return !go.destroyed && go.entered && !go.transform.root.gameObject.isPrefab;
        }

        public static void AddScene(string name, Action build)
        {
            scenes[name] = build;
        }

        public static void AddResource(string path, Object asset)
        {
            resources[path] = asset;
        }

        /// <summary>Keeps an object out of the scene: it gets no messages, Instantiate copies it in.</summary>
        public static T MakePrefab<T>(T obj) where T : Object
        {
            GameObject go = obj as GameObject ?? (obj as Component).gameObject;
            go.isPrefab = true;
            return obj;
        }

        /// <summary>Forgets every object and all engine state, then loads the first scene.</summary>
        public static void Boot(string firstScene)
        {
            foreach (GameObject go in objects)
                go.destroyed = true;
            objects.Clear();
            destroyQueue.Clear();
            pendingScene = null;
            QuitRequested = false;
            Time.Reset();
            Input.Reset();
            Random.InitState(Environment.TickCount);
            Load(firstScene);
        }

        internal static void RequestLoad(string name)
        {
            pendingScene = name;
        }

        internal static void Quit()
        {
            QuitRequested = true;
        }

        static void Load(string name)
        {
            if (!scenes.ContainsKey(name))
            {
                Debug.LogError("Scene not found: " + name);
                return;
            }
            foreach (GameObject go in objects.ToList())
            {
                if (!go.destroyed && go.transform.parent == null && !go.persistent)
                    DestroyNow(go);
            }
            Application.loadedLevelName = name;
            Time.timeSinceLevelLoad = 0f;
            int first = objects.Count;
            Building = true;
            try
            {
                scenes[name]();
            }
            finally
            {
                Building = false;
            }
            foreach (GameObject go in objects.Skip(first).ToList())
            {
                go.entered = true;
                if (IsLive(go))
                    Enter(go);
            }
        }

        // Awake, then OnEnable, for each behaviour of an object that has just entered the scene.
        static void Enter(GameObject go)
        {
            foreach (Component c in go.components.ToList())
                Enter(c);
        }

        static void Enter(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb == null || mb.destroyed || !mb.gameObject.activeInHierarchy)
                return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
            if (mb.enabled && !mb.destroyed)
                Call(mb, "OnEnable");
        }

        internal static void ComponentAdded(Component c)
        {
            if (!Building && IsLive(c.gameObject))
                Enter(c);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            var mb = b as MonoBehaviour;
            if (mb == null || !IsLive(mb.gameObject) || !mb.gameObject.activeInHierarchy)
                return;
            if (mb.enabled)
                Enter(mb);
            else if (mb.awoken)
                Call(mb, "OnDisable");
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            if (!IsLive(go) || go.activeInHierarchy == wasActive)
                return;
            foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true))
            {
                if (go.activeInHierarchy)
                {
                    Enter(mb);
                }
                else
                {
                    mb.StopAllCoroutines();
                    if (mb.awoken && mb.enabled)
                        Call(mb, "OnDisable");
                }
            }
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.FullName + "." + name;
            MethodInfo m;
            if (!methods.TryGetValue(key, out m))
            {
                for (Type t = type; t != null && m == null; t = t.BaseType)
                {
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(mi => mi.Name == name && mi.GetParameters().Length <= 1);
                }
                methods[key] = m;
            }
            return m;
        }

        internal static void Call(Component target, string name, object arg = null)
        {
            MethodInfo m = FindMethod(target.GetType(), name);
            if (m == null)
                return;
            object result;
            try
            {
                result = m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                // As in the engine, a script's exception is logged and the frame goes on.
                Debug.LogError(e.InnerException);
                return;
            }
            var routine = result as IEnumerator;
            if (routine != null && target is MonoBehaviour)
                ((MonoBehaviour)target).StartCoroutine(routine);
        }

        /// <summary>Sends a message to every enabled behaviour of an active object.</summary>
        public static void SendMessage(GameObject go, string name, object arg)
        {
            if (!IsLive(go) || !go.activeInHierarchy)
                return;
            // A message that no behaviour handles is skipped silently here, whereas Unity's
            // default send option logs an error when there is no receiver.
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
            {
                if (mb.enabled && !mb.destroyed)
                    Call(mb, name, arg);
            }
        }

        static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToList())
            {
                if (!IsLive(go) || !go.activeInHierarchy)
                    continue;
                foreach (Component c in go.components)
                {
                    var mb = c as MonoBehaviour;
                    if (mb != null && mb.enabled && !mb.destroyed)
                        list.Add(mb);
                }
            }
            return list;
        }

        static bool Runs(MonoBehaviour mb)
        {
            return !mb.destroyed && mb.enabled && IsLive(mb.gameObject) && mb.gameObject.activeInHierarchy;
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in Behaviours())
            {
                if (!mb.started && Runs(mb))
                {
                    mb.started = true;
                    Call(mb, "Start");
                }
            }
        }

        static void Phase(string message)
        {
            foreach (MonoBehaviour mb in Behaviours())
            {
                if (Runs(mb) && mb.started)
                    Call(mb, message);
            }
        }

        /// <summary>One frame: FixedUpdate, physics contacts, Update, coroutines, LateUpdate,
        /// OnGUI, then the end of the frame (destroys, scene load, input and clock).</summary>
        public static void Frame()
        {
            Time.frameCount++;
            RunStarts();
            // FixedUpdate runs exactly once per frame here, with the same 0.02-second step as
            // Update, whereas Unity runs it zero or several times a frame to keep pace with real
            // time.
            Phase("FixedUpdate");
            PhysicsStep();
            RunStarts();
            Phase("Update");
            foreach (GameObject go in objects.ToList())
            {
                if (!IsLive(go) || !go.activeInHierarchy)
                    continue;
                foreach (Component c in go.components.ToList())
                {
                    if (!c.destroyed && (!(c is Behaviour) || ((Behaviour)c).enabled))
                        c.EngineTick();
                }
            }
            StepCoroutines();
            Phase("LateUpdate");
            BeginGUI();
            // OnGUI is called once per frame here, whereas Unity calls it several times a frame,
            // once for each GUI event such as layout and repaint.
            Phase("OnGUI");
            EndOfFrame();
        }

        static partial void PhysicsStep();

        static partial void BeginGUI();

        static void StepCoroutines()
        {
            foreach (GameObject go in objects.ToList())
            {
                if (!IsLive(go) || !go.activeInHierarchy)
                    continue;
                foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
                {
                    foreach (Coroutine co in mb.coroutines.ToList())
                    {
                        if (mb.destroyed || co.done || co.steppedFrame == Time.frameCount)
                            continue;
                        if (co.waitFor != null && !co.waitFor.done)
                            continue;
                        if (Time.time < co.waitUntil)
                            continue;
                        Step(co);
                    }
                    mb.coroutines.RemoveAll(c => c.done);
                }
            }
        }

        internal static void Step(Coroutine co)
        {
            co.steppedFrame = Time.frameCount;
            co.waitFor = null;
            co.waitUntil = 0f;
            bool more;
            try
            {
                more = co.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                more = false;
            }
            if (!more)
            {
                co.done = true;
                return;
            }
            object current = co.routine.Current;
            // Only WaitForSeconds and a nested Coroutine make a coroutine wait here, and any other
            // yielded value resumes it on the next frame, whereas Unity gives instructions such as
            // WaitForFixedUpdate and WaitForEndOfFrame their own timing.
            if (current is WaitForSeconds)
                co.waitUntil = Time.time + ((WaitForSeconds)current).seconds;
            else if (current is Coroutine)
                co.waitFor = (Coroutine)current;
        }

        // Objects destroyed while a scene loads (duplicates of kept objects) go before they start.
        static void EndOfFrame()
        {
            DestroyDue();
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                Load(name);
                DestroyDue();
            }
            Input.EndFrame();
            Time.Advance();
        }

        static void DestroyDue()
        {
            foreach (var pair in destroyQueue.ToList())
            {
                if (pair.Key <= Time.time)
                {
                    destroyQueue.Remove(pair);
                    DestroyNow(pair.Value);
                }
            }
        }

        internal static void Destroy(Object obj, float delay)
        {
            if (!ReferenceEquals(obj, null))
                destroyQueue.Add(new KeyValuePair<float, Object>(Time.time + delay, obj));
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
                return;
            var go = obj as GameObject;
            if (go != null)
            {
                foreach (Transform child in go.transform.children.ToList())
                    DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToList())
                    DestroyNow(c);
                go.destroyed = true;
                if (go.transform.parent != null)
                    go.transform.parent.children.Remove(go.transform);
                objects.Remove(go);
                return;
            }
            var comp = (Component)obj;
            var mb = comp as MonoBehaviour;
            if (mb != null && IsLive(mb.gameObject) && mb.awoken)
            {
                if (mb.enabled && mb.gameObject.activeInHierarchy)
                    Call(mb, "OnDisable");
                Call(mb, "OnDestroy");
                mb.StopAllCoroutines();
            }
            comp.destroyed = true;
            if (!(comp is Transform))
                comp.gameObject.components.Remove(comp);
        }

        /// <summary>Copies a GameObject with its children, components and field values;
        /// references into the copied hierarchy point at the copies.</summary>
        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            var sourceGo = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyHierarchy(sourceGo, null, map);
            foreach (var pair in map.ToList())
            {
                var src = pair.Key as Component;
                if (src != null && !(src is Transform))
                    CopyFields(src, (Component)pair.Value, map);
            }
            copy.transform.lp = position ?? sourceGo.transform.position;
            copy.transform.lr = rotation ?? sourceGo.transform.rotation;
            copy.name = sourceGo.name + "(Clone)";
            if (!Building)
            {
                foreach (GameObject go in map.Values.OfType<GameObject>().OrderBy(g => g.id).ToList())
                    Enter(go);
            }
            return original is GameObject ? (Object)copy : map[original];
        }

        static GameObject CopyHierarchy(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name);
            go.layer = src.layer;
            go.tag = src.tag;
            if (!src.activeSelf)
                go.SetActive(false);
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.SetParent(parent, false);
            go.transform.lp = src.transform.lp;
            go.transform.lr = src.transform.lr;
            go.transform.ls = src.transform.ls;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed)
                    continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.go = go;
                go.components.Add(nc);
                map[c] = nc;
            }
            foreach (Transform child in src.transform.children)
                CopyHierarchy(child.gameObject, go.transform, map);
            return go;
        }

        // Engine components keep all their state; game scripts copy what Unity would save: their
        // public fields.
        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            bool engineType = src.GetType().Assembly == typeof(Engine).Assembly;
            for (Type t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component) && t != null; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Game scripts copy only their public fields here, so private fields marked
                    // SerializeField are lost and public fields marked NonSerialized are copied,
                    // the opposite of what Unity does with both.
                    if (!engineType && !f.IsPublic)
                        continue;
                    f.SetValue(dst, Remap(f.GetValue(src), map));
                }
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            var obj = value as Object;
            if (!ReferenceEquals(obj, null))
            {
                Object mapped;
                return map.TryGetValue(obj, out mapped) ? mapped : obj;
            }
            var array = value as Array;
            if (array != null && !array.GetType().GetElementType().IsValueType)
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                    copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            var list = value as IList;
            if (list != null && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                    copy.Add(Remap(item, map));
                return copy;
            }
            return value;
        }
    }

    public static class Time
    {
        /// <summary>
        /// This is fixed at 0.02 here, whereas in Unity 0.02 is only the default and scripts can
        /// assign a new value.
        /// </summary>
        public static readonly float fixedDeltaTime = 0.02f;

        public static float deltaTime
        {
            // Every frame lasts exactly 0.02 seconds here, so deltaTime never varies, whereas
            // Unity reports the real duration of the last frame.
            get { return fixedDeltaTime; }
        }

        public static float time { get; private set; }
        public static float timeSinceLevelLoad { get; internal set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; internal set; }

        internal static void Reset()
        {
            time = timeSinceLevelLoad = realtimeSinceStartup = 0f;
            frameCount = 0;
        }

        internal static void Advance()
        {
            time += deltaTime;
            timeSinceLevelLoad += deltaTime;
            // This counts simulated frames at 0.02 seconds each here, whereas Unity measures real
            // wall-clock time since startup.
            realtimeSinceStartup += deltaTime;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is always 800 by 480 here, whatever the window, whereas Unity reports the
        /// actual resolution.
        /// </summary>
        public static int width
        {
            get { return 800; }
        }

        public static int height
        {
            get { return 480; }
        }
    }

    public static class Application
    {
        public static string loadedLevelName { get; internal set; }

        /// <summary>The folder named by the BIKE_DATA_PATH environment variable, else BikeGame
        /// under the user's local application data.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("BIKE_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BikeGame");
                return path;
            }
        }

        public static void LoadLevel(string name)
        {
            Engine.RequestLoad(name);
        }

        public static void Quit()
        {
            // Only raises the flag that the host reads, whereas Unity closes the running player.
            Engine.Quit();
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("ERROR: " + message);
        }

        /// <summary>
        /// The body is empty here, so nothing is drawn, whereas Unity draws the ray as a line in
        /// the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir)
        {
        }
    }

    public static class Resources
    {
        public static Object Load(string path)
        {
            Object asset;
            return Engine.resources.TryGetValue(path, out asset) ? asset : null;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path) as T;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            return Engine.resources.Where(r => r.Key.StartsWith(path + "/")).OrderBy(r => r.Key)
                .Select(r => r.Value).OfType<T>().ToArray();
        }
    }

    public static class Input
    {
        static Vector3 mouse;
        static bool held, down, up;
        static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static Touch[] touchArray = new Touch[0];
        static float scroll;

        internal static void Reset()
        {
            held = down = up = false;
            keysHeld.Clear();
            keysDown.Clear();
            touchArray = new Touch[0];
            scroll = 0f;
        }

        internal static void EndFrame()
        {
            down = up = false;
            keysDown.Clear();
            scroll = 0f;
        }

        /// <summary>Host: the mouse goes down (or moves, when already down) at a screen point.</summary>
        public static void HostMouse(float x, float y, bool press)
        {
            mouse = new Vector3(x, y, 0f);
            if (press && !held)
            {
                held = true;
                down = true;
            }
        }

        public static void HostMouseRelease()
        {
            if (held)
            {
                held = false;
                up = true;
            }
        }

        public static void HostKey(KeyCode key, bool press)
        {
            if (press && keysHeld.Add(key))
                keysDown.Add(key);
            else if (!press)
                keysHeld.Remove(key);
        }

        public static void HostTouches(Touch[] touches)
        {
            touchArray = touches;
        }

        public static void HostScroll(float delta)
        {
            scroll = delta;
        }

        public static bool mousePresent
        {
            // This is always true here, whereas Unity reports whether a mouse device is actually
            // connected.
            get { return true; }
        }

        public static Vector3 mousePosition
        {
            get { return mouse; }
        }

        /// <summary>
        /// Only button 0 is tracked, so buttons 1 and 2 always read false here, unlike Unity, which
        /// reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && down;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && up;
        }

        public static int touchCount
        {
            get { return touchArray.Length; }
        }

        public static Touch[] touches
        {
            get { return (Touch[])touchArray.Clone(); }
        }

        public static Touch GetTouch(int index)
        {
            return touchArray[index];
        }

        public static bool GetKey(KeyCode key)
        {
            return keysHeld.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keysDown.Contains(key);
        }

        public static float GetAxis(string axisName)
        {
            // Every axis other than the scroll wheel reads 0 here, whereas Unity reads axes such
            // as Horizontal from its input settings and throws for names that are not set up.
            return axisName == "Mouse ScrollWheel" ? scroll : 0f;
        }
    }
}
