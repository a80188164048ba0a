// Stand-in for UnityEngine (Unity engine): Component, Behaviour, MonoBehaviour and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    public class Component : Object {
        [NonSerialized] private GameObject owner;

        public GameObject gameObject {
            get { return owner; }
            internal set { owner = value; }
        }

        public Transform transform => (object)owner != null ? owner.transform : null;

        public string tag {
            get { return owner.tag; }
            set { owner.tag = value; }
        }

        internal override string GetName() => (object)owner != null ? owner.name : base.GetName();

        internal override void SetName(string value) {
            if ((object)owner != null)
                owner.name = value;
            else
                base.SetName(value);
        }

        public T GetComponent<T>() => owner.GetComponent<T>();
        public T[] GetComponents<T>() => owner.GetComponents<T>();
        public T[] GetComponentsInChildren<T>() => owner.GetComponentsInChildren<T>();

        internal void DestroyComponent() {
            if (destroyed || destroying)
                return;
            destroying = true;
            if (this is MonoBehaviour mb && mb.awakened)
                Messages.Send(mb, Messages.OnDestroy);
            if ((object)owner != null)
                RemoveRef(owner.components, this);
            destroyed = true;
        }
    }

    public class Behaviour : Component {
        /// <summary>
        /// Changing enabled calls no OnEnable or OnDisable in this stub, unlike Unity.
        /// </summary>
        public bool enabled { get; set; } = true;

        public bool isActiveAndEnabled => !destroyed && enabled && (object)gameObject != null && gameObject.activeInHierarchy;
    }

    /// <summary>
    /// Awake, Start, Update, LateUpdate, OnGUI and OnDestroy are found by name on the type and its
    /// bases (private ones too) and called by GameObject and Host.Tick.
    /// </summary>
    public class MonoBehaviour : Behaviour {
        [NonSerialized] internal bool awakened;
        [NonSerialized] internal bool started;

        /// <summary>Runs the routine at once up to its first yield; Host.Tick resumes it.</summary>
        public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine);

        internal void CallAwake() {
            if (awakened)
                return;
            awakened = true;
            Messages.Send(this, Messages.Awake);
        }
    }

    public sealed class WaitForSeconds {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> routines = new Stack<IEnumerator>();
        internal int yieldFrame;
        internal double resumeAt = double.NegativeInfinity;
        internal Coroutine waitFor;
        internal bool done;

        internal Coroutine() { }
    }

    internal static class Messages {
        /// <summary>
        /// Only these six messages are ever sent here; OnEnable, OnDisable, FixedUpdate and the
        /// other messages Unity sends are never called by this stub.
        /// </summary>
        internal const int Awake = 0, Start = 1, Update = 2, LateUpdate = 3, OnGUI = 4, OnDestroy = 5;
        private static readonly string[] names = { "Awake", "Start", "Update", "LateUpdate", "OnGUI", "OnDestroy" };
        private static readonly Dictionary<Type, MethodInfo[]> cache = new Dictionary<Type, MethodInfo[]>();

        /// <summary>Set by Host.Reset: exceptions are then dropped instead of logged.</summary>
        internal static bool quiet;

        /// <summary>Calls the message if the type has it; an exception is logged and the caller goes on, as in Unity.</summary>
        internal static void Send(MonoBehaviour target, int message) {
            MethodInfo method = Find(target.GetType())[message];
            if (method == null)
                return;
            try {
                if (method.Invoke(target, null) is IEnumerator routine && message == Start)
                    target.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) {
                if (!quiet)
                    Debug.LogError(target.GetType().Name + "." + names[message] + " threw " + e.InnerException);
            }
        }

        private static MethodInfo[] Find(Type type) {
            MethodInfo[] methods;
            if (cache.TryGetValue(type, out methods))
                return methods;
            methods = new MethodInfo[names.Length];
            for (int i = 0; i < names.Length; i++)
                for (Type t = type; methods[i] == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    methods[i] = t.GetMethod(names[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return cache[type] = methods;
        }
    }
}
