// Stand-in for Unity's UnityEngine object model (Object, GameObject, Transform, RectTransform, MonoBehaviour, components); the engine is not available here.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }
        public HideFlags hideFlags { get; set; }

        // Unity's fake null: a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            return a is null ? b is null || b.destroyed : b is null ? a.destroyed : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }

        public static T Instantiate<T>(T original) where T : Object
        {
            // Only GameObjects and components are handled; an asset such as a Material throws at
            // the Component cast here, while Unity copies it.
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            GameObject copy = Clone(source, null);
            copy.name = source.name + "(Clone)";
            Host.Roots.Add(copy);
            copy.transform.position = source.transform.position;
            foreach (MonoBehaviour behaviour in copy.GetComponentsInChildren<MonoBehaviour>())
            {
                behaviour.RunAwake();
            }
            return original is GameObject ? copy as T : copy.components[source.components.IndexOf(original as Component)] as T;
        }

        static GameObject Clone(GameObject source, Transform parent)
        {
            GameObject copy = (GameObject)source.MemberwiseClone();
            copy.keep = false;
            copy.components = new List<Component>();
            foreach (Component component in source.components)
            {
                // MemberwiseClone is shallow and copies every field, so lists and arrays stay
                // shared with the original; Unity deep-copies serialized fields and resets
                // non-serialized ones.
                Component clone = (Component)component.MemberwiseClone();
                clone.gameObject = copy;
                copy.components.Add(clone);
                if (clone is MonoBehaviour behaviour)
                {
                    behaviour.awoken = behaviour.started = false;
                }
                if (clone is UI.Button button)
                {
                    // Every listener is dropped from the copy; Unity keeps listeners stored in the
                    // scene or prefab and drops only those added from code.
                    button.onClick = new UI.Button.ButtonClickedEvent();
                }
            }
            copy.transform = (Transform)copy.components[0];
            copy.transform.children = new List<Transform>();
            copy.transform.parentTransform = parent;
            parent?.children.Add(copy.transform);
            foreach (Transform child in source.transform.children)
            {
                Clone(child.gameObject, copy.transform);
            }
            return copy;
        }

        // Carried out at the end of the frame.
        public static void Destroy(Object obj)
        {
            if (obj != null)
            {
                Host.pendingDestroys.Add(obj);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            (target as GameObject ?? (target as Component).gameObject).keep = true;
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            if (obj is GameObject gameObject)
            {
                Transform parent = gameObject.transform.parentTransform;
                if (parent is null)
                {
                    Host.Roots.Remove(gameObject);
                }
                else
                {
                    parent.children.Remove(gameObject.transform);
                }
                MarkDestroyed(gameObject);
            }
            else if (obj is Component component)
            {
                // Any component goes, the Transform included; Unity refuses to destroy a Transform
                // and logs an error instead.
                component.gameObject.components.Remove(component);
                component.Kill();
            }
            obj.destroyed = true;
        }

        static void MarkDestroyed(GameObject gameObject)
        {
            gameObject.destroyed = true;
            foreach (Component component in gameObject.components)
            {
                component.Kill();
            }
            foreach (Transform child in gameObject.transform.children)
            {
                MarkDestroyed(child.gameObject);
            }
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool keep;

        // A scene root until parented; a RectTransform in the list makes the transform a RectTransform.
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Transform transform = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            transform.gameObject = this;
            this.components.Add(transform);
            this.transform = transform;
            Host.Roots.Add(this);
            foreach (Type type in components)
            {
                if (type != typeof(RectTransform))
                {
                    AddComponent(type);
                }
            }
        }

        public Transform transform { get; internal set; }
        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parentTransform is null || transform.parentTransform.gameObject.activeInHierarchy); }
        }

        // Behaviours that were never active get their Awake on activation, as in Unity.
        public void SetActive(bool value)
        {
            activeSelf = value;
            foreach (MonoBehaviour behaviour in GetComponentsInChildren<MonoBehaviour>())
            {
                behaviour.RunAwake();
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        internal Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            (component as MonoBehaviour)?.RunAwake();
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return default(T);
        }

        // Active and inactive objects, pre-order.
        public T[] GetComponentsInChildren<T>()
        {
            // Nothing is filtered, unlike Unity's parameterless overload, which skips components
            // on inactive objects.
            List<T> found = new List<T>();
            Collect(transform, found);
            return found.ToArray();
        }

        static void Collect<T>(Transform transform, List<T> found)
        {
            foreach (Component component in transform.gameObject.components)
            {
                if (component is T item)
                {
                    found.Add(item);
                }
            }
            foreach (Transform child in transform.children)
            {
                Collect(child, found);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        internal virtual void Kill()
        {
            destroyed = true;
        }
    }

    public class Transform : Component
    {
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();
        Vector3 storedLocalPosition;

        public Transform parent { get { return parentTransform; } }
        public int childCount { get { return children.Count; } }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Vector3 localEulerAngles { get; set; }

        public virtual Vector3 localPosition
        {
            get { return storedLocalPosition; }
            set { storedLocalPosition = value; }
        }

        public Vector3 lossyScale
        {
            get { return parentTransform is null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
        }

        // No rotation: world = parent world + parent scale x local.
        public Vector3 position
        {
            get { return parentTransform is null ? localPosition : parentTransform.position + Vector3.Scale(parentTransform.lossyScale, localPosition); }
            set
            {
                if (parentTransform is null)
                {
                    localPosition = value;
                    return;
                }
                Vector3 scale = parentTransform.lossyScale, offset = value - parentTransform.position;
                localPosition = new Vector3(offset.x / scale.x, offset.y / scale.y, scale.z == 0 ? 0 : offset.z / scale.z);
            }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string name in path.Split('/'))
            {
                current = current.children.Find(child => child.name == name);
                if (current is null)
                {
                    return null;
                }
            }
            return current;
        }

        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            Vector3 world = position;
            if (parentTransform is null)
            {
                Host.Roots.Remove(gameObject);
            }
            else
            {
                parentTransform.children.Remove(this);
            }
            parentTransform = parent;
            if (parent is null)
            {
                Host.Roots.Add(gameObject);
            }
            else
            {
                parent.children.Add(this);
            }
            // Only position is restored; localScale is left as it was, so the world scale changes
            // under a scaled parent, whereas Unity adjusts the local scale as well.
            if (worldPositionStays)
            {
                position = world;
            }
        }
    }

    public class RectTransform : Transform
    {
        static readonly Vector2 half = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin { get; set; } = half;
        public Vector2 anchorMax { get; set; } = half;
        public Vector2 pivot { get; set; } = half;
        public Vector2 anchoredPosition { get; set; }
        public Vector2 sizeDelta { get; set; }

        public Vector3 anchoredPosition3D
        {
            get { return anchoredPosition; }
            set { anchoredPosition = value; }
        }

        Vector2 Size
        {
            get
            {
                Vector2 parentSize = parentTransform is RectTransform parentRect ? parentRect.Size : Vector2.zero;
                return Scale(parentSize, anchorMax - anchorMin) + sizeDelta;
            }
        }

        public Rect rect
        {
            get
            {
                Vector2 size = Size;
                return new Rect { x = -pivot.x * size.x, y = -pivot.y * size.y, width = size.x, height = size.y };
            }
        }

        // Offset of this pivot from the parent's pivot when anchoredPosition is zero.
        Vector2 AnchorOffset
        {
            get
            {
                if (!(parentTransform is RectTransform parentRect))
                {
                    return Vector2.zero;
                }
                Vector2 anchor = anchorMin + Scale(anchorMax - anchorMin, pivot);
                return Scale(anchor - parentRect.pivot, parentRect.Size);
            }
        }

        public override Vector3 localPosition
        {
            get { return AnchorOffset + anchoredPosition; }
            set { anchoredPosition = (Vector2)value - AnchorOffset; }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Scale(sizeDelta, pivot); }
            set
            {
                Vector2 offset = value - offsetMin;
                sizeDelta -= offset;
                anchoredPosition += Scale(offset, Vector2.one - pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Scale(sizeDelta, Vector2.one - pivot); }
            set
            {
                Vector2 offset = value - offsetMax;
                sizeDelta += offset;
                anchoredPosition += Scale(offset, pivot);
            }
        }

        internal static Vector2 Scale(Vector2 a, Vector2 b)
        {
            return new Vector2(a.x * b.x, a.y * b.y);
        }
    }

    public class Behaviour : Component
    {
    }

    /// <summary>
    /// Only Awake, Start, Update and OnDestroy are ever sent; OnEnable, OnDisable, LateUpdate and
    /// the other Unity messages never run here.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal bool awoken;
        internal bool started;

        internal void RunAwake()
        {
            if (!awoken && gameObject.activeInHierarchy)
            {
                awoken = true;
                Call("Awake");
            }
        }

        internal override void Kill()
        {
            if (!destroyed && awoken)
            {
                Call("OnDestroy");
            }
            destroyed = true;
        }

        // Calls a message method by name (private too, declared here or in a base class); exceptions are logged as Unity does.
        internal void Call(string message)
        {
            Type type = GetType();
            if (!methods.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type current = type; method is null && current != typeof(MonoBehaviour); current = current.BaseType)
                {
                    method = current.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                }
                methods[(type, message)] = method;
            }
            try
            {
                // The return value is dropped, so an IEnumerator Start runs none of its body,
                // unlike Unity, which runs it as a coroutine.
                method?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }
    }

    public class Camera : Behaviour
    {
        public float nearClipPlane { get; set; } = 0.3f;

        // The first Camera in the scene; a "Main Camera" object is made when there is none.
        public static Camera main
        {
            get
            {
                // Unity returns the first enabled camera tagged MainCamera, or null; here any
                // Camera in the scene counts and a missing one is created, so this never returns
                // null.
                foreach (GameObject root in Host.Roots)
                {
                    Camera[] cameras = root.GetComponentsInChildren<Camera>();
                    if (cameras.Length > 0)
                    {
                        return cameras[0];
                    }
                }
                return new GameObject("Main Camera").AddComponent<Camera>();
            }
        }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        /// <summary>
        /// Setters take any array; Unity rejects triangles whose count is not a multiple of three
        /// or that index past the vertex array.
        /// </summary>
        public int[] triangles { get; set; } = new int[0];

        public void MarkDynamic()
        {
        }

        public void Clear(bool keepVertexLayout = true)
        {
            vertices = new Vector3[0];
            uv = new Vector2[0];
            triangles = new int[0];
        }

        public void RecalculateBounds()
        {
        }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public class Renderer : Component
    {
        public Material material { get; set; }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Material : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        bool playing;
        int playedFrame;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool mute { get; set; }
        /// <summary>
        /// Not clamped here; Unity keeps volume within 0 to 1.
        /// </summary>
        public float volume { get; set; } = 1;

        // A looping source plays until stopped; a one-shot clip counts as finished once its frame is over.
        public bool isPlaying { get { return playing && (loop || playedFrame == Host.frame); } }

        public void Play()
        {
            playing = true;
            playedFrame = Host.frame;
        }

        public void Stop()
        {
            playing = false;
        }
    }

    public class Animation : Behaviour
    {
        public string LastPlayed { get; private set; }

        public bool Play(string animation)
        {
            LastPlayed = animation;
            // Always true; Unity returns false when no clip of that name exists and plays nothing.
            return true;
        }
    }

    public class Animator : Behaviour
    {
        public string LastPlayed { get; private set; }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            // Only the state name is kept; layer and normalizedTime are ignored.
            LastPlayed = stateName;
        }
    }
}
