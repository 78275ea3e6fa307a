// Stand-in for the Unity engine: the player loop (frames, messages, deferred destroys, scene switch) and the host's handle on it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// What a host (the Player, the tests) uses to drive the engine: Reset, Step, input, and a view of the scene.
    /// </summary>
    public static class EngineHost
    {
        public const float FrameTime = 1f / 30f;

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<KeyValuePair<Object, double>> destroyQueue = new List<KeyValuePair<Object, double>>();
        static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();
        static readonly Assembly engine = typeof(Object).Assembly;
        internal static int frameCount;
        internal static double now;
        internal static string pendingScene;
        internal static AsyncOperation pendingOp;
        internal static bool touching, wasTouching, touchDown, touchUp;
        internal static Vector3 pointer;

        /// <summary>Name of the scene loaded last (null before the first load).</summary>
        public static string ActiveScene { get; internal set; }
        /// <summary>Exceptions thrown by script code (messages, coroutines), as "where: message"; cleared by Reset.</summary>
        public static readonly List<string> Errors = new List<string>();

        /// <summary>Wipes every object, coroutine, input, the clock, the random numbers and the launch link, for a fresh run.</summary>
        public static void Reset()
        {
            foreach (GameObject g in objects) { g.destroyed = true; foreach (Component c in g.components) c.destroyed = true; }
            objects.Clear();
            destroyQueue.Clear();
            AwaitRequests();
            Coroutines.all.Clear();
            Physics2D.contacts.Clear();
            Resources.cache.Clear();
            frameCount = 0; now = 0;
            // The seed is fixed at 0, so every run draws the same numbers; Unity seeds randomly at
            // start.
            Random.rng = new System.Random(0);
            AndroidJavaObject.Link = null;
            pendingScene = null; pendingOp = null; ActiveScene = null;
            touching = wasTouching = touchDown = touchUp = false;
            pointer = Vector3.zero;
            GUI.pressedButton = null;
            Errors.Clear();
        }

        /// <summary>One frame: Starts, FixedUpdate, bodies moved, Update, coroutines, physics contacts, LateUpdate, OnGUI, destroys, scene switch.</summary>
        public static void Step()
        {
            // Blocks until the last frame's WWW requests and thread work end (up to 30 s each), so
            // a request started in one frame has finished by the next unless it outlasts the wait;
            // Unity's frames never wait for them.
            AwaitRequests();
            inFrame.Value = FrameMark;
            frameCount++;
            // The clock moves by a fixed FrameTime each frame, whatever the real time, unlike
            // Unity's measured time: after 30 steps, now is 1.0.
            now = frameCount * (double)FrameTime;
            touchDown = touching && !wasTouching;
            touchUp = !touching && wasTouching;
            wasTouching = touching;
            if (touchDown) MouseDown();
            foreach (MonoBehaviour mb in Behaviours())
                if (!mb.started && Runs(mb)) { mb.started = true; Call(mb, "Start", null, false); }
            // FixedUpdate runs exactly once per frame, where Unity runs it zero or more times per
            // frame on its own fixed timestep.
            Broadcast("FixedUpdate");
            Physics2D.Move(FrameTime);
            Broadcast("Update");
            Coroutines.Tick();
            // Contact messages come after Update and coroutines; Unity sends them in the fixed
            // step, before Update.
            Physics2D.Contacts();
            Broadcast("LateUpdate");
            // OnGUI runs once per frame; Unity may call it several times per frame, once per GUI
            // event.
            CallOnGUI();
            ProcessDestroys();
            if (pendingScene != null && (pendingOp == null || pendingOp.allowSceneActivation)) SwitchScene();
            inFrame.Value = null;
        }

        public static void Step(int frames) { for (int i = 0; i < frames; i++) Step(); }
        /// <summary>Runs frames until the given seconds of game time have passed.</summary>
        public static void StepSeconds(float seconds) { Step((int)Math.Ceiling(seconds / FrameTime - 1e-4)); }

        /// <summary>Touch input in screen pixels (0,0 = bottom left of the 640x1136 screen).</summary>
        public static void Touch(float x, float y) { pointer = new Vector3(x, y, 0f); touching = true; }
        public static void Move(float x, float y) { pointer = new Vector3(x, y, 0f); }
        public static void Release() { touching = false; }

        /// <summary>Every live GameObject (active or not), in creation order.</summary>
        public static IList<GameObject> AllGameObjects() { return objects.ToArray(); }
        public static string PathOf(GameObject go)
        {
            string path = go.name;
            for (Transform t = go.transform.parentT; t != null; t = t.parentT) path = t.gameObject.name + "/" + path;
            return path;
        }

        /// <summary>Calls OnGUI of every running behaviour once; GUI.drawnLabels/drawnButtons then hold what they drew.</summary>
        public static void CallOnGUI()
        {
            GUI.drawnLabels.Clear();
            GUI.drawnButtons.Clear();
            Broadcast("OnGUI");
        }

        // ---- network requests and the scripts' threads: each one started before a frame has ended when the next frame begins, so runs repeat ----
        static readonly List<System.Threading.Tasks.Task> requests = new List<System.Threading.Tasks.Task>();

        /// <summary>WWW hands its running request here; Step waits for it (up to 30 s of real time) before the next frame.</summary>
        internal static void Track(System.Threading.Tasks.Task request) { lock (requests) requests.Add(request); }

        static void AwaitRequests()
        {
            System.Threading.Tasks.Task[] pending;
            lock (requests) { pending = requests.ToArray(); requests.Clear(); }
            if (pending.Length > 0) System.Threading.Tasks.Task.WaitAll(pending, TimeSpan.FromSeconds(30));
            System.Threading.SpinWait.SpinUntil(() => System.Threading.Volatile.Read(ref frameWork) == 0, TimeSpan.FromSeconds(30));
        }

        // Work the scripts start in a frame on other threads (LocalFileManage's file reads) carries the frame's execution
        // context: frameWork counts what of it is running now, and the next frame waits (up to 30 s) until none is.
        static readonly object FrameMark = new object();
        static readonly System.Threading.AsyncLocal<object> inFrame = new System.Threading.AsyncLocal<object>(a =>
        {
            if (!a.ThreadContextChanged || (a.PreviousValue == null) == (a.CurrentValue == null)) return;
            System.Threading.Interlocked.Add(ref frameWork, a.CurrentValue != null ? 1 : -1);
        });
        static int frameWork;

        // ---- scene bookkeeping ----
        internal static IEnumerable<GameObject> LiveObjects() { return objects.ToArray(); }

        internal static void Register(GameObject go)
        {
            if (go.live || go.asset) return;
            go.live = true;
            objects.Add(go);
            foreach (Transform c in go.transform.children) Register(c.gameObject);
        }

        internal static object NewComponent(Type t) { return Activator.CreateInstance(t, true); }
        internal static object MemberwiseCopy(object o)
        {
            return typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, null);
        }

        internal static bool IsProjectType(Type t) { return typeof(MonoBehaviour).IsAssignableFrom(t) && t.Assembly != engine; }

        /// <summary>A component of this type in the scene (active first); for a project type, makes one when there is none.</summary>
        internal static Object FindOfType(Type type, bool create)
        {
            Component inactive = null;
            foreach (GameObject g in objects)
                foreach (Component c in g.components)
                    if (type.IsInstanceOfType(c) && !c.destroyed)
                    {
                        if (g.activeInHierarchy) return c;
                        inactive = inactive ?? c;
                    }
            // Unity's FindObjectOfType skips inactive objects by default; here an inactive match
            // is returned when no active one exists, and a project type may even be created.
            if (inactive != null) return inactive;
            if (type == typeof(GameObject)) return objects.FirstOrDefault(g => g.activeInHierarchy);
            if (!create || !IsProjectType(type) || type.IsAbstract) return null;
            return NewPlaceholder(type.Name, null).AddComponent(type);
        }

        internal static GameObject FindByPath(string path, bool activeOnly)
        {
            string[] parts = path.TrimStart('/').Split('/');
            foreach (GameObject g in objects)
            {
                if (g.name != parts[parts.Length - 1] || (activeOnly && !g.activeInHierarchy)) continue;
                Transform t = g.transform;
                bool match = true;
                for (int i = parts.Length - 2; i >= 0 && match; i--)
                {
                    t = t.parentT;
                    match = t != null && t.gameObject.name == parts[i];
                }
                if (match && (!path.StartsWith("/") || t.parentT == null)) return g;
            }
            return null;
        }

        /// <summary>A blank scene object standing for one the scene file would have held.</summary>
        internal static GameObject NewPlaceholder(string name, Transform parent)
        {
            var go = new GameObject(name, true);
            go.placeholder = true;
            go.MakeRectTransform(); // scene content is mostly UI; a RectTransform serves sprites as well
            if (parent != null)
            {
                if (parent.gameObject.asset) go.asset = true;
                go.prefab = parent.gameObject.prefab;
                go.transform.parentT = parent;
                parent.children.Add(go.transform);
            }
            if (!go.asset && (parent == null || parent.gameObject.live)) Register(go);
            if (name == "Main Camera")
            {
                go.tag = "MainCamera";
                go.AddComponent<Camera>().orthographic = true;
                go.transform.position = new Vector3(0f, 0f, -10f);
            }
            return go;
        }

        internal static GameObject PlaceholderAt(string path)
        {
            string[] parts = path.TrimStart('/').Split('/');
            GameObject root = objects.FirstOrDefault(g => g.transform.parentT == null && g.name == parts[0] && g.placeholder);
            if (root == null) root = NewPlaceholder(parts[0], null);
            return parts.Length == 1 ? root : root.transform.Find(string.Join("/", parts.Skip(1))).gameObject;
        }

        // ---- editor-wired references ----
        static bool Serialized(FieldInfo f)
        {
            return !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));
        }

        /// <summary>Fills the null inspector fields of a new project component with blank placeholders.</summary>
        internal static void FillFields(Component c)
        {
            for (Type k = c.GetType(); k != null && k.Assembly != engine; k = k.BaseType)
                foreach (FieldInfo f in k.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (!Serialized(f) || f.GetValue(c) != null) continue;
                    object v = Placeholder(f.FieldType, f.Name, c);
                    if (v != null) f.SetValue(c, v);
                }
        }

        static object Placeholder(Type ft, string name, Component owner)
        {
            Transform parent = owner.transform;
            // The touch collider of a behaviour that takes OnMouseDown sits on its own object and covers the screen.
            if (typeof(Collider2D).IsAssignableFrom(ft) && FindMessage(owner.GetType(), "OnMouseDown") != null)
            {
                Component col = owner.gameObject.AddComponent(ft == typeof(Collider2D) ? typeof(BoxCollider2D) : ft);
                if (col is BoxCollider2D box) box.size = new Vector2(10000f, 10000f);
                return col;
            }
            if (ft.IsArray) return Array.CreateInstance(ft.GetElementType(), 0);
            if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(ft);
            if (!typeof(Object).IsAssignableFrom(ft) || ft.IsAbstract || ft == typeof(Object)) return null;
            // Unity leaves an unassigned GameObject or component reference null; here a blank
            // child object, with the component added, fills it instead.
            if (ft == typeof(GameObject)) return NewPlaceholder(name, parent);
            if (typeof(Component).IsAssignableFrom(ft))
            {
                if (ft == typeof(Component) || ft == typeof(Behaviour) || ft == typeof(MonoBehaviour)) return null;
                if (ft.IsInstanceOfType(owner)) return null; // a field of the owner's own type (a link to a peer) stays unwired
                if ((owner.gameObject.prefab || owner.gameObject.asset) && ActiveScene != null && ft == SceneType(ActiveScene)) return null; // a prefab cannot hold the scene's manager: the script sets it after Instantiate
                if (IsProjectType(ft) && !owner.gameObject.prefab && !owner.gameObject.asset && FindOfType(ft, false) is Component one) return one;
                GameObject go = NewPlaceholder(name, parent);
                return go.AddComponent(ft);
            }
            if (ft.GetConstructor(Type.EmptyTypes) == null) return null;
            var asset = (Object)Activator.CreateInstance(ft);
            asset.name = name;
            return asset;
        }

        /// <summary>Instantiate: copies the serialized state of a component, remapping references inside the copy.</summary>
        internal static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            for (Type k = src.GetType(); k != typeof(Component); k = k.BaseType)
                foreach (FieldInfo f in k.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (k.Assembly == engine ? f.IsDefined(typeof(NonSerializedAttribute), false) : !Serialized(f)) continue;
                    f.SetValue(dst, Remap(f.GetValue(src), map));
                }
        }

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o) { Object m; return map.TryGetValue(o, out m) ? m : o; }
            // A fresh, empty event is made, so persistent listeners are lost, whereas Unity's
            // Instantiate copies them.
            if (v is UnityEngine.Events.UnityEventBase) return Activator.CreateInstance(v.GetType());
            if (v is Array a)
            {
                var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(Remap(a.GetValue(i), map), i);
                return na;
            }
            if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(v.GetType());
                foreach (object e in list) nl.Add(Remap(e, map));
                return nl;
            }
            return v;
        }

        // ---- messages ----
        internal static MethodInfo FindMessage(Type t, string name)
        {
            string key = t.FullName + "." + name;
            MethodInfo m;
            if (messages.TryGetValue(key, out m)) return m;
            for (Type k = t; k != null && k.Assembly != engine && m == null; k = k.BaseType)
                m = k.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition);
            messages[key] = m;
            return m;
        }

        /// <summary>Calls a message method by name (any access); an IEnumerator result runs as a coroutine.</summary>
        internal static bool Call(MonoBehaviour mb, string name, object arg, bool withArg)
        {
            MethodInfo m = FindMessage(mb.GetType(), name);
            if (m == null) return false;
            try
            {
                object r = m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { arg } : null);
                if (r is IEnumerator e) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Report(mb.GetType().Name + "." + name, e.InnerException); }
            return true;
        }

        internal static void Report(string where, Exception e)
        {
            Errors.Add(where + ": " + e.GetType().Name + ": " + e.Message);
            Console.WriteLine("Exception in " + where + ": " + e);
        }

        static bool Runs(MonoBehaviour mb) { return !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy; }

        static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject g in objects)
                if (g.activeInHierarchy) list.AddRange(g.components.OfType<MonoBehaviour>());
            return list;
        }

        static void Broadcast(string message)
        {
            foreach (MonoBehaviour mb in Behaviours())
                if (mb.started && Runs(mb)) Call(mb, message, null, false);
        }

        internal static void Awaken(Component c)
        {
            if (c.awoken) return;
            c.awoken = true;
            if (!(c is MonoBehaviour mb)) return;
            Call(mb, "Awake", null, false);
            if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable", null, false);
        }

        /// <summary>After SetActive/SetParent/Instantiate: Awake/OnEnable or OnDisable down the part of the tree that changed.</summary>
        internal static void ActivationChanged(GameObject go, bool before)
        {
            bool after = go.activeInHierarchy;
            if (before != after) Propagate(go, after, true);
        }

        static void Propagate(GameObject go, bool on, bool top)
        {
            if (!top && !go.selfActive) return;
            foreach (Component c in go.components.ToArray())
            {
                if (c.destroyed || go.activeInHierarchy != on) continue;
                if (on)
                {
                    if (!c.awoken) Awaken(c);
                    else if (c is MonoBehaviour mb && mb.enabled) Call(mb, "OnEnable", null, false);
                }
                else if (c is MonoBehaviour mb)
                {
                    if (mb.enabled && mb.awoken) Call(mb, "OnDisable", null, false);
                    Coroutines.StopAll(mb);
                }
            }
            foreach (Transform t in go.transform.children.ToArray()) Propagate(t.gameObject, on, false);
        }

        // ---- destroy ----
        internal static void QueueDestroy(Object obj, float t)
        {
            if ((object)obj != null) destroyQueue.Add(new KeyValuePair<Object, double>(obj, now + t));
        }

        static void ProcessDestroys()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                var due = destroyQueue.Where(p => p.Value <= now + 1e-6).ToList();
                if (due.Count == 0) return;
                destroyQueue.RemoveAll(p => p.Value <= now + 1e-6);
                foreach (var p in due) DestroyNow(p.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.destroyed) return;
            // Destroying a Transform removes its whole GameObject, whereas Unity refuses to
            // destroy a Transform.
            if (obj is Transform tr) obj = tr.gameObject;
            if (obj is GameObject go)
            {
                var tree = go.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).ToList();
                var active = tree.Select(g => g.activeInHierarchy).ToList();
                for (int i = 0; i < tree.Count; i++)
                    foreach (Component c in tree[i].components.ToArray()) Dispose(c, active[i]);
                go.transform.parentT?.children.Remove(go.transform);
                go.transform.parentT = null;
                foreach (GameObject g in tree) { g.destroyed = true; objects.Remove(g); }
            }
            else if (obj is Component comp)
            {
                Dispose(comp, comp.gameObject.activeInHierarchy);
                comp.gameObject.components.Remove(comp);
            }
            else obj.destroyed = true;
        }

        static void Dispose(Component c, bool active)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb && mb.awoken)
            {
                if (active && mb.enabled) Call(mb, "OnDisable", null, false);
                Call(mb, "OnDestroy", null, false);
                Coroutines.StopAll(mb);
            }
            c.destroyed = true;
        }

        // ---- scenes ----
        static readonly Dictionary<string, Type> sceneTypes = new Dictionary<string, Type>();

        static Type SceneType(string name)
        {
            Type t;
            if (sceneTypes.TryGetValue(name, out t)) return t;
            t = ProjectType(name + "Manage") ?? ProjectType(name);
            sceneTypes[name] = t;
            return t;
        }

        static List<Type> projectTypes;

        /// <summary>The project's MonoBehaviour type of that name, or null.</summary>
        internal static Type ProjectType(string name)
        {
            projectTypes = projectTypes ?? AppDomain.CurrentDomain.GetAssemblies().Where(a => a != engine && !a.IsDynamic)
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); } })
                .Where(x => typeof(MonoBehaviour).IsAssignableFrom(x) && !x.IsAbstract && !x.IsGenericTypeDefinition).ToList();
            return projectTypes.FirstOrDefault(x => x.Name == name);
        }

        static void SwitchScene()
        {
            string name = pendingScene;
            AsyncOperation op = pendingOp;
            pendingScene = null; pendingOp = null;
            foreach (GameObject g in objects.ToArray())
                if (!g.destroyed && g.transform.parentT == null && !g.keep) DestroyNow(g);
            ActiveScene = name;
            Type t = SceneType(name);
            // Unlike a Unity scene load, no scene file is read: the new scene is one placeholder
            // root carrying the project component named after the scene plus "Manage", or else the
            // scene name itself. For example, "Menu" gives MenuManage if that type exists.
            GameObject root = NewPlaceholder(t != null ? t.Name : name, null);
            if (t != null) root.AddComponent(t);
            // Progress jumps straight to 1 at the switch; Unity's stops at 0.9 while activation is
            // held back.
            if (op != null) { op.progress = 1f; op.isDone = true; }
        }

        // ---- touch ----
        static void MouseDown()
        {
            Vector3 world = Camera.main.ScreenToWorldPoint(pointer);
            // Only the collider that OverlapPoint returns at the touch point gets OnMouseDown;
            // Unity raycasts from the camera instead.
            Collider2D hit = Physics2D.OverlapPoint(world);
            if (hit == null) return;
            foreach (MonoBehaviour mb in hit.gameObject.components.OfType<MonoBehaviour>().ToArray())
                if (Runs(mb)) Call(mb, "OnMouseDown", null, false);
        }
    }
}
