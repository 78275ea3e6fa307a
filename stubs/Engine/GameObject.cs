// Stand-in for the Unity engine: GameObject, Component, Behaviour (object model and activation).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool selfActive = true;
        internal bool keep;          // DontDestroyOnLoad
        internal bool placeholder;   // stands for scene/prefab content: lookups on it create what they ask for
        internal bool asset;         // a prefab from Resources: not in the scene, gets no messages
        internal bool live;          // registered in the scene
        internal bool prefab;        // part of a prefab copy: its lookups make their own parts, never meet scene singletons

        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { EngineHost.Register(this); }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components) AddComponent(t);
        }
        internal GameObject(string name, bool bare)
        {
            this.name = name;
            new Transform().attach(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return selfActive; } }
        public bool activeInHierarchy
        {
            get { return live && !destroyed && selfActive && (transform.parentT == null || transform.parentT.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (selfActive == value) return;
            bool before = activeInHierarchy;
            selfActive = value;
            EngineHost.ActivationChanged(this, before);
        }

        public bool CompareTag(string tag) { return this.tag == tag; }

        internal void MakeRectTransform()
        {
            Transform old = transform;
            if (old is RectTransform) return;
            var rt = new RectTransform();
            rt.gameObject = this;
            rt.CopyPose(old);
            rt.parentT = old.parentT;
            rt.children.AddRange(old.children);
            foreach (Transform c in rt.children) c.parentT = rt;
            if (old.parentT != null) old.parentT.children[old.parentT.children.IndexOf(old)] = rt;
            components[0] = rt;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform)) MakeRectTransform();
                return transform;
            }
            foreach (var data in componentType.GetCustomAttributesData())
                if (data.AttributeType == typeof(RequireComponent))
                    foreach (var arg in data.ConstructorArguments)
                        if (arg.Value is Type req && GetComponent(req) == null) AddComponent(req);
            if (typeof(UnityEngine.EventSystems.UIBehaviour).IsAssignableFrom(componentType) || componentType == typeof(Canvas))
                MakeRectTransform();
            if (componentType == typeof(Canvas)) ((RectTransform)transform).sizeDelta = new Vector2(Screen.width, Screen.height);
            var c = (Component)EngineHost.NewComponent(componentType);
            c.attach(this);
            EngineHost.FillFields(c);
            if (activeInHierarchy) EngineHost.Awaken(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
            // When no component matches, a placeholder does not give null as Unity does: it
            // returns a scene object of a project type if EngineHost finds one, else adds the
            // component (a CircleCollider2D when Collider2D is asked for) and returns that.
            if (placeholder && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && type != typeof(MonoBehaviour))
            {
                if (!prefab && !asset && EngineHost.IsProjectType(type) && EngineHost.FindOfType(type, false) is Component one) return one;
                Component added = AddComponent(type == typeof(Collider2D) ? typeof(CircleCollider2D) : type); // a bare Collider2D cannot be added: the placeholder's is round
                if (prefab && !asset) EngineHost.Awaken(added); // the copy's part was awake since Instantiate, even if the copy is inactive now
                return added;
            }
            return null;
        }
        public Component GetComponent(string type)
        {
            foreach (Component c in components) if (c.GetType().Name == type) return c;
            Type t = placeholder ? EngineHost.ProjectType(type) : null; // a placeholder answers by name as GetComponent<T> does
            return t == null ? null : GetComponent(t);
        }
        public Component[] GetComponents(Type type) { return components.Where(type.IsInstanceOfType).ToArray(); }
        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>(false).FirstOrDefault(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(GameObject go, bool inactive, List<T> list)
        {
            // Only selfActive is tested, so objects under an inactive parent are still searched
            // when includeInactive is false; Unity skips every object that is not active in the
            // hierarchy.
            if (!inactive && !go.selfActive) return;
            list.AddRange(go.components.OfType<T>());
            foreach (Transform c in go.transform.children) Collect(c.gameObject, inactive, list);
        }
        public T GetComponentInParent<T>()
        {
            // No activity test is made, so components on inactive objects are found too; Unity's
            // GetComponentInParent without includeInactive skips inactive objects.
            for (Transform t = transform; t != null; t = t.parentT)
                foreach (Component c in t.gameObject.components) if (c is T r) return r;
            return default(T);
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null); }
        public void SendMessage(string methodName, object value)
        {
            bool received = false;
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour mb && EngineHost.Call(mb, methodName, value, true)) received = true;
            if (!received) Console.WriteLine("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            // Unity gives null when no object matches the name or path; the stub hands the search
            // on to EngineHost.PlaceholderAt instead.
            return EngineHost.FindByPath(name, true) ?? EngineHost.PlaceholderAt(name);
        }
        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that was never defined simply matches nothing here, giving null (or an empty
            // array below); Unity throws a UnityException for an undefined tag.
            return EngineHost.LiveObjects().FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);
        }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return EngineHost.LiveObjects().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
        }
    }

    public class Component : Object
    {
        internal bool awoken, started;
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

        internal void attach(GameObject go) { gameObject = go; go.components.Add(this); }

        public bool CompareTag(string tag) { return gameObject.tag == tag; }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
        public Component GetComponent(string type) { return gameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
        public Component[] GetComponents(Type type) { return gameObject.GetComponents(type); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
        public void SendMessage(string methodName) { gameObject.SendMessage(methodName, null); }
        public void SendMessage(string methodName, object value) { gameObject.SendMessage(methodName, value); }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour mb && awoken && gameObject.activeInHierarchy)
                    EngineHost.Call(mb, value ? "OnEnable" : "OnDisable", null, false);
            }
        }
        public bool isActiveAndEnabled { get { return _enabled && gameObject.activeInHierarchy; } }
    }
}
