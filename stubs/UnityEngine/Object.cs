// Stand-in for UnityEngine (Unity engine): Object, HideFlags and SerializeField.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    [Flags]
    public enum HideFlags {
        None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8,
        DontSaveInBuild = 16, DontUnloadUnusedAsset = 32,
        DontSave = DontSaveInEditor | DontSaveInBuild | DontUnloadUnusedAsset,
        HideAndDontSave = HideInHierarchy | NotEditable | DontSave
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    /// <summary>
    /// Base of everything the engine owns. A destroyed object compares equal to null and is false
    /// as a bool, as in Unity. Fields marked [NonSerialized] are the stand-in's own state and are
    /// not copied by Instantiate.
    /// </summary>
    public class Object {
        [NonSerialized] private string objectName;
        [NonSerialized] internal bool destroyed;
        [NonSerialized] internal bool destroying;
        [NonSerialized] internal bool dontDestroyOnLoad;

        public HideFlags hideFlags { get; set; }

        public string name {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName() => objectName;
        internal virtual void SetName(string value) { objectName = value; }

        internal static bool IsNull(Object o) => (object)o == null || o.destroyed;

        public static implicit operator bool(Object o) => !IsNull(o);

        public static bool operator ==(Object a, Object b) {
            bool aNull = IsNull(a), bNull = IsNull(b);
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) {
            Object o = other as Object;
            return ((object)o != null || other == null) && this == o;
        }

        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().FullName + ")";

        /// <summary>
        /// Immediate here (Unity waits for the end of the frame): a Component gets OnDestroy (if it
        /// was awakened) and leaves its GameObject; a GameObject takes its components and children
        /// with it and leaves the scene.
        /// </summary>
        public static void Destroy(Object obj) {
            if (IsNull(obj))
                return;
            if (obj is GameObject go)
                go.DestroyTree();
            else if (obj is Transform)
                Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. Destroy the GameObject instead.");
            else if (obj is Component component)
                component.DestroyComponent();
            else
                obj.destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target) {
            if (!IsNull(target))
                target.dontDestroyOnLoad = true;
        }

        /// <summary>
        /// A GameObject (or a Component's GameObject) is cloned with its children into the scene,
        /// active, named "name(Clone)"; its components get Awake. Any other object is copied
        /// member by member.
        /// </summary>
        public static Object Instantiate(Object original) {
            if (IsNull(original))
                throw new ArgumentException("The Object you want to instantiate is null.");
            Component component = original as Component;
            GameObject source = (object)component != null ? component.gameObject : original as GameObject;
            if ((object)source == null) {
                Object copy = (Object)original.MemberwiseClone();
                copy.dontDestroyOnLoad = false;
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject clone = GameObject.CloneTree(source, map);
            clone.name = source.name + "(Clone)";
            clone.transform.position = source.transform.position;
            clone.SetActive(true);
            return (object)component != null ? map[component] : clone;
        }

        /// <summary>Components (or GameObjects) of type T on active-in-hierarchy scene objects.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object {
            List<T> found = new List<T>();
            foreach (GameObject go in GameObject.scene.ToArray()) {
                if (!go.activeInHierarchy)
                    continue;
                if (go is T asT)
                    found.Add(asT);
                foreach (Component c in go.components)
                    if (c is T t)
                        found.Add(t);
            }
            return found.ToArray();
        }

        internal static void RemoveRef<T>(List<T> list, T item) where T : class {
            int index = list.FindIndex(x => ReferenceEquals(x, item));
            if (index >= 0)
                list.RemoveAt(index);
        }
    }
}
