// Stand-in for UnityEngine (Unity engine): GameObject and the scene it lives in.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    public sealed class GameObject : Object {
        /// <summary>Every GameObject in the scene, in creation order (prefab templates are not here).</summary>
        internal static readonly List<GameObject> scene = new List<GameObject>();

        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal readonly bool inScene;
        [NonSerialized] private bool active = true;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }

        /// <summary>inScene false builds a template (a loaded prefab): never updated, found or awakened.</summary>
        internal GameObject(string name, bool inScene) {
            this.name = name;
            this.inScene = inScene;
            components.Add(new Transform { gameObject = this });
            if (inScene)
                scene.Add(this);
        }

        public string tag { get; set; } = "Untagged";
        public Transform transform => (Transform)components[0];
        public bool activeSelf => active;

        public bool activeInHierarchy {
            get {
                Transform parent = transform.parentTransform;
                return inScene && !destroyed && active && ((object)parent == null || parent.gameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool value) {
            if (active == value || destroyed)
                return;
            bool wasActive = activeInHierarchy;
            active = value;
            if (!wasActive && activeInHierarchy)
                Activate();
        }

        /// <summary>Awake for every component not yet awakened, self first then active children.</summary>
        internal void Activate() {
            foreach (Component c in components.ToArray())
                if (activeInHierarchy && c is MonoBehaviour mb && !mb.destroyed)
                    mb.CallAwake();
            foreach (Transform child in transform.children.ToArray())
                if (child.gameObject.activeInHierarchy)
                    child.gameObject.Activate();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>Awake runs at once when this object is active in hierarchy.</summary>
        public Component AddComponent(Type componentType) {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
                throw new ArgumentException("AddComponent needs a concrete Component type, not " + componentType);
            if (typeof(Transform).IsAssignableFrom(componentType))
                return ReplaceTransform(componentType);
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour mb && activeInHierarchy)
                mb.CallAwake();
            return c;
        }

        // A RectTransform takes the place of the plain Transform, keeping parent, children and position.
        private Transform ReplaceTransform(Type type) {
            Transform old = transform;
            if (old.GetType() == type)
                return old;
            Transform t = (Transform)Activator.CreateInstance(type, true);
            t.gameObject = this;
            t.localPosition = old.localPosition;
            t.rotation = old.rotation;
            t.parentTransform = old.parentTransform;
            if ((object)t.parentTransform != null)
                t.parentTransform.children[t.parentTransform.children.FindIndex(x => ReferenceEquals(x, old))] = t;
            t.children.AddRange(old.children);
            t.children.ForEach(child => child.parentTransform = t);
            components[0] = t;
            old.destroyed = true;
            return t;
        }

        public T GetComponent<T>() {
            T[] found = GetComponents<T>();
            return found.Length > 0 ? found[0] : default(T);
        }

        public T[] GetComponents<T>() => Collect(this, new List<T>(), false).ToArray();

        /// <summary>Self first, then children depth-first; inactive children (and below) are skipped.</summary>
        public T[] GetComponentsInChildren<T>() => Collect(this, new List<T>(), true).ToArray();

        private static List<T> Collect<T>(GameObject go, List<T> found, bool children) {
            foreach (Component c in go.components)
                if (c is T t)
                    found.Add(t);
            foreach (Transform child in go.transform.children)
                if (children && child.gameObject.activeSelf)
                    Collect(child.gameObject, found, true);
            return found;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag) => scene.FindAll(go => go.tag == tag && go.activeInHierarchy).ToArray();
        public static GameObject FindWithTag(string tag) => scene.Find(go => go.tag == tag && go.activeInHierarchy);

        internal void DestroyTree() {
            if (destroyed || destroying)
                return;
            destroying = true;
            foreach (Component c in components.ToArray())
                if (!(c is Transform))
                    c.DestroyComponent();
            foreach (Transform child in transform.children.ToArray())
                child.gameObject.DestroyTree();
            if ((object)transform.parentTransform != null)
                RemoveRef(transform.parentTransform.children, transform);
            transform.parentTransform = null;
            RemoveRef(scene, this);
            transform.destroyed = destroyed = true;
        }

        /// <summary>
        /// Builds an inactive copy of source and its children in the scene, mapping each original
        /// GameObject and component to its copy, then copies component fields: a shallow copy of
        /// every instance field but readonly and [NonSerialized] ones, with references to objects
        /// inside the copied hierarchy pointed at their copies (as Unity does).
        /// </summary>
        internal static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map) {
            GameObject root = BuildCopy(source, null, map);
            foreach (KeyValuePair<Object, Object> pair in map)
                for (Type t = pair.Key.GetType(); pair.Key is Component && t != typeof(object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false))
                            f.SetValue(pair.Value, f.GetValue(pair.Key) is Object o && map.TryGetValue(o, out Object copy) ? copy : f.GetValue(pair.Key));
            return root;
        }

        private static GameObject BuildCopy(GameObject source, Transform parent, Dictionary<Object, Object> map) {
            GameObject go = new GameObject(source.name);
            go.tag = source.tag;
            go.hideFlags = source.hideFlags;
            go.active = (object)parent != null && source.active;
            if ((object)parent != null)
                go.transform.SetParent(parent, false);
            map[source] = go;
            foreach (Component c in source.components)
                map[c] = go.AddComponent(c.GetType());
            foreach (Transform child in source.transform.children)
                BuildCopy(child.gameObject, go.transform, map);
            return go;
        }
    }
}
