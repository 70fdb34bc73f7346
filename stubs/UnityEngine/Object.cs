// Stand-in for Unity's engine: objects, game objects, components, transforms, behaviours, cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        internal int id = ++lastId;
        internal bool destroyed;
        string objName = "";

        internal virtual bool IsDead => destroyed;
        public virtual string name { get => objName; set => objName = value; }
        public int GetInstanceID() => id;
        internal void NewId() => id = ++lastId;

        public static bool operator ==(Object a, Object b)
        {
            if (a is null) return b is null || b.IsDead;
            if (b is null) return a.IsDead;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o is not null && !o.IsDead;
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj)
        {
            if (obj) Engine.pendingDestroy.Add(obj);
        }

        /// <summary>
        /// Unity's Instantiate also clones other objects, such as ScriptableObjects. This stub
        /// accepts only a GameObject or a Component and throws ArgumentException for anything else.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject root = original is GameObject g ? g : original is Component c ? c.gameObject
                : throw new ArgumentException("Instantiate supports only GameObjects and Components here.");
            return (T)Cloner.CloneTree(root)[original];
        }
    }

    // Copies a GameObject tree and points references into the original tree at the copies.
    static class Cloner
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new();

        static FieldInfo[] Fields(Type t)
        {
            if (fieldCache.TryGetValue(t, out var fs)) return fs;
            var list = new List<FieldInfo>();
            for (var x = t; x != typeof(Object); x = x.BaseType)
                if (x != typeof(Component) && x != typeof(MonoBehaviour))
                    list.AddRange(x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
            return fieldCache[t] = list.ToArray();
        }

        internal static Dictionary<object, object> CloneTree(GameObject root)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component src, Component dst)>();
            GameObject Copy(GameObject src, Transform parent)
            {
                var dst = new GameObject(src.name) { activeSelf = src.activeSelf };
                map[src] = dst;
                map[src.transform] = dst.transform;
                dst.transform.localScale = src.transform.localScale;
                if (parent is null) dst.transform.localPosition = src.transform.position;
                else { dst.transform.localPosition = src.transform.localPosition; dst.transform.SetParent(parent, false); }
                foreach (var comp in src.components.Skip(1))
                {
                    var copy = (Component)RuntimeHelpers.GetUninitializedObject(comp.GetType());
                    copy.NewId();
                    // Every instance field is copied shallowly here, private and non-serialized
                    // ones included, so nested plain objects stay shared with the source. Unity's
                    // Instantiate copies through serialization instead: non-serialized fields get
                    // their defaults, and serializable nested objects become separate copies.
                    foreach (var f in Fields(comp.GetType())) f.SetValue(copy, f.GetValue(comp));
                    dst.Attach(copy);
                    map[comp] = copy;
                    pairs.Add((comp, copy));
                }
                foreach (var child in src.transform.children.ToArray()) Copy(child.gameObject, dst.transform);
                return dst;
            }
            Copy(root, null).name = root.name + "(Clone)";
            object Remap(object v) => v is not null && map.TryGetValue(v, out var n) ? n : v;
            foreach (var (_, dst) in pairs)
                foreach (var f in Fields(dst.GetType()))
                {
                    object v = f.GetValue(dst);
                    if (v is Array arr)
                    {
                        var na = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
                        for (int i = 0; i < arr.Length; i++) na.SetValue(Remap(arr.GetValue(i)), i);
                        f.SetValue(dst, na);
                    }
                    else if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
                    {
                        var nl = (IList)Activator.CreateInstance(v.GetType());
                        foreach (var e in list) nl.Add(Remap(e));
                        f.SetValue(dst, nl);
                    }
                    else if (v is Object) f.SetValue(dst, Remap(v));
                }
            return map;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new();
        internal bool isPrefab;
        public bool activeSelf { get; internal set; } = true;
        public Transform transform { get; }
        public GameObject gameObject => this;

        public GameObject(string name) : this(name, true) { }
        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            if (inScene) Engine.sceneObjects.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// Only the flag changes in this stub, whereas Unity also calls OnEnable or OnDisable on
        /// the object's behaviours.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            if (c is MonoBehaviour mb && !isPrefab) Engine.behaviours.Add(mb);
        }

        public T AddComponent<T>() where T : Component
        {
            var c = (T)Activator.CreateInstance(typeof(T), true);
            Attach(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        /// <summary>
        /// A method name that no component has is silently skipped here, whereas Unity's
        /// SendMessage, with its default RequireReceiver option, logs an error.
        /// </summary>
        public void SendMessage(string methodName)
        {
            foreach (var c in components.ToArray())
                Engine.FindMethod(c.GetType(), methodName)?.Invoke(c, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        internal override bool IsDead => destroyed || go is null || go.destroyed;
        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public override string name { get => go?.name; set => go.name = value; }
        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponents<T>() => go.GetComponents<T>();
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new();
        Transform parentT;
        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;

        internal Transform() { }

        public Vector3 position
        {
            // World position here is the sum of local positions up the parent chain, ignoring
            // parent scale, and there is no rotation at all; in Unity both parent scale and
            // rotation apply.
            get => parentT is null ? localPosition : parentT.position + localPosition;
            set => localPosition = parentT is null ? value : value - parentT.position;
        }

        public Transform parent { get => parentT; set => SetParent(value, true); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            for (var p = newParent; p is not null; p = p.parentT)
                if (ReferenceEquals(p, this)) throw new InvalidOperationException("A transform can't be its own ancestor.");
            Vector3 world = position;
            parentT?.children.Remove(this);
            parentT = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays) position = world;
        }
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public static void print(object message) => Debug.Log(message);

        public void Invoke(string methodName, float time) =>
            Engine.invokes.Add(new Engine.Timed { owner = this, method = methodName, due = Engine.now + time, seq = Engine.seq++ });

        public Coroutine StartCoroutine(string methodName)
        {
            var m = Engine.FindMethod(GetType(), methodName);
            if (m is null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.Log("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return StartCoroutine((IEnumerator)m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null));
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine { owner = this, routine = routine };
            if (Engine.Advance(co)) Engine.coroutines.Add(co);
            return co;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Resources.FillDefaults(so, 0);
            return so;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }
}
