// Stand-in for the Unity engine's runtime: the host-facing side (scene builders, frames) and the
// work the engine does between frames (life cycle by name, coroutines, Invoke, trigger overlaps,
// Destroy at the end of the frame, level loads, Instantiate). See README.md.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Engine
    {
        const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        static readonly List<GameObject> _objects = new List<GameObject>();
        static readonly List<List<Component>> _building = new List<List<Component>>();
        static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<float, Object>> _destroys = new List<KeyValuePair<float, Object>>();
        static readonly List<Invocation> _invokes = new List<Invocation>();
        static readonly HashSet<Tuple<Collider, Collider>> _overlaps = new HashSet<Tuple<Collider, Collider>>();
        static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
        static readonly List<string> _sceneOrder = new List<string>();
        static readonly Dictionary<Tuple<Type, string>, MethodInfo> _methods = new Dictionary<Tuple<Type, string>, MethodInfo>();
        static string _pendingLevel;

        class Invocation
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Time;
        }

        /// <summary>The frame length used by Run.</summary>
        public static float FrameTime = 1f / 30f;

        /// <summary>Registers a scene builder under the name the code loads it by.</summary>
        public static void RegisterScene(string name, Action build)
        {
            if (!_scenes.ContainsKey(name)) _sceneOrder.Add(name);
            _scenes[name] = build;
        }

        /// <summary>Loads a scene now: the scene's objects go (not those kept), the builder runs.</summary>
        public static void LoadScene(string name)
        {
            if (!_scenes.ContainsKey(name))
            {
                Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (GameObject go in _objects.ToArray())
            {
                if (go._transform._parent == null && !go.transform.root.gameObject._keep) DestroyNow(go);
            }
            Application._loadedLevelName = name;
            Application._loadedLevel = _sceneOrder.IndexOf(name);
            Build(_scenes[name]);
        }

        internal static void RequestLoad(string name) { _pendingLevel = name; }
        internal static string SceneName(int index) { return index >= 0 && index < _sceneOrder.Count ? _sceneOrder[index] : null; }

        /// <summary>
        /// Runs a builder with Awake/OnEnable held back until it has set the fields, as the
        /// engine's deserialisation does.
        /// </summary>
        public static void Build(Action build)
        {
            _building.Add(new List<Component>());
            try
            {
                build();
            }
            finally
            {
                List<Component> pending = _building[_building.Count - 1];
                _building.RemoveAt(_building.Count - 1);
                foreach (Component c in pending) c._pending = false;
                foreach (Component c in pending) Wake(c);
            }
        }

        /// <summary>Makes a prefab: an object outside the scene that gets no life cycle until cloned.</summary>
        public static GameObject MakeAsset(GameObject go)
        {
            go._isAsset = true;
            _objects.Remove(go);
            foreach (Transform child in go.transform) MakeAsset(child.gameObject);
            return go;
        }

        /// <summary>Runs one frame of deltaTime seconds.</summary>
        public static void Step(float deltaTime)
        {
            Time._deltaTime = deltaTime;
            Time._time += deltaTime;
            Time._frameCount++;
            WWW.Settle();
            Input.BeginFrame();

            // Each frame calls Start, Update and LateUpdate and nothing else. Unity also calls
            // FixedUpdate on its fixed timestep and OnGUI, but this stub never calls either, so
            // code placed in them does not run here.
            foreach (MonoBehaviour b in Live())
            {
                if (b._started || !b._awoken || !b.isActiveAndEnabled || b._destroyed) continue;
                b._started = true;
                object r = CallByName(b, "Start", null);
                if (r is IEnumerator) StartCoroutine(b, (IEnumerator)r);
            }
            foreach (MonoBehaviour b in Live())
            {
                if (b._started && b.isActiveAndEnabled && !b._destroyed) CallByName(b, "Update", null);
            }
            foreach (Invocation inv in _invokes.ToArray())
            {
                if (inv.Time > Time._time + 1e-5f || !_invokes.Contains(inv)) continue;
                _invokes.Remove(inv);
                if (!inv.Owner._destroyed) CallByName(inv.Owner, inv.Method, null);
            }
            RunCoroutines(false);
            foreach (MonoBehaviour b in Live())
            {
                if (b._started && b.isActiveAndEnabled && !b._destroyed) CallByName(b, "LateUpdate", null);
            }
            CheckTriggers();
            AudioSource.Advance(deltaTime);
            RunCoroutines(true);

            foreach (KeyValuePair<float, Object> d in _destroys.ToArray())
            {
                if (d.Key > Time._time + 1e-5f) continue;
                _destroys.Remove(d);
                if (!d.Value._destroyed) DestroyNow(d.Value);
            }
            if (_pendingLevel != null)
            {
                string level = _pendingLevel;
                _pendingLevel = null;
                LoadScene(level);
            }
        }

        /// <summary>Runs frames for the given game time.</summary>
        public static void Run(float seconds)
        {
            float end = Time._time + seconds - 1e-4f;
            while (Time._time < end) Step(Math.Min(FrameTime, Math.Max(end - Time._time + 1e-4f, 1e-4f)));
        }

        /// <summary>Every scene object goes, kept ones too, and time starts again: for a fresh start.</summary>
        public static void Reset()
        {
            foreach (GameObject go in _objects.ToArray()) if (!go._destroyed) DestroyNow(go);
            _objects.Clear();
            _coroutines.Clear();
            _destroys.Clear();
            _invokes.Clear();
            _overlaps.Clear();
            _pendingLevel = null;
            Time._time = 0;
            Time._frameCount = 0;
            Application._loadedLevelName = "";
            Application._loadedLevel = -1;
            AudioSource.Reset();
        }

        internal static IEnumerable<GameObject> SceneObjects() { return _objects.Where(g => !g._destroyed).ToArray(); }

        static IEnumerable<MonoBehaviour> Live()
        {
            return _objects.ToArray().Where(g => !g._destroyed && g.activeInHierarchy)
                .SelectMany(g => g._components.ToArray()).OfType<MonoBehaviour>();
        }

        internal static void Register(GameObject go) { _objects.Add(go); }

        internal static Component AddComponent(GameObject go, Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type t in new[] { req.m_Type0, req.m_Type1 })
                {
                    if (t != null && go.GetComponent(t) == null) AddComponent(go, t);
                }
            }
            // The component gets its object only after its constructor: the engine refuses
            // gameObject there.
            Component c = (Component)Activator.CreateInstance(type, true);
            c._gameObject = go;
            go._components.Add(c);
            if (_building.Count > 0)
            {
                c._pending = true;
                _building[_building.Count - 1].Add(c);
            }
            else
            {
                Wake(c);
            }
            return c;
        }

        static void Wake(Component c)
        {
            if (c._destroyed || c._gameObject._isAsset || !c._gameObject.activeInHierarchy) return;
            if (!c._awoken)
            {
                c._awoken = true;
                CallByName(c, "Awake", null);
            }
            if (c is Behaviour && ((Behaviour)c).enabled && !c._enabledCalled && !c._destroyed && c._gameObject.activeInHierarchy)
            {
                c._enabledCalled = true;
                CallByName(c, "OnEnable", null);
            }
        }

        static void Sleep(Component c)
        {
            if (!c._enabledCalled) return;
            c._enabledCalled = false;
            CallByName(c, "OnDisable", null);
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            if (go._isAsset) return;
            List<Component> all = new List<Component>();
            Walk(go, all);
            foreach (Component c in all)
            {
                if (c._pending) continue;
                if (active) Wake(c);
                else Sleep(c);
            }
        }

        static void Walk(GameObject go, List<Component> all)
        {
            if (!go._activeSelf && all.Count > 0) return;
            all.AddRange(go._components.ToArray());
            foreach (Transform child in go.transform) if (child.gameObject._activeSelf) Walk(child.gameObject, all);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b._pending || b._gameObject._isAsset || !b._gameObject.activeInHierarchy) return;
            if (b.enabled) Wake(b);
            else Sleep(b);
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            _destroys.Add(new KeyValuePair<float, Object>(Time._time + delay, obj));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj._destroyed) return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                foreach (Transform child in go.transform) DestroyNow(child.gameObject);
                // Every component hears OnDestroy while its siblings are still there.
                Component[] components = go._components.Where(c => !(c is Transform)).ToArray();
                foreach (Component c in components) Unload(c);
                foreach (Component c in components)
                {
                    c._destroyed = true;
                    go._components.Remove(c);
                }
                if (go._transform._parent != null) go._transform._parent._children.Remove(go._transform);
                go._transform._destroyed = true;
                go._destroyed = true;
                _objects.Remove(go);
                return;
            }
            Component comp = (Component)obj;
            if (comp is Transform)
            {
                DestroyNow(comp.gameObject);
                return;
            }
            Unload(comp);
            comp._destroyed = true;
            comp._gameObject._components.Remove(comp);
        }

        /// <summary>OnDisable and OnDestroy, for a component that has woken.</summary>
        static void Unload(Component comp)
        {
            if (comp._awoken && !comp._gameObject._isAsset)
            {
                Sleep(comp);
                CallByName(comp, "OnDestroy", null);
            }
        }

        /// <summary>Calls a method by name, any access, with or without its one argument.</summary>
        internal static object CallByName(object target, string name, object arg)
        {
            MethodInfo m = FindMethod(target.GetType(), name);
            if (m == null) return null;
            object[] args = m.GetParameters().Length == 0 ? null : new[] { arg };
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        static MethodInfo FindMethod(Type type, string name)
        {
            Tuple<Type, string> key = Tuple.Create(type, name);
            MethodInfo found;
            if (_methods.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                found = t.GetMethods(AnyInstance | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod)
                    .OrderBy(m => m.GetParameters().Length).FirstOrDefault();
            }
            _methods[key] = found;
            return found;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(owner, routine);
            owner._coroutines.Add(c);
            _coroutines.Add(c);
            Advance(c);
            return c;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in _coroutines.ToArray())
            {
                if (c._done || c._owner._destroyed || !c._owner.gameObject.activeInHierarchy)
                {
                    Finish(c);
                    continue;
                }
                if (c._atEndOfFrame != endOfFrame) continue;
                object w = c._wait;
                bool ready;
                if (w is WaitForSeconds) ready = Time._time + 1e-5f >= c._resumeTime;
                else if (w is WWW) ready = ((WWW)w).isDone;
                else if (w is Coroutine) ready = ((Coroutine)w)._done;
                else if (w is WaitForEndOfFrame) ready = true;
                else ready = Time._frameCount >= c._resumeFrame;
                if (ready) Advance(c);
            }
        }

        static void Advance(Coroutine c)
        {
            while (true)
            {
                if (c._done || c._stack.Count == 0)
                {
                    Finish(c);
                    return;
                }
                IEnumerator top = c._stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(c);
                    return;
                }
                if (!more)
                {
                    c._stack.Pop();
                    continue;
                }
                object cur = top.Current;
                if (cur is IEnumerator)
                {
                    c._stack.Push((IEnumerator)cur);
                    continue;
                }
                c._wait = cur;
                c._atEndOfFrame = cur is WaitForEndOfFrame;
                c._resumeFrame = Time._frameCount + 1;
                if (cur is WaitForSeconds) c._resumeTime = Time._time + ((WaitForSeconds)cur)._seconds;
                return;
            }
        }

        static void Finish(Coroutine c)
        {
            c._done = true;
            _coroutines.Remove(c);
            c._owner._coroutines.Remove(c);
        }

        internal static void ScheduleInvoke(MonoBehaviour owner, string method, float delay)
        {
            _invokes.Add(new Invocation { Owner = owner, Method = method, Time = Time._time + delay });
        }

        /// <summary>
        /// This stub sends only OnTriggerEnter, never OnTriggerStay or OnTriggerExit as Unity does.
        /// It tests overlap with axis-aligned bounds rather than the colliders' real shapes. It
        /// needs no Rigidbody on either object, where Unity needs one for trigger events. It checks
        /// once a frame after LateUpdate rather than in the physics step.
        /// </summary>
        static void CheckTriggers()
        {
            List<Collider> colliders = SceneObjects().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.GetComponents<Collider>()).Where(c => c.enabled).ToList();
            HashSet<Tuple<Collider, Collider>> now = new HashSet<Tuple<Collider, Collider>>();
            foreach (Collider a in colliders)
            {
                if (!a.isTrigger) continue;
                foreach (Collider b in colliders)
                {
                    if (a == b || a.gameObject == b.gameObject || !a.bounds.Intersects(b.bounds)) continue;
                    Tuple<Collider, Collider> pair = Tuple.Create(a, b);
                    now.Add(pair);
                    if (_overlaps.Contains(pair)) continue;
                    a.gameObject.SendMessage("OnTriggerEnter", b, SendMessageOptions.DontRequireReceiver);
                    if (!b.isTrigger) b.gameObject.SendMessage("OnTriggerEnter", a, SendMessageOptions.DontRequireReceiver);
                }
            }
            _overlaps.Clear();
            _overlaps.UnionWith(now);
        }

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = null;
            Build(() =>
            {
                root = CloneTree(source, null, map);
                root.name = source.name + "(Clone)";
                root.transform.position = position ?? source.transform.position;
                root.transform.rotation = rotation ?? source.transform.rotation;
                root.transform.localScale = source.transform.localScale;
                foreach (KeyValuePair<Object, Object> pair in map)
                {
                    if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
                }
            });
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy._activeSelf = source._activeSelf;
            copy.layer = source.layer;
            copy.tag = source.tag;
            if (parent != null) copy.transform.SetParent(parent, false);
            copy.transform._localPosition = source.transform._localPosition;
            copy.transform._localRotation = source.transform._localRotation;
            copy.transform._localScale = source.transform._localScale;
            foreach (Component c in source._components)
            {
                if (c is Transform || c._destroyed) continue;
                // A component that a [RequireComponent] already added to the copy is reused.
                Component added = copy._components.FirstOrDefault(a => a.GetType() == c.GetType() && !map.ContainsValue(a));
                map[c] = added ?? AddComponent(copy, c.GetType());
            }
            foreach (Transform child in source.transform) CloneTree(child.gameObject, copy.transform, map);
            return copy;
        }

        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(AnyInstance | BindingFlags.DeclaredOnly))
                {
                    if (!Serialised(f)) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
        }

        static bool Serialised(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsDefined(typeof(CompilerGeneratedAttribute), false)) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value == null) return null;
            Object o = value as Object;
            if (o != null)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Type type = value.GetType();
            if (type.IsArray)
            {
                Array src = (Array)value;
                Array dst = Array.CreateInstance(type.GetElementType(), src.Length);
                for (int i = 0; i < src.Length; i++) dst.SetValue(Remap(src.GetValue(i), map), i);
                return dst;
            }
            if (value is IList && type.IsGenericType)
            {
                IList dst = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value) dst.Add(Remap(item, map));
                return dst;
            }
            if (type.IsClass && type != typeof(string) && type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type))
            {
                object copy = RuntimeHelpers.GetUninitializedObject(type);
                foreach (FieldInfo f in type.GetFields(AnyInstance)) f.SetValue(copy, Remap(f.GetValue(value), map));
                return copy;
            }
            // Any other class value is handed over as it is. So a public field of a type Unity
            // does not serialise, such as a Dictionary, ends up in the clone pointing at the
            // original's object. Unity's Instantiate leaves such a field as the clone's own
            // initialiser made it.
            return value;
        }
    }

    public static class Time
    {
        internal static float _time, _deltaTime;
        internal static int _frameCount;
        public static float time { get { return _time; } }
        public static float deltaTime { get { return _deltaTime; } }
        public static int frameCount { get { return _frameCount; } }
    }
}
