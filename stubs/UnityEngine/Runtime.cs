// Stand-in for the Unity engine's player loop: the scene registry, script messages found by reflection, coroutines, Invoke, Instantiate's deep copy, Destroy, and the host entry that runs frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>Host-only entry (the example host and tests; never the game): runs frames, feeds input, raises application events.</summary>
    public static class Host
    {
        /// <summary>Raised once per frame after LateUpdate, before deferred Destroys.</summary>
        public static event Action FrameEnded;

        /// <summary>Runs one frame of <paramref name="dt"/> seconds in Unity's order.</summary>
        public static void Frame(float dt)
        {
            Time.BeginFrame(dt);
            Input.BeginFrame();
            Runtime.RunStarts();
            while (Time.fixedTimeValue + Time.fixedDeltaTime <= Time.timeValue)
            {
                Time.fixedTimeValue += Time.fixedDeltaTime;
                Time.inFixedStep = true;
                Runtime.RunStarts();
                Runtime.RunPhase(Runtime.fixedUpdaters, m => m.FixedUpdate);
                Physics.Step(Time.fixedDeltaTime);
                Time.inFixedStep = false;
            }
            Runtime.RunStarts();
            Runtime.RunPhase(Runtime.updaters, m => m.Update);
            Runtime.RunCoroutines();
            Runtime.RunInvokes();
            Runtime.RunPhase(Runtime.lateUpdaters, m => m.LateUpdate);
            if (FrameEnded != null)
            {
                foreach (Action handler in FrameEnded.GetInvocationList())
                {
                    Runtime.Guard(handler);
                }
            }
            Runtime.RunDestroys();
        }

        /// <summary>The active components of a type in the scene, in creation order.</summary>
        public static List<T> FindAll<T>() where T : Component
        {
            List<T> found = new List<T>();
            foreach (GameObject go in Runtime.objects)
            {
                if (!go.destroyed && go.activeInHierarchy)
                {
                    foreach (Component c in go.components)
                    {
                        if (c is T t && !c.destroyed)
                        {
                            found.Add(t);
                        }
                    }
                }
            }
            return found;
        }

        /// <summary>Sets mouse button 0 (the touch); the down edge is seen by the next frame.</summary>
        public static void SetMouseButton(bool down, Vector3 position)
        {
            Input.Set(down, position);
        }

        /// <summary>The key is down during the next frame only.</summary>
        public static void PressKey(KeyCode key)
        {
            Input.pendingKeys.Add(key);
        }

        public static void ApplicationPause(bool paused)
        {
            Runtime.Broadcast(m => m.OnApplicationPause, new object[] { paused });
        }

        /// <summary>OnApplicationQuit to every script, then PlayerPrefs are written like Unity does on quit.</summary>
        public static void Quit()
        {
            Runtime.Broadcast(m => m.OnApplicationQuit, null);
            PlayerPrefs.Save();
        }

        /// <summary>Drops every object (they read as null afterwards) and all runtime state, so a new scene can boot in the same process.</summary>
        public static void Reset()
        {
            Runtime.Reset();
            Time.Reset();
            Input.Reset();
            Physics.Reset();
            PlayerPrefs.Reset();
        }
    }

    /// <summary>The script messages a component type declares (any access level, inherited ones included).</summary>
    internal sealed class Messages
    {
        public MethodInfo Awake, OnEnable, OnDisable, Start, Update, LateUpdate, FixedUpdate, OnDestroy, OnTriggerEnter, OnApplicationPause, OnApplicationQuit;
        public bool Any;

        private static readonly Dictionary<Type, Messages> cache = new Dictionary<Type, Messages>();

        public static Messages For(Type type)
        {
            if (!cache.TryGetValue(type, out Messages m))
            {
                m = new Messages();
                m.Awake = Find(type, "Awake");
                m.OnEnable = Find(type, "OnEnable");
                m.OnDisable = Find(type, "OnDisable");
                m.Start = Find(type, "Start");
                m.Update = Find(type, "Update");
                m.LateUpdate = Find(type, "LateUpdate");
                m.FixedUpdate = Find(type, "FixedUpdate");
                m.OnDestroy = Find(type, "OnDestroy");
                m.OnTriggerEnter = Find(type, "OnTriggerEnter", typeof(Collider));
                m.OnApplicationPause = Find(type, "OnApplicationPause", typeof(bool));
                m.OnApplicationQuit = Find(type, "OnApplicationQuit");
                m.Any = m.Awake != null || m.OnEnable != null || m.OnDisable != null || m.Start != null || m.Update != null
                    || m.LateUpdate != null || m.FixedUpdate != null || m.OnDestroy != null || m.OnTriggerEnter != null
                    || m.OnApplicationPause != null || m.OnApplicationQuit != null;
                cache[type] = m;
            }
            return m;
        }

        /// <summary>The most derived method with this name and parameters, public or not.</summary>
        public static MethodInfo Find(Type type, string name, params Type[] parameters)
        {
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                MethodInfo method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, parameters, null);
                if (method != null)
                {
                    return method;
                }
            }
            return null;
        }
    }

    internal sealed class InvokeEntry
    {
        public MonoBehaviour owner;
        public string methodName;
        public MethodInfo method;
        public double time;
        public float repeatRate;
        public bool cancelled;
    }

    internal static class Runtime
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> scripts = new List<Component>();
        internal static readonly List<Component> updaters = new List<Component>();
        internal static readonly List<Component> lateUpdaters = new List<Component>();
        internal static readonly List<Component> fixedUpdaters = new List<Component>();
        private static readonly List<Component> pendingStarts = new List<Component>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        private static readonly List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
        private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        private static readonly Dictionary<Type, bool> structHasReferences = new Dictionary<Type, bool>();
        private static bool anyDestroyed;

        #region Messages

        /// <summary>Prints the exception like Unity's console: "Type: message" and the script's stack (without the reflection frames that called it).</summary>
        internal static void LogException(Exception e)
        {
            List<string> lines = new List<string> { e.GetType().Name + ": " + e.Message };
            foreach (string line in (e.StackTrace ?? "").Split('\n'))
            {
                if (line.Trim().Length > 0 && !line.Contains(" System.Reflection.") && !line.Contains(" UnityEngine.Runtime."))
                {
                    lines.Add(line.TrimEnd('\r'));
                }
            }
            Console.WriteLine(string.Join(Environment.NewLine, lines));
        }

        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                LogException(e);
            }
        }

        /// <summary>Calls a message; an exception is printed like Unity's console; a method returning IEnumerator runs as a coroutine.</summary>
        internal static void Send(Component c, MethodInfo method, object[] args = null)
        {
            if (method == null)
            {
                return;
            }
            try
            {
                object result = method.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null);
                if (result is IEnumerator routine && c is MonoBehaviour mb && !mb.destroyed)
                {
                    StartRoutine(mb, routine);
                }
            }
            catch (Exception e)
            {
                LogException(e);
            }
        }

        /// <summary>Brings a component's lifecycle in line with its object's state: Awake once when first active, OnEnable/OnDisable on change.</summary>
        internal static void Refresh(Component c)
        {
            if (c.destroyed || c.go == null)
            {
                return;
            }
            Messages m = Messages.For(c.GetType());
            bool active = c.go.activeInHierarchy;
            if (active && !c.awoken)
            {
                c.awoken = true;
                Send(c, m.Awake);
                if (c.destroyed)
                {
                    return;
                }
                active = c.go.activeInHierarchy;
            }
            bool on = active && (!(c is Behaviour b) || b.enabledField);
            if (on && !c.enabledSent)
            {
                c.enabledSent = true;
                if (!c.started && m.Any)
                {
                    pendingStarts.Add(c);
                }
                Send(c, m.OnEnable);
            }
            else if (!on && c.enabledSent)
            {
                c.enabledSent = false;
                Send(c, m.OnDisable);
            }
            if (!active && c is MonoBehaviour mb)
            {
                StopRoutines(mb);
            }
        }

        internal static void RefreshTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                Refresh(c);
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                RefreshTree(child.go);
            }
        }

        internal static Component CreateComponent(GameObject go, Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.go = go;
            go.components.Add(c);
            Messages m = Messages.For(type);
            if (m.Any)
            {
                scripts.Add(c);
            }
            if (m.Update != null)
            {
                updaters.Add(c);
            }
            if (m.LateUpdate != null)
            {
                lateUpdaters.Add(c);
            }
            if (m.FixedUpdate != null)
            {
                fixedUpdaters.Add(c);
            }
            Physics.Track(c);
            return c;
        }

        private static void EnsureStarted(Component c)
        {
            if (!c.started)
            {
                c.started = true;
                Send(c, Messages.For(c.GetType()).Start);
            }
        }

        internal static void RunStarts()
        {
            while (pendingStarts.Count > 0)
            {
                Component[] batch = pendingStarts.ToArray();
                pendingStarts.Clear();
                foreach (Component c in batch)
                {
                    if (c.enabledSent && !c.destroyed)
                    {
                        EnsureStarted(c);
                    }
                }
            }
        }

        internal static void RunPhase(List<Component> list, Func<Messages, MethodInfo> message)
        {
            // a behaviour enabled during the pass is updated from the next pass on
            foreach (Component c in list.FindAll(c => c.enabledSent))
            {
                if (c.enabledSent && !c.destroyed)
                {
                    EnsureStarted(c);
                    if (c.enabledSent && !c.destroyed)
                    {
                        Send(c, message(Messages.For(c.GetType())));
                    }
                }
            }
        }

        /// <summary>Sends a message to every awake script on an active object.</summary>
        internal static void Broadcast(Func<Messages, MethodInfo> message, object[] args)
        {
            foreach (Component c in scripts.ToArray())
            {
                if (c.awoken && !c.destroyed && c.go.activeInHierarchy)
                {
                    Send(c, message(Messages.For(c.GetType())), args);
                }
            }
        }

        /// <summary>Sends a message to every awake script on the object (disabled ones too, like Unity's physics messages).</summary>
        internal static void SendToObject(GameObject go, Func<Messages, MethodInfo> message, object[] args)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c.awoken && !c.destroyed)
                {
                    Send(c, message(Messages.For(c.GetType())), args);
                }
            }
        }

        #endregion

        #region Coroutines and Invoke

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine(owner, routine);
            if (owner.routines == null)
            {
                owner.routines = new List<Coroutine>();
            }
            owner.routines.Add(co);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopRoutines(MonoBehaviour owner)
        {
            if (owner.routines != null)
            {
                foreach (Coroutine co in owner.routines)
                {
                    co.done = true;
                }
                owner.routines.Clear();
            }
        }

        /// <summary>Runs the coroutine until its next yield: null waits a frame, WaitForSeconds scaled time.</summary>
        private static void Step(Coroutine co)
        {
            co.lastStepFrame = Time.frameCountValue;
            try
            {
                if (!co.routine.MoveNext())
                {
                    co.done = true;
                }
            }
            catch (Exception e)
            {
                LogException(e);
                co.done = true;
            }
            if (co.done)
            {
                co.owner.routines?.Remove(co);
            }
            else if (co.routine.Current is WaitForSeconds wait)
            {
                co.resumeTime = Time.timeValue + wait.seconds;
            }
        }

        internal static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (!co.done && co.lastStepFrame != Time.frameCountValue && !co.owner.destroyed && Time.timeValue >= co.resumeTime)
                {
                    Step(co);
                }
            }
            coroutines.RemoveAll(co => co.done || co.owner.destroyed);
        }

        internal static void AddInvoke(MonoBehaviour owner, string methodName, float time, float repeatRate)
        {
            MethodInfo method = Messages.Find(owner.GetType(), methodName);
            if (method == null)
            {
                Console.WriteLine("Trying to Invoke method: " + owner.GetType().Name + "." + methodName + " couldn't be called.");
                return;
            }
            invokes.Add(new InvokeEntry { owner = owner, methodName = methodName, method = method, time = Time.timeValue + time, repeatRate = repeatRate });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string methodName)
        {
            foreach (InvokeEntry entry in invokes)
            {
                if (entry.owner == owner && (methodName == null || entry.methodName == methodName))
                {
                    entry.cancelled = true;
                }
            }
        }

        internal static void RunInvokes()
        {
            foreach (InvokeEntry entry in invokes.ToArray())
            {
                if (entry.cancelled || entry.owner.destroyed || Time.timeValue < entry.time)
                {
                    continue;
                }
                entry.time += entry.repeatRate;
                Send(entry.owner, entry.method);
            }
            invokes.RemoveAll(entry => entry.cancelled || entry.owner.destroyed);
        }

        #endregion

        #region Destroy

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if ((object)obj != null && !obj.destroyed)
            {
                destroys.Add(new KeyValuePair<Object, double>(obj, delay <= 0f ? double.MinValue : Time.timeValue + delay));
            }
        }

        internal static void RunDestroys()
        {
            while (destroys.Exists(d => d.Value <= Time.timeValue))
            {
                List<KeyValuePair<Object, double>> due = destroys.FindAll(d => d.Value <= Time.timeValue);
                destroys.RemoveAll(d => d.Value <= Time.timeValue);
                foreach (KeyValuePair<Object, double> d in due)
                {
                    DestroyNow(d.Key);
                }
            }
            if (anyDestroyed)
            {
                anyDestroyed = false;
                objects.RemoveAll(o => o.destroyed);
                scripts.RemoveAll(c => c.destroyed);
                updaters.RemoveAll(c => c.destroyed);
                lateUpdaters.RemoveAll(c => c.destroyed);
                fixedUpdaters.RemoveAll(c => c.destroyed);
                Physics.Compact();
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.destroyed)
            {
                return;
            }
            anyDestroyed = true;
            if (obj is GameObject go)
            {
                List<GameObject> tree = new List<GameObject>();
                CollectTree(go, tree);
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        Retire(c);
                    }
                }
                go.transform.Attach(null);
                foreach (GameObject g in tree)
                {
                    g.destroyed = true;
                    foreach (Component c in g.components)
                    {
                        c.destroyed = true;
                    }
                }
            }
            else if (obj is Component component)
            {
                if (component is Transform)
                {
                    Console.WriteLine("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    return;
                }
                Retire(component);
                component.destroyed = true;
                component.go.components.Remove(component);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        /// <summary>OnDisable (if enabled) and OnDestroy (if it was ever awake); its coroutines and invokes stop.</summary>
        private static void Retire(Component c)
        {
            if (c.destroyed)
            {
                return;
            }
            Messages m = Messages.For(c.GetType());
            if (c.enabledSent)
            {
                c.enabledSent = false;
                Send(c, m.OnDisable);
            }
            if (c.awoken)
            {
                Send(c, m.OnDestroy);
            }
            if (c is MonoBehaviour mb)
            {
                StopRoutines(mb);
                CancelInvokes(mb, null);
            }
        }

        private static void CollectTree(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (Transform child in go.transform.children)
            {
                CollectTree(child.go, tree);
            }
        }

        #endregion

        #region Instantiate

        /// <summary>Instantiate: a GameObject (or a component's object) is deep-copied with its children and components; references inside the copied hierarchy point to the copies.</summary>
        internal static Object Clone(Object original, Transform parent, bool setPose, Vector3 position, Quaternion rotation)
        {
            if (!original)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject sourceRoot = original is GameObject g ? g : (original as Component)?.go;
            if (sourceRoot == null)
            {
                Object copy = original.CloneRaw();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<Component> sources = new List<Component>();
            GameObject root = CopyTree(sourceRoot, map, sources);
            foreach (Component source in sources)
            {
                CopyFields(source, map[source], map);
            }
            if (parent != null)
            {
                root.transform.Attach(parent);
            }
            else if (setPose)
            {
                root.transform.localPosition = position;
                root.transform.localRotation = rotation;
            }
            else
            {
                root.transform.localPosition = sourceRoot.transform.position;
                root.transform.localRotation = sourceRoot.transform.rotation;
            }
            root.name = sourceRoot.name + "(Clone)";
            RefreshTree(root);
            return (Object)map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<object, object> map, List<Component> sources)
        {
            GameObject copy = new GameObject(source.name, source.transform.GetType());
            copy.activeSelfField = source.activeSelfField;
            copy.tag = source.tag;
            copy.layer = source.layer;
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            sources.Add(source.transform);
            for (int i = 1; i < source.components.Count; i++)
            {
                Component sc = source.components[i];
                Component cc = CreateComponent(copy, sc.GetType());
                if (sc is Behaviour sb)
                {
                    ((Behaviour)cc).enabledField = sb.enabledField;
                }
                map[sc] = cc;
                sources.Add(sc);
            }
            foreach (Transform child in source.transform.children)
            {
                CopyTree(child.go, map, sources).transform.Attach(copy.transform);
            }
            return copy;
        }

        /// <summary>The instance fields of a type and its bases, without the engine's own bookkeeping.</summary>
        private static FieldInfo[] FieldsOf(Type type)
        {
            if (!fieldCache.TryGetValue(type, out FieldInfo[] fields))
            {
                List<FieldInfo> list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    if (t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform))
                    {
                        continue;
                    }
                    list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
                }
                fields = list.ToArray();
                fieldCache[type] = fields;
            }
            return fields;
        }

        private static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            foreach (FieldInfo field in FieldsOf(source.GetType()))
            {
                field.SetValue(target, Remap(field.GetValue(source), map));
            }
        }

        /// <summary>Objects of the copied hierarchy map to their copies; arrays, lists, dictionaries, [Serializable] classes and structs holding references are copied with their contents remapped; anything else is shared.</summary>
        private static object Remap(object value, Dictionary<object, object> map)
        {
            if (value == null || value is string || value is Delegate)
            {
                return value;
            }
            if (value is Object unityObject)
            {
                return map.TryGetValue(unityObject, out object mapped) ? mapped : unityObject;
            }
            Type type = value.GetType();
            if (type.IsValueType)
            {
                if (!HasReferences(type))
                {
                    return value;
                }
                object copy = RuntimeHelpers.GetUninitializedObject(type);
                CopyFields(value, copy, map);
                return copy;
            }
            if (map.TryGetValue(value, out object done))
            {
                return done;
            }
            if (value is Array array && array.Rank == 1)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                map[value] = copy;
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(Remap(array.GetValue(i), map), i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)value;
                IList copy = (IList)Activator.CreateInstance(type, list.Count);
                map[value] = copy;
                foreach (object item in list)
                {
                    copy.Add(Remap(item, map));
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                IDictionary copy = (IDictionary)Activator.CreateInstance(type);
                map[value] = copy;
                foreach (DictionaryEntry entry in (IDictionary)value)
                {
                    copy[Remap(entry.Key, map)] = Remap(entry.Value, map);
                }
                return copy;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly)
            {
                object copy = RuntimeHelpers.GetUninitializedObject(type);
                map[value] = copy;
                CopyFields(value, copy, map);
                return copy;
            }
            return value;
        }

        private static bool HasReferences(Type type)
        {
            if (type.IsPrimitive || type.IsEnum)
            {
                return false;
            }
            if (!structHasReferences.TryGetValue(type, out bool result))
            {
                structHasReferences[type] = false;
                foreach (FieldInfo field in FieldsOf(type))
                {
                    if (!field.FieldType.IsValueType ? field.FieldType != typeof(string) : HasReferences(field.FieldType))
                    {
                        result = true;
                    }
                }
                structHasReferences[type] = result;
            }
            return result;
        }

        #endregion

        internal static void Reset()
        {
            // unloading the scene: OnDisable and OnDestroy for every live script first
            foreach (GameObject go in objects.ToArray())
            {
                if (go.transform.parent == null)
                {
                    DestroyNow(go);
                }
            }
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                }
            }
            objects.Clear();
            scripts.Clear();
            updaters.Clear();
            lateUpdaters.Clear();
            fixedUpdaters.Clear();
            pendingStarts.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroys.Clear();
            anyDestroyed = false;
        }
    }
}
