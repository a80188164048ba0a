// Stand-in for UnityEngine (Unity engine): Transform, RectTransform, Camera, ParticleSystem, TrailRenderer.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    /// <summary>Translation only: position = parent.position + localPosition; rotation is just stored.</summary>
    public class Transform : Component {
        [NonSerialized] internal Transform parentTransform;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        /// <summary>
        /// Not combined with the parent's rotation and not used by position. In Unity, rotation is
        /// the world rotation composed through every parent, and rotating a parent moves its
        /// children.
        /// </summary>
        public Quaternion rotation { get; set; } = Quaternion.identity;

        public Vector3 position {
            get { return (object)parentTransform != null ? parentTransform.position + localPosition : localPosition; }
            set { localPosition = (object)parentTransform != null ? value - parentTransform.position : value; }
        }

        public Transform parent {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform parent) => SetParent(parent, true);

        /// <summary>Parenting under an active object awakens what becomes active in hierarchy.</summary>
        public void SetParent(Transform parent, bool worldPositionStays) {
            if (IsNull(parent))
                parent = null;
            if (destroyed || ReferenceEquals(parent, parentTransform))
                return;
            for (Transform p = parent; (object)p != null; p = p.parentTransform) {
                if (ReferenceEquals(p, this)) {
                    Debug.LogError("Cannot make '" + name + "' a child of its own descendant.");
                    return;
                }
            }
            Vector3 world = position;
            bool wasActive = gameObject.activeInHierarchy;
            if ((object)parentTransform != null)
                RemoveRef(parentTransform.children, this);
            parentTransform = parent;
            if ((object)parent != null)
                parent.children.Add(this);
            if (worldPositionStays)
                position = world;
            if (!wasActive && gameObject.activeInHierarchy)
                gameObject.Activate();
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
    }

    public class RectTransform : Transform {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
    }

    public class Camera : Behaviour {
        /// <summary>The enabled Camera on the first active GameObject tagged "MainCamera", else null.</summary>
        public static Camera main {
            get {
                foreach (GameObject go in GameObject.scene) {
                    Camera camera = go.tag == "MainCamera" && go.activeInHierarchy ? go.GetComponent<Camera>() : null;
                    if ((object)camera != null && camera.enabled)
                        return camera;
                }
                return null;
            }
        }

        /// <summary>World units are taken as screen pixels: (x / Screen.width, y / Screen.height, z).</summary>
        public Vector3 WorldToViewportPoint(Vector3 position) => new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
    }

    public class ParticleSystem : Component {
        /// <summary>
        /// Here isPlaying stays true from Play until Stop is called. In Unity, a non-looping system
        /// stops playing on its own once its duration ends and its particles die.
        /// </summary>
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class TrailRenderer : Component {
        public bool enabled { get; set; } = true;
    }
}
