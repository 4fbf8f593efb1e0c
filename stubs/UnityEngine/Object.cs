// Stand-in for the engine API (headless): objects, game objects, components, transforms and behaviours.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool _destroyed;
        private string _name;

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a._destroyed;
            bool bNull = (object)b == null || b._destroyed;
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
            return (object)o != null && !o._destroyed;
        }

        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other) || (other == null && _destroyed);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Prints the short type name, such as "Tower (GameObject)", unlike Unity, which prints the
        /// full name, such as "Tower (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString()
        {
            return name + " (" + GetType().Name + ")";
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Engine.Clone(original, null, null, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Engine.Clone(original, parent, null, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Engine.Clone(original, null, position, rotation);
        }

        public static void Destroy(Object obj)
        {
            Engine.Destroy(obj, 0);
        }

        public static void Destroy(Object obj, float t)
        {
            Engine.Destroy(obj, t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            go.transform.root.gameObject._dontDestroy = true;
        }

        public static T FindObjectOfType<T>()
        {
            T[] found = FindObjectsOfType<T>();
            return found.Length > 0 ? found[0] : default;
        }

        /// <summary>
        /// Any T is accepted here, interfaces included, while the generic form in Unity takes only
        /// types derived from Object.
        /// </summary>
        public static T[] FindObjectsOfType<T>()
        {
            var result = new List<T>();
            if (typeof(T) == typeof(GameObject))
            {
                foreach (GameObject go in Engine.Objects)
                {
                    if (!go._destroyed && go.activeInHierarchy)
                    {
                        result.Add((T)(object)go);
                    }
                }
                return result.ToArray();
            }
            foreach (Component c in Engine.Components)
            {
                if (c is T t && !c._destroyed && c.gameObject.activeInHierarchy)
                {
                    result.Add(t);
                }
            }
            return result.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal bool _inScene;
        internal bool _dontDestroy;

        public GameObject(string name) : this(name, true)
        {
        }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            transform = new Transform();
            transform._gameObject = this;
            _components.Add(transform);
            _inScene = inScene;
            if (inScene)
            {
                Engine.Objects.Add(this);
                Engine.Components.Add(transform);
            }
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted as a tag, unlike Unity, which throws when the tag is not defined
        /// in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && (transform._parent == null || transform._parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            _activeSelf = value;
            Engine.ActiveChanged(this, was);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in _components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default;
        }

        public T[] GetComponents<T>()
        {
            var result = new List<T>();
            foreach (Component c in _components)
            {
                if (c is T t)
                {
                    result.Add(t);
                }
            }
            return result.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            T found = GetComponent<T>();
            if (found != null)
            {
                return found;
            }
            foreach (Transform child in transform._children)
            {
                if (child.gameObject._activeSelf)
                {
                    found = child.gameObject.GetComponentInChildren<T>();
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return default;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (!_components.Exists(c => require.m_Type0.IsInstanceOfType(c)))
                {
                    AddComponent(require.m_Type0);
                }
            }
            var component = (Component)Activator.CreateInstance(type, true);
            component._gameObject = this;
            _components.Add(component);
            if (_inScene)
            {
                Engine.Components.Add(component);
                if (activeInHierarchy && !Engine.Building && component is MonoBehaviour behaviour)
                {
                    Engine.Awaken(behaviour);
                }
            }
            return component;
        }

        /// <summary>
        /// The name is matched whole, so a "/" is just part of it, unlike Unity, which reads "/" as
        /// a path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.Objects)
            {
                if (!go._destroyed && go.name == name && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }

        /// <summary>
        /// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.Objects.FindAll(go => !go._destroyed && go.tag == tag && go.activeInHierarchy).ToArray();
        }
    }

    public class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject.transform;

        public override string name
        {
            get { return _gameObject.name; }
            set { _gameObject.name = value; }
        }

        public string tag
        {
            get { return _gameObject.tag; }
            set { _gameObject.tag = value; }
        }

        public T GetComponent<T>()
        {
            return _gameObject.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return _gameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return _gameObject.GetComponentInChildren<T>();
        }
    }

    public enum Space
    {
        World,
        Self
    }

    public class Transform : Component
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        internal Vector3 _localPosition;
        internal Vector3 _localScale = Vector3.one;
        internal Quaternion _rotation = Quaternion.identity;

        internal Transform()
        {
        }

        public Vector3 localPosition
        {
            get { return _localPosition; }
            set { _localPosition = value; }
        }

        // World position = parent's world position + localPosition (parent rotation and scale not applied).
        public Vector3 position
        {
            get { return _parent == null ? _localPosition : _parent.position + _localPosition; }
            set { _localPosition = _parent == null ? value : value - _parent.position; }
        }

        public Vector3 localScale
        {
            get { return _localScale; }
            set { _localScale = value; }
        }

        /// <summary>
        /// This is the object's own rotation, not combined with its parents', unlike Unity, where
        /// rotation is the world rotation. Translate in Self space uses this same value.
        /// </summary>
        public Quaternion rotation
        {
            get { return _rotation; }
            set { _rotation = value; }
        }

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value); }
        }

        public Transform root => _parent == null ? this : _parent.root;
        public int childCount => _children.Count;

        public Transform GetChild(int index)
        {
            return _children[index];
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            bool was = gameObject.activeInHierarchy;
            Vector3 world = position;
            _parent?._children.Remove(this);
            _parent = parent;
            parent?._children.Add(this);
            if (worldPositionStays)
            {
                position = world;
            }
            if (parent != null && !parent.gameObject._inScene && gameObject._inScene)
            {
                Engine.MakeAsset(gameObject);
            }
            Engine.ActiveChanged(gameObject, was);
        }

        /// <summary>
        /// Only direct children are searched, by whole name, unlike Unity, which also follows a
        /// path such as "a/b".
        /// </summary>
        public Transform Find(string name)
        {
            return _children.Find(child => child.name == name);
        }

        public void Translate(Vector3 translation)
        {
            Translate(translation, Space.Self);
        }

        public void Translate(float x, float y, float z)
        {
            Translate(new Vector3(x, y, z), Space.Self);
        }

        public void Translate(Vector3 translation, Space relativeTo)
        {
            _localPosition += relativeTo == Space.Self ? _rotation * translation : translation;
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            _rotation = _rotation * Quaternion.Euler(xAngle, yAngle, zAngle);
        }
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;

        /// <summary>
        /// This setter only stores the flag and calls no OnEnable or OnDisable, unlike Unity.
        /// </summary>
        public bool enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        public bool isActiveAndEnabled => _enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken;
        internal bool _started;

        public void Invoke(string methodName, float time)
        {
            Engine.AddInvoke(this, methodName, time, 0);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke()
        {
            Engine.CancelInvoke(this, null);
        }

        public void CancelInvoke(string methodName)
        {
            Engine.CancelInvoke(this, methodName);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine);
        }
    }
}
