// Stand-in for the Unity engine's object model: UnityEngine.Object, GameObject, Component, Behaviour, MonoBehaviour, Transform, RectTransform, coroutine types and inspector attributes.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private static int nextId;
        internal int id = ++nextId;
        internal bool destroyed;
        private string objectName;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed;
            bool bNull = (object)b == null || b.destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return (object)o != null && !o.destroyed;
        }

        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other) || (other == null && destroyed);
        }

        public override int GetHashCode()
        {
            return id;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        internal Object CloneRaw()
        {
            Object copy = (Object)MemberwiseClone();
            copy.id = ++nextId;
            copy.destroyed = false;
            return copy;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Runtime.Clone(original, null, false, default(Vector3), default(Quaternion));
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Runtime.Clone(original, parent, false, default(Vector3), default(Quaternion));
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Runtime.Clone(original, null, true, position, rotation);
        }

        /// <summary>Destroys the object at the end of the current frame.</summary>
        public static void Destroy(Object obj)
        {
            Runtime.ScheduleDestroy(obj, -1f);
        }

        /// <summary>Destroys the object once <paramref name="t"/> seconds of scaled time have passed.</summary>
        public static void Destroy(Object obj, float t)
        {
            Runtime.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            Runtime.DestroyNow(obj);
        }

        /// <summary>The first component of type T on an active object, or null.</summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in Runtime.objects)
            {
                if (!go.destroyed && go.activeInHierarchy)
                {
                    foreach (Component c in go.components)
                    {
                        if (c is T found && !c.destroyed)
                        {
                            return found;
                        }
                    }
                }
            }
            return null;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfField = true;

        public GameObject(string name) : this(name, typeof(Transform))
        {
        }

        internal GameObject(string name, Type transformType)
        {
            this.name = name;
            tag = "Untagged";
            Runtime.objects.Add(this);
            transform = (Transform)Runtime.CreateComponent(this, transformType);
        }

        public Transform transform { get; private set; }
        public GameObject gameObject => this;
        public string tag { get; set; }
        public int layer { get; set; }
        public bool activeSelf => activeSelfField;

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed)
                {
                    return false;
                }
                for (Transform t = transform; t != null; t = t.parentTransform)
                {
                    if (!t.go.activeSelfField)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfField == value || destroyed)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            activeSelfField = value;
            if (wasActive != activeInHierarchy)
            {
                Runtime.RefreshTree(this);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>Adds a component; on an active object it gets Awake and OnEnable at once. Adding a RectTransform turns the Transform into one; adding the transform's own type returns it.</summary>
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (!type.IsInstanceOfType(transform))
                {
                    transform = transform.ReplaceWith(new RectTransform());
                }
                return transform;
            }
            Component c = Runtime.CreateComponent(this, type);
            Runtime.Refresh(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T found && !c.destroyed)
                {
                    return found;
                }
            }
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in components)
            {
                if (c is T t && !c.destroyed)
                {
                    found.Add(t);
                }
            }
            return found.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            // the object itself is searched whatever its active state, its inactive children only when asked
            Collect(this, includeInactive, found, true, true);
            return found.Count > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            Collect(this, includeInactive, found, false);
            return found.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parentTransform)
            {
                if (t.go.activeInHierarchy)
                {
                    T found = t.go.GetComponent<T>();
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return default(T);
        }

        private static bool Collect<T>(GameObject go, bool includeInactive, List<T> found, bool firstOnly, bool self = false)
        {
            if (!self && !includeInactive && !go.activeInHierarchy)
            {
                return false;
            }
            foreach (Component c in go.components)
            {
                if (c is T t && !c.destroyed)
                {
                    found.Add(t);
                    if (firstOnly)
                    {
                        return true;
                    }
                }
            }
            foreach (Transform child in go.transform.children)
            {
                if (Collect(child.go, includeInactive, found, firstOnly) && firstOnly)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>The first active object with this name.</summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in Runtime.objects)
            {
                if (go.name == name && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in Runtime.objects)
            {
                if (go.tag == tag && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }

        public static GameObject FindWithTag(string tag)
        {
            return FindGameObjectWithTag(tag);
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken;
        internal bool enabledSent;
        internal bool started;

        public GameObject gameObject => go;
        public Transform transform => go?.transform;

        public override string name
        {
            get { return go?.name; }
            set { if (go != null) go.name = value; }
        }

        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        internal bool enabledField = true;

        /// <summary>Turning a behaviour off or on raises OnDisable / OnEnable (when its object is active).</summary>
        public bool enabled
        {
            get { return enabledField; }
            set
            {
                if (enabledField != value)
                {
                    enabledField = value;
                    Runtime.Refresh(this);
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal List<Coroutine> routines;

        /// <summary>Runs the routine at once up to its first yield; the frame loop resumes it.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                return null;
            }
            if (!go.activeInHierarchy)
            {
                Console.WriteLine("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Runtime.StartRoutine(this, routine);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Runtime.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke(string methodName)
        {
            Runtime.CancelInvokes(this, methodName);
        }
    }

    public class Transform : Component
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.LocalToWorld(localPosition); }
            set { localPosition = parentTransform == null ? value : parentTransform.WorldToLocal(value); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
            set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 localEulerAngles
        {
            get { return localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        internal Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        /// <summary>Moves this transform under <paramref name="p"/>; with worldPositionStays the world position, rotation and scale are kept, otherwise the local ones.</summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentTransform))
            {
                return;
            }
            for (Transform t = p; t != null; t = t.parentTransform)
            {
                if (ReferenceEquals(t, this))
                {
                    return;
                }
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            bool wasActive = go.activeInHierarchy;
            Attach(p);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                localScale = p == null ? worldScale : InverseScale(worldScale, p.lossyScale);
            }
            if (wasActive != go.activeInHierarchy)
            {
                Runtime.RefreshTree(go);
            }
        }

        public void SetAsFirstSibling()
        {
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
                parentTransform.children.Insert(0, this);
            }
        }

        /// <summary>The child with this name, or a path of names separated by '/'.</summary>
        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current.children)
                {
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        internal void Attach(Transform p)
        {
            parentTransform?.children.Remove(this);
            parentTransform = p;
            p?.children.Add(this);
        }

        /// <summary>Puts <paramref name="replacement"/> in this transform's place (same values, parent, children, object).</summary>
        internal Transform ReplaceWith(Transform replacement)
        {
            replacement.go = go;
            replacement.localPosition = localPosition;
            replacement.localRotation = localRotation;
            replacement.localScale = localScale;
            if (parentTransform != null)
            {
                parentTransform.children[parentTransform.children.IndexOf(this)] = replacement;
                replacement.parentTransform = parentTransform;
            }
            foreach (Transform child in children)
            {
                child.parentTransform = replacement;
                replacement.children.Add(child);
            }
            go.components[go.components.IndexOf(this)] = replacement;
            destroyed = true;
            return replacement;
        }

        internal Vector3 LocalToWorld(Vector3 point)
        {
            Vector3 p = localRotation * Vector3.Scale(localScale, point) + localPosition;
            return parentTransform == null ? p : parentTransform.LocalToWorld(p);
        }

        internal Vector3 WorldToLocal(Vector3 point)
        {
            if (parentTransform != null)
            {
                point = parentTransform.WorldToLocal(point);
            }
            return InverseScale(Quaternion.Inverse(localRotation) * (point - localPosition), localScale);
        }

        private static Vector3 InverseScale(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
        }
    }

    public class RectTransform : Transform
    {
        /// <summary>The x/y of the local position.</summary>
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
    }

    /// <summary>Suspends a coroutine for the given seconds of scaled time.</summary>
    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>A running coroutine.</summary>
    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool done;
        internal double resumeTime;
        internal int lastStepFrame = -1;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }
}
