// Stand-in for the engine API (headless): the frame loop, messages, invokes, coroutines, cloning,
// destruction, scene loading, trigger and mouse events, and the host's controls (class Engine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        private class Invocation
        {
            public MonoBehaviour Target;
            public string Method;
            public double Due;
            public float Rate;
        }

        private class SceneEntry
        {
            public int Index;
            public string Name;
            public Action Build;
        }

        private const double Epsilon = 1e-6;
        private const BindingFlags DeclaredInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // Scene objects and their components in creation order; assets (prefabs) are in neither.
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<Component> Components = new List<Component>();
        internal static bool Building;
        internal static int Frame;

        private static readonly List<SceneEntry> _scenes = new List<SceneEntry>();
        private static readonly Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>();
        private static readonly List<Invocation> _invokes = new List<Invocation>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<Object> _pendingDestroy = new List<Object>();
        private static readonly List<KeyValuePair<Object, double>> _timedDestroy = new List<KeyValuePair<Object, double>>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> _methods = new Dictionary<(Type, string, int), MethodInfo>();
        private static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();
        private static HashSet<(BoxCollider2D, BoxCollider2D)> _overlapping = new HashSet<(BoxCollider2D, BoxCollider2D)>();
        private static SceneEntry _pendingScene;
        private static SceneEntry _activeScene;
        private static GameObject _mouseTarget;

        public static bool PointerOverUI { get; set; }
        public static bool QuitRequested { get; internal set; }

        public static void RegisterScene(int index, string name, Action build)
        {
            _scenes.RemoveAll(s => s.Index == index || s.Name == name);
            _scenes.Add(new SceneEntry { Index = index, Name = name, Build = build });
        }

        public static GameObject Prefab(string name)
        {
            return new GameObject(name, false);
        }

        public static void RegisterPrefab(string path, GameObject prefab)
        {
            _prefabs[path] = prefab;
        }

        public static void SetMousePosition(Vector3 screenPosition)
        {
            Input._mousePosition = screenPosition;
        }

        public static void SetMouseButton(bool down)
        {
            Input._held = down;
            if (down)
            {
                Input._pressed = true;
            }
            else
            {
                Input._released = true;
            }
        }

        public static void PressKey(KeyCode key, bool shift = false)
        {
            Input._pendingKeys.Add(key);
            Input._pendingShift |= shift;
        }

        /// <summary>
        /// Every frame here lasts a fixed 0.02 s, so Run(1) steps 50 frames and Run(0.5) steps 25.
        /// In Unity a frame lasts as long as it really takes.
        /// </summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds * 50);
            for (int i = 0; i < frames; i++)
            {
                Step();
            }
        }

        /// <summary>
        /// Unity sends physics trigger and OnMouse messages before Update. Here they follow Update,
        /// invokes and coroutines, so what they change is seen by Update only on the next frame.
        /// </summary>
        public static void Step()
        {
            Frame++;
            Time.Advance();
            Input.BeginFrame();
            // Start for behaviours not yet started (those made by a Start are started in the same pass).
            for (int i = 0; i < Components.Count; i++)
            {
                if (Components[i] is MonoBehaviour b && !b._started && b._awoken && !b._destroyed && b.isActiveAndEnabled)
                {
                    b._started = true;
                    Send(b, "Start", null);
                }
            }
            foreach (Component c in Components.ToArray())
            {
                if (c is MonoBehaviour b && b._started && !b._destroyed && b.isActiveAndEnabled)
                {
                    Send(b, "Update", null);
                }
            }
            RunInvokes();
            RunCoroutines();
            CheckTriggers();
            SendMouseMessages();
            DestroyPending();
            LoadPendingScene();
        }

        public static void Reset()
        {
            foreach (GameObject go in Objects.ToArray())
            {
                if (go.transform._parent == null)
                {
                    DestroyNow(go);
                }
            }
            Objects.Clear();
            Components.Clear();
            _invokes.Clear();
            _coroutines.Clear();
            _pendingDestroy.Clear();
            _timedDestroy.Clear();
            _overlapping.Clear();
            _scenes.Clear();
            _prefabs.Clear();
            _pendingScene = null;
            _activeScene = null;
            _mouseTarget = null;
            Building = false;
            Frame = 0;
            PointerOverUI = false;
            QuitRequested = false;
            Input.Reset();
            Time.Reset();
        }

        // Messages: found by name at any access level, the most derived declaration.
        internal static MethodInfo FindMethod(Type type, string name, int argumentCount)
        {
            var key = (type, name, argumentCount);
            if (!_methods.TryGetValue(key, out MethodInfo found))
            {
                for (Type t = type; t != null && found == null; t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(DeclaredInstance))
                    {
                        if (m.Name == name && m.GetParameters().Length == argumentCount)
                        {
                            found = m;
                            break;
                        }
                    }
                }
                _methods[key] = found;
            }
            return found;
        }

        internal static bool Send(MonoBehaviour target, string message, object argument)
        {
            MethodInfo method = FindMethod(target.GetType(), message, argument == null ? 0 : 1);
            if (method == null)
            {
                return false;
            }
            // DoNotWrapExceptions lets an exception pass straight out of Step here. Unity instead
            // logs an exception thrown from a message and goes on with the other scripts and the
            // frame.
            object result = method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, argument == null ? null : new[] { argument }, null);
            if (result is IEnumerator routine)
            {
                StartCoroutine(target, routine);
            }
            return true;
        }

        private static void SendToObject(GameObject go, string message, object argument, bool enabledOnly)
        {
            foreach (Component c in go._components.ToArray())
            {
                if (c is MonoBehaviour b && !b._destroyed && (!enabledOnly || b._enabled))
                {
                    Send(b, message, argument);
                }
            }
        }

        internal static void Awaken(MonoBehaviour b)
        {
            b._awoken = true;
            Send(b, "Awake", null);
        }

        // Awake for every behaviour not yet awake in the active part of the hierarchy.
        internal static void Awaken(GameObject go)
        {
            if (go._destroyed || !go._inScene || !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go._components.ToArray())
            {
                if (c is MonoBehaviour b && !b._awoken && !b._destroyed)
                {
                    Awaken(b);
                }
            }
            foreach (Transform child in go.transform._children.ToArray())
            {
                Awaken(child.gameObject);
            }
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            bool active = go.activeInHierarchy;
            if (active && !wasActive && !Building)
            {
                Awaken(go);
            }
            else if (!active && wasActive)
            {
                StopCoroutines(go);
            }
        }

        internal static void MakeAsset(GameObject go)
        {
            SetInScene(go, false);
            Objects.RemoveAll(o => !o._inScene);
            Components.RemoveAll(c => !c._gameObject._inScene);
        }

        private static void SetInScene(GameObject go, bool inScene)
        {
            go._inScene = inScene;
            foreach (Transform child in go.transform._children)
            {
                SetInScene(child.gameObject, inScene);
            }
        }

        // Invokes, in scaled time.
        internal static void AddInvoke(MonoBehaviour target, string method, float time, float rate)
        {
            _invokes.Add(new Invocation { Target = target, Method = method, Due = Time._time + time, Rate = rate });
        }

        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            _invokes.RemoveAll(i => ReferenceEquals(i.Target, target) && (method == null || i.Method == method));
        }

        private static void RunInvokes()
        {
            var due = _invokes.FindAll(i => i.Due <= Time._time + Epsilon);
            due.Sort((a, b) => a.Due.CompareTo(b.Due));
            foreach (Invocation invocation in due)
            {
                while (_invokes.Contains(invocation) && invocation.Due <= Time._time + Epsilon)
                {
                    if (invocation.Rate > 0)
                    {
                        invocation.Due += invocation.Rate;
                    }
                    else
                    {
                        _invokes.Remove(invocation);
                    }
                    MethodInfo method = FindMethod(invocation.Target.GetType(), invocation.Method, 0);
                    if (method == null)
                    {
                        // A due invoke whose method is missing throws here; Unity logs an error
                        // instead.
                        throw new MissingMethodException(invocation.Target.GetType().Name, invocation.Method);
                    }
                    method.Invoke(invocation.Target, BindingFlags.DoNotWrapExceptions, null, null, null);
                }
            }
        }

        // Coroutines: yield null waits a frame, WaitForSeconds waits in scaled time; nested enumerators run inline.
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { Owner = owner };
            coroutine.Stack.Push(routine);
            if (Advance(coroutine))
            {
                _coroutines.Add(coroutine);
            }
            return coroutine;
        }

        private static bool Advance(Coroutine c)
        {
            while (c.Stack.Count > 0)
            {
                IEnumerator top = c.Stack.Peek();
                if (!top.MoveNext())
                {
                    c.Stack.Pop();
                    continue;
                }
                if (top.Current is IEnumerator inner)
                {
                    c.Stack.Push(inner);
                    continue;
                }
                c.Frame = Frame;
                c.WaitUntil = top.Current is WaitForSeconds wait ? Time._time + wait.seconds : 0;
                return true;
            }
            return false;
        }

        private static void RunCoroutines()
        {
            foreach (Coroutine c in _coroutines.ToArray())
            {
                if (!_coroutines.Contains(c) || c.Frame == Frame || c.WaitUntil > Time._time + Epsilon)
                {
                    continue;
                }
                bool running;
                try
                {
                    running = Advance(c);
                }
                catch
                {
                    // A coroutine that throws is dropped here and the exception leaves Step; Unity
                    // logs it and stops only that coroutine.
                    _coroutines.Remove(c);
                    throw;
                }
                if (!running)
                {
                    _coroutines.Remove(c);
                }
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            _coroutines.RemoveAll(c => ReferenceEquals(c.Owner, owner));
        }

        private static void StopCoroutines(GameObject go)
        {
            foreach (Component c in go._components)
            {
                if (c is MonoBehaviour b)
                {
                    StopCoroutines(b);
                }
            }
            foreach (Transform child in go.transform._children)
            {
                StopCoroutines(child.gameObject);
            }
        }

        // Destruction: at the end of the frame (or when its scaled time comes).
        internal static void Destroy(Object obj, float delay)
        {
            if ((object)obj == null)
            {
                return;
            }
            if (delay > 0)
            {
                _timedDestroy.Add(new KeyValuePair<Object, double>(obj, Time._time + delay));
            }
            else
            {
                _pendingDestroy.Add(obj);
            }
        }

        private static void DestroyPending()
        {
            var list = new List<Object>(_pendingDestroy);
            _pendingDestroy.Clear();
            foreach (var timed in _timedDestroy.ToArray())
            {
                if (timed.Value <= Time._time + Epsilon)
                {
                    list.Add(timed.Key);
                    _timedDestroy.Remove(timed);
                }
            }
            foreach (Object obj in list)
            {
                DestroyNow(obj);
            }
            if (list.Count > 0)
            {
                Objects.RemoveAll(o => o._destroyed);
                Components.RemoveAll(c => c._destroyed);
            }
        }

        private static void DestroyNow(Object obj)
        {
            if (obj._destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform._children.ToArray())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component c in go._components)
                {
                    DestroyComponent(c);
                }
                go.transform._parent?._children.Remove(go.transform);
                go._destroyed = true;
            }
            else if (obj is Component component && !(obj is Transform))
            {
                component._gameObject._components.Remove(component);
                DestroyComponent(component);
            }
            else
            {
                obj._destroyed = true;
            }
        }

        private static void DestroyComponent(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if ((object)b != null && b._awoken && !b._destroyed)
            {
                Send(b, "OnDestroy", null);
            }
            c._destroyed = true;
            if ((object)b != null)
            {
                CancelInvoke(b, null);
                StopCoroutines(b);
            }
        }

        // Scenes: loaded at the end of the frame.
        internal static void LoadScene(int index)
        {
            _pendingScene = _scenes.Find(s => s.Index == index) ?? throw new ArgumentException("No scene registered with index " + index);
        }

        internal static void LoadScene(string name)
        {
            _pendingScene = _scenes.Find(s => s.Name == name) ?? throw new ArgumentException("No scene registered with name " + name);
        }

        internal static SceneManagement.Scene ActiveScene()
        {
            return _activeScene == null ? new SceneManagement.Scene("", -1) : new SceneManagement.Scene(_activeScene.Name, _activeScene.Index);
        }

        internal static GameObject GetPrefab(string path)
        {
            return _prefabs.TryGetValue(path, out GameObject prefab) ? prefab : null;
        }

        private static void LoadPendingScene()
        {
            if (_pendingScene == null)
            {
                return;
            }
            SceneEntry scene = _pendingScene;
            _pendingScene = null;
            foreach (GameObject go in Objects.ToArray())
            {
                if (go.transform._parent == null && !go._dontDestroy)
                {
                    DestroyNow(go);
                }
            }
            Objects.RemoveAll(o => o._destroyed);
            Components.RemoveAll(c => c._destroyed);
            _activeScene = scene;
            Building = true;
            try
            {
                scene.Build();
            }
            finally
            {
                Building = false;
            }
            foreach (GameObject go in Objects.ToArray())
            {
                if (go.transform._parent == null)
                {
                    Awaken(go);
                }
            }
        }

        // Instantiate: the whole hierarchy, fields copied and remapped onto the clones.
        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion rotation)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var sources = new List<GameObject>();
            Collect(source, sources);
            foreach (GameObject s in sources)
            {
                var copy = new GameObject(s.name, false) { tag = s.tag };
                copy._activeSelf = s._activeSelf;
                copy.transform._localPosition = s.transform._localPosition;
                copy.transform._localScale = s.transform._localScale;
                copy.transform._rotation = s.transform._rotation;
                map[s] = copy;
                map[s.transform] = copy.transform;
                if (s != source)
                {
                    var copyParent = (Transform)map[s.transform._parent];
                    copy.transform._parent = copyParent;
                    copyParent._children.Add(copy.transform);
                }
                foreach (Component c in s._components)
                {
                    if (!(c is Transform))
                    {
                        var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                        cc._gameObject = copy;
                        copy._components.Add(cc);
                        map[c] = cc;
                    }
                }
            }
            foreach (var pair in new List<KeyValuePair<object, object>>(map))
            {
                if (pair.Key is Component c && !(c is Transform))
                {
                    CopyFields(c, (Component)pair.Value, map);
                }
            }
            var root = (GameObject)map[source];
            root.name = source.name + "(Clone)";
            if (position != null)
            {
                root.transform._localPosition = position.Value;
                root.transform._rotation = rotation;
            }
            else if (parent != null)
            {
                root.transform._parent = parent;
                parent._children.Add(root.transform);
            }
            else
            {
                root.transform._localPosition = source.transform.position;
            }
            if (parent == null || parent.gameObject._inScene)
            {
                foreach (GameObject s in sources)
                {
                    var copy = (GameObject)map[s];
                    copy._inScene = true;
                    Objects.Add(copy);
                    Components.AddRange(copy._components);
                }
                if (!Building)
                {
                    Awaken(root);
                }
            }
            return (Object)map[original];
        }

        private static void Collect(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform child in go.transform._children)
            {
                Collect(child.gameObject, list);
            }
        }

        private static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            if (from is Behaviour behaviour)
            {
                ((Behaviour)to)._enabled = behaviour._enabled;
            }
            // Every instance field between the component's type and MonoBehaviour is copied,
            // private and delegate fields included. Unity's Instantiate copies only serialized
            // fields and leaves the rest at their initial values.
            for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                if (!_fields.TryGetValue(t, out FieldInfo[] fields))
                {
                    fields = t.GetFields(DeclaredInstance);
                    _fields[t] = fields;
                }
                foreach (FieldInfo field in fields)
                {
                    object value = field.GetValue(from);
                    // Dictionaries, sets, queues: not serialized, so the clone keeps its own (from its initializer).
                    if (value != null && value.GetType().Namespace == "System.Collections.Generic" && !(value is IList))
                    {
                        continue;
                    }
                    field.SetValue(to, Remap(value, map));
                }
            }
        }

        private static object Remap(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out object clone) ? clone : o;
                case Array array:
                    var arrayCopy = (Array)array.Clone();
                    if (!array.GetType().GetElementType().IsValueType)
                    {
                        if (array.Rank == 1)
                        {
                            for (int i = 0; i < array.Length; i++)
                            {
                                arrayCopy.SetValue(Remap(array.GetValue(i), map), i);
                            }
                        }
                        else if (array.Rank == 2)
                        {
                            for (int i = 0; i < array.GetLength(0); i++)
                            {
                                for (int j = 0; j < array.GetLength(1); j++)
                                {
                                    arrayCopy.SetValue(Remap(array.GetValue(i, j), map), i, j);
                                }
                            }
                        }
                    }
                    return arrayCopy;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var listCopy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list)
                    {
                        listCopy.Add(Remap(item, map));
                    }
                    return listCopy;
                case Events.UnityEvent unityEvent:
                    return unityEvent.Copy(d => (Events.UnityAction)RemapDelegate(d, map));
                case Delegate del:
                    return RemapDelegate(del, map);
                default:
                    return value;
            }
        }

        private static Delegate RemapDelegate(Delegate del, Dictionary<object, object> map)
        {
            Delegate[] list = del.GetInvocationList();
            for (int i = 0; i < list.Length; i++)
            {
                if (list[i].Target != null && map.TryGetValue(list[i].Target, out object target))
                {
                    list[i] = Delegate.CreateDelegate(list[i].GetType(), target, list[i].Method);
                }
            }
            return Delegate.Combine(list);
        }

        // Physics: newly overlapping box pairs (one a trigger) get OnTriggerEnter2D on both objects.
        private static List<BoxCollider2D> ActiveBoxes()
        {
            var boxes = new List<BoxCollider2D>();
            foreach (Component c in Components)
            {
                if (c is BoxCollider2D box && !box._destroyed && box.isActiveAndEnabled)
                {
                    boxes.Add(box);
                }
            }
            return boxes;
        }

        /// <summary>
        /// Only BoxCollider2D pairs are tested, with no Rigidbody2D needed, and only
        /// OnTriggerEnter2D is sent. Unity needs a Rigidbody2D on one side and also sends
        /// OnTriggerStay2D and OnTriggerExit2D.
        /// </summary>
        private static void CheckTriggers()
        {
            List<BoxCollider2D> boxes = ActiveBoxes();
            var now = new HashSet<(BoxCollider2D, BoxCollider2D)>();
            var entered = new List<(BoxCollider2D, BoxCollider2D)>();
            for (int i = 0; i < boxes.Count; i++)
            {
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    BoxCollider2D a = boxes[i];
                    BoxCollider2D b = boxes[j];
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && a.Overlaps(b))
                    {
                        now.Add((a, b));
                        if (!_overlapping.Contains((a, b)))
                        {
                            entered.Add((a, b));
                        }
                    }
                }
            }
            _overlapping = now;
            foreach (var (a, b) in entered)
            {
                SendToObject(a.gameObject, "OnTriggerEnter2D", b, false);
                SendToObject(b.gameObject, "OnTriggerEnter2D", a, false);
            }
        }

        // Mouse: the press goes to the box under the pointer nearest the camera, the release to the same object.
        private static void SendMouseMessages()
        {
            // Only OnMouseDown and OnMouseUp are sent; Unity also sends OnMouseEnter, OnMouseOver,
            // OnMouseExit, OnMouseDrag and OnMouseUpAsButton.
            if (Input._down)
            {
                _mouseTarget = ObjectUnderPointer();
                if (_mouseTarget)
                {
                    SendToObject(_mouseTarget, "OnMouseDown", null, true);
                }
            }
            if (Input._up)
            {
                if (_mouseTarget)
                {
                    SendToObject(_mouseTarget, "OnMouseUp", null, true);
                }
                _mouseTarget = null;
            }
        }

        private static GameObject ObjectUnderPointer()
        {
            Camera camera = Camera.main;
            if (camera == null)
            {
                return null;
            }
            Vector3 point = camera.ScreenToWorldPoint(Input.mousePosition);
            BoxCollider2D best = null;
            foreach (BoxCollider2D box in ActiveBoxes())
            {
                if (!box.Contains(point))
                {
                    continue;
                }
                float z = box.transform.position.z;
                float bestZ = best == null ? 0 : best.transform.position.z;
                if (best == null || z < bestZ || (z == bestZ && box.Area < best.Area))
                {
                    best = box;
                }
            }
            return best == null ? null : best.gameObject;
        }
    }

    public static class Time
    {
        internal static double _time;
        internal static double _unscaledTime;
        private static float _timeScale = 1;

        public static float time => (float)_time;
        public static float unscaledTime => (float)_unscaledTime;
        public static float deltaTime { get; private set; } = 0.02f;

        public static float timeScale
        {
            get { return _timeScale; }
            set { _timeScale = value; }
        }

        /// <summary>
        /// Each frame adds exactly 0.02 s of unscaled time and 0.02 × timeScale of scaled time, so
        /// at timeScale 0.5 deltaTime is 0.01. Unity measures the real frame time for both.
        /// </summary>
        internal static void Advance()
        {
            deltaTime = 0.02f * _timeScale;
            _time += deltaTime;
            _unscaledTime += 0.02;
        }

        internal static void Reset()
        {
            _time = 0;
            _unscaledTime = 0;
            _timeScale = 1;
            deltaTime = 0.02f;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour Owner;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal int Frame;
        internal double WaitUntil;
    }
}
