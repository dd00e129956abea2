// Stand-in for the Unity engine (UnityEngine): Object, Component, Behaviour, GameObject and the scene list.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string objName = "";
        internal bool destroyed;
        static readonly List<(Object obj, float at)> delayedDestroys = new List<(Object, float)>();

        public virtual string name { get { return objName; } set { objName = value ?? ""; } }
        public HideFlags hideFlags { get; set; }

        /// <summary>
        /// Hash codes from RuntimeHelpers can repeat between live objects, unlike Unity, whose
        /// instance IDs stay unique while the objects exist.
        /// </summary>
        public int GetInstanceID() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        // Unity's "fake null": a destroyed object compares equal to null.
        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
        public override int GetHashCode() { return GetInstanceID(); }

        /// <summary>
        /// The object counts as null as soon as this returns, unlike Unity, which puts the actual
        /// destruction off until after the current Update loop.
        /// </summary>
        public static void Destroy(Object obj) { if (!IsNull(obj)) obj.OnDestroyObject(); }
        public static void Destroy(Object obj, float t)
        {
            if (t <= 0f) Destroy(obj);
            else if (!IsNull(obj)) delayedDestroys.Add((obj, Time.time + t));
        }
        public static void DestroyImmediate(Object obj) { Destroy(obj); }
        /// <summary>
        /// Empty body: Unity keeps the object through scene loads, but here ResetScene destroys it
        /// with the rest of the scene.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        // Runs the destroys that Destroy(obj, t) put off; called once a frame by MonoBehaviour.StepCoroutines.
        internal static void RunDelayedDestroys()
        {
            for (int i = delayedDestroys.Count - 1; i >= 0; i--)
            {
                if (delayedDestroys[i].at <= Time.time)
                {
                    Object o = delayedDestroys[i].obj;
                    delayedDestroys.RemoveAt(i);
                    Destroy(o);
                }
            }
        }

        internal virtual void OnDestroyObject() { destroyed = true; }

        // A copy of this object; GameObject and Component make deep copies of the hierarchy.
        internal virtual Object CloneObject()
        {
            Object c = (Object)MemberwiseClone();
            c.destroyed = false;
            return c;
        }

        public static Object Instantiate(Object original)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            Object c = original.CloneObject();
            c.name = original.name + "(Clone)";
            return c;
        }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object c = Instantiate(original);
            Transform t = c is GameObject g ? g.transform : (c as Component)?.transform;
            if (t != null) { t.position = position; t.rotation = rotation; }
            return c;
        }
        public static Object Instantiate(Object original, Transform parent)
        {
            Object c = Instantiate(original);
            Transform t = c is GameObject g ? g.transform : (c as Component)?.transform;
            if (t != null && parent != null) t.SetParent(parent, false);
            return c;
        }
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] all = FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : null;
        }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject g in GameObject.scene.ToArray())
            {
                if (!g.activeInHierarchy) continue;
                if (g is T tg) found.Add(tg);
                foreach (Component c in g.components) if (c is T tc) found.Add(tc);
            }
            return found.ToArray();
        }
    }

    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner?.transform; } }
        public override string name { get { return owner != null ? owner.name : base.name; } set { if (owner != null) owner.name = value; else base.name = value; } }
        public string tag { get { return owner.tag; } set { owner.tag = value; } }
        // Old Unity shortcut (Component.camera): the Camera on the same GameObject.
        public Camera camera { get { return GetComponent<Camera>(); } }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public Component GetComponent(Type type) { return owner.GetComponent(type); }
        public Component GetComponent(string type) { return owner.GetComponent(type); }
        public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }
        public bool CompareTag(string t) { return owner.tag == t; }

        internal override void OnDestroyObject()
        {
            if (this is Transform) { Debug.LogError("Can't destroy Transform component of '" + name + "'."); return; }
            owner?.components.Remove(this);
            base.OnDestroyObject();
        }

        internal override Object CloneObject()
        {
            if (owner == null) return base.CloneObject();
            return GameObject.CloneTree(owner, null).GetComponent(GetType());
        }

        // Copy of this component for a copied GameObject (fields copied one level deep, as Unity serializes them).
        internal virtual Component CloneComponent()
        {
            // MemberwiseClone also copies non-serialized and private fields. References to objects
            // inside the copied hierarchy still point at the originals. Unity copies only
            // serialized fields and remaps such references to the copies.
            Component c = (Component)MemberwiseClone();
            c.destroyed = false;
            return c;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
        public bool isActiveAndEnabled { get { return enabled && gameObject != null && gameObject.activeInHierarchy; } }
    }

    public sealed class GameObject : Object
    {
        // Every GameObject made in the scene (not assets loaded from Resources), in creation order.
        internal static readonly List<GameObject> scene = new List<GameObject>();

        // For the host: a new scene, as when the player starts again (objects, coroutines, input,
        // time and the quit flag are cleared).
        public static void ResetScene()
        {
            foreach (GameObject g in scene.ToArray()) Destroy(g);
            scene.Clear();
            MonoBehaviour.StopAll();
            Input.Reset();
            Time.time = Time.deltaTime = Time.realtimeSinceStartup = Time.unscaledTime = 0f;
            Time.frameCount = 0;
            Application.quitRequested = false;
            Application.openedUrls.Clear();
        }
        internal readonly List<Component> components = new List<Component>();
        bool selfActive = true;
        internal bool isAsset;

        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";
        public Transform transform { get; }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return selfActive; } }
        public bool activeInHierarchy { get { return selfActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        // Old Unity: active reads activeInHierarchy and writes activeSelf.
        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.owner = this;
            components.Add(transform);
            scene.Add(this);
        }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components) AddComponent(t);
        }

        /// <summary>
        /// Only the flag changes. Unity calls OnEnable or OnDisable on the object's behaviours, and
        /// Awake on first activation. Here a MonoBehaviour added to an inactive object never gets
        /// Awake or OnEnable later.
        /// </summary>
        public void SetActive(bool value) { selfActive = value; }
        public void SetActiveRecursively(bool state)
        {
            selfActive = state;
            foreach (Transform c in transform.children) c.gameObject.SetActiveRecursively(state);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform)) return transform;
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.owner = this;
            components.Add(c);
            if (c is MonoBehaviour && activeInHierarchy)
            {
                CallMessage(c, "Awake");
                CallMessage(c, "OnEnable");
            }
            return c;
        }

        internal static void CallMessage(object target, string method)
        {
            for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null) { m.Invoke(target, null); return; }
            }
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T t) return t;
            return default(T);
        }
        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public Component GetComponent(string type)
        {
            foreach (Component c in components)
                for (Type t = c.GetType(); t != null; t = t.BaseType)
                    if (t.Name == type || t.FullName == type) return c;
            return null;
        }
        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in components) if (c is T t) list.Add(t);
            return list.ToArray();
        }
        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            CollectInChildren(this, includeInactive, list);
            return list.ToArray();
        }
        static void CollectInChildren<T>(GameObject g, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !g.activeInHierarchy) return;
            foreach (Component c in g.components) if (c is T t) list.Add(t);
            foreach (Transform child in g.transform.children) CollectInChildren(child.gameObject, includeInactive, list);
        }

        public bool CompareTag(string t) { return tag == t; }

        // Finds an active scene GameObject by name; a name with '/' is a path down the hierarchy.
        public static GameObject Find(string name)
        {
            string[] parts = name.Split('/');
            foreach (GameObject g in scene)
            {
                if (g.destroyed || !g.activeInHierarchy || g.name != parts[parts.Length - 1]) continue;
                Transform t = g.transform;
                bool ok = true;
                for (int i = parts.Length - 2; i >= 0 && ok; i--)
                {
                    t = t.parent;
                    ok = t != null && (parts[i] == "" ? t.parent == null && i == 0 : t.name == parts[i]);
                }
                if (ok) return g;
            }
            return null;
        }
        public static GameObject FindWithTag(string tag)
        {
            foreach (GameObject g in scene) if (!g.destroyed && g.activeInHierarchy && g.tag == tag) return g;
            return null;
        }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return scene.FindAll(g => !g.destroyed && g.activeInHierarchy && g.tag == tag).ToArray();
        }

        internal override void OnDestroyObject()
        {
            foreach (Transform child in transform.children.ToArray()) child.gameObject.OnDestroyObject();
            transform.parent?.children.Remove(transform);
            // Components are only flagged as destroyed: no OnDisable or OnDestroy message is sent,
            // as Unity does for each MonoBehaviour.
            foreach (Component c in components) c.destroyed = true;
            scene.Remove(this);
            destroyed = true;
        }

        internal override Object CloneObject() { return CloneTree(this, null); }

        internal static GameObject CloneTree(GameObject src, Transform parent)
        {
            GameObject g = new GameObject(src.name);
            g.layer = src.layer;
            g.tag = src.tag;
            g.selfActive = src.selfActive;
            if (parent != null) { g.transform.parentT = parent; parent.children.Add(g.transform); }
            g.transform.localPosition = src.transform.localPosition;
            g.transform.localRotation = src.transform.localRotation;
            g.transform.localScale = src.transform.localScale;
            foreach (Component c in src.components)
            {
                if (c is Transform) continue;
                Component copy = c.CloneComponent();
                copy.owner = g;
                g.components.Add(copy);
            }
            foreach (Transform child in src.transform.children) CloneTree(child.gameObject, g.transform);
            if (g.activeInHierarchy)
                foreach (Component c in g.components.ToArray())
                    if (c is MonoBehaviour) { CallMessage(c, "Awake"); CallMessage(c, "OnEnable"); }
            return g;
        }

        // Marks a GameObject (and its children) as an asset: out of the scene, so Find does not see it.
        internal void MakeAsset()
        {
            isAsset = true;
            scene.Remove(this);
            foreach (Transform child in transform.children) child.gameObject.MakeAsset();
        }
    }
}
