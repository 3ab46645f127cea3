// Stand-in for the Unity engine's object model (UnityEngine): Object with Unity's null for destroyed
// objects, GameObject, Component, Behaviour, MonoBehaviour, Transform, RectTransform, ScriptableObject,
// Instantiate as Unity's serializer does it, and the attributes the scripts use.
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
        string objectName;
        internal bool destroyed;
        public virtual string name { get => objectName; set => objectName = value; }

        static bool IsNull(Object o) => (object)o == null || o.destroyed;
        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override string ToString() => name;

        public static void Destroy(Object obj) => Engine.Destroy(obj);
        /// <summary>
        /// Marks the root of the object's hierarchy, so the whole tree survives scene loads; Unity
        /// only honours this on root objects and warns otherwise.
        /// </summary>
        public static void DontDestroyOnLoad(Object obj) => Engine.Root(obj).keep = true;
        public static T Instantiate<T>(T original) where T : Object => (T)Serializer.Instantiate(original, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Serializer.Instantiate(original, position, rotation);
        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.Objects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, keep, asset;
        public int layer;
        public string tag = "Untagged";
        public Transform transform { get; private set; }
        public GameObject gameObject => this;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            transform = (Transform)AddRaw(types.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform));
            Engine.Register(this);
            foreach (var t in types.Where(t => !typeof(Transform).IsAssignableFrom(t))) AddComponent(t);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// Deactivating sends nothing and activating only Awakes scripts not yet awoken; Unity also
        /// calls OnDisable and OnEnable, which this stub never sends.
        /// </summary>
        public void SetActive(bool value)
        {
            active = value;
            if (value) Engine.Wake(this);
        }

        internal Component AddRaw(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            Serializer.InitFields(c);
            components.Add(c);
            return c;
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = AddRaw(type);
            Engine.Added(c);
            return c;
        }
        public T GetComponent<T>() => components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault();
        public void SendMessage(string methodName) => SendMessage(methodName, null);
        /// <summary>
        /// A component without the method is skipped silently; Unity's default
        /// SendMessageOptions.RequireReceiver logs an error when no component receives it.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (var c in components.ToList())
            {
                var m = Engine.Method(c.GetType(), methodName);
                if (m != null) Engine.Call(c, m, m.GetParameters().Length == 0 ? null : new[] { value });
            }
        }
    }

    public class Component : Object
    {
        internal bool awoken, started;
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field: changing it calls nothing, where Unity's setter sends OnEnable or
        /// OnDisable.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public void Invoke(string methodName, float time) => Engine.Schedule(this, time, () => Engine.Call(this, Engine.Method(GetType(), methodName), null));
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopAllCoroutines() => Engine.StopCoroutines(this);
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// No Awake or OnEnable is sent to the new object, while Unity calls both on
        /// CreateInstance.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var o = (T)Activator.CreateInstance(typeof(T), true);
            Serializer.InitFields(o);
            return o;
        }
    }

    public class Transform : Component, IEnumerable
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPos;
        Quaternion localRot = Quaternion.identity;
        Vector3 localScl = Vector3.one;

        public Transform parent { get => parentTransform; set => SetParent(value); }
        public void SetParent(Transform value)
        {
            Vector3 pos = position, scale = lossyScale; Quaternion rot = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = value;
            value?.children.Add(this);
            position = pos; rotation = rot;
            Vector3 ps = value == null ? Vector3.one : value.lossyScale;
            localScl = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
            if (value != null && value.gameObject.activeInHierarchy) Engine.Wake(gameObject);
        }

        public Vector3 localPosition { get => localPos; set => localPos = value; }
        public Quaternion localRotation { get => localRot; set => localRot = value; }
        public Vector3 localScale { get => localScl; set => localScl = value; }
        public Vector3 lossyScale => parent == null ? localScl : Vector3.Scale(parent.lossyScale, localScl);
        public Vector3 position
        {
            get => parent == null ? localPos : parent.TransformPoint(localPos);
            set => localPos = parent == null ? value : parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parent == null ? localRot : parent.rotation * localRot;
            set => localRot = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 up => rotation * Vector3.up;

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale, q = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(s.x == 0 ? 0 : q.x / s.x, s.y == 0 ? 0 : q.y / s.y, s.z == 0 ? 0 : q.z / s.z);
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public int GetSiblingIndex() => parent == null ? 0 : parent.children.IndexOf(this);
        public void SetSiblingIndex(int index)
        {
            if (parent == null) return;
            parent.children.Remove(this);
            parent.children.Insert(Math.Clamp(index, 0, parent.children.Count), this);
        }
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        /// <summary>
        /// Same as the local position here, ignoring anchors and pivot, from which Unity measures
        /// it.
        /// </summary>
        public Vector2 anchoredPosition { get => localPos; set => localPos = new Vector3(value.x, value.y, localPos.z); }
    }

    // Unity's serializer: which fields a component keeps, how they start, and how Instantiate copies them.
    static class Serializer
    {
        static readonly Assembly engine = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

        static bool Serializable(Type t) => t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && !t.IsPrimitive && !t.IsEnum && t != typeof(string) && !typeof(Delegate).IsAssignableFrom(t);

        static FieldInfo[] Fields(Type type)
        {
            if (cache.TryGetValue(type, out var f)) return f;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var fi in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!fi.IsInitOnly && !fi.IsDefined(typeof(NonSerializedAttribute), false) && (t.Assembly == engine || fi.IsPublic || fi.IsDefined(typeof(SerializeField), false)))
                        list.Add(fi);
            return cache[type] = list.ToArray();
        }

        // a new component's serialized List, array, string and [Serializable] fields start empty, not null
        internal static void InitFields(object o, int depth = 0)
        {
            if (depth > 4) return;
            foreach (var f in Fields(o.GetType()))
            {
                if (f.GetValue(o) != null || f.DeclaringType.Assembly == engine) continue;
                Type t = f.FieldType;
                object v = t == typeof(string) ? "" :
                    t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) :
                    t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? Activator.CreateInstance(t) :
                    Serializable(t) && !t.IsValueType && !typeof(Object).IsAssignableFrom(t) ? New(t) : null;
                if (v == null) continue;
                if (Serializable(t) && !t.IsValueType && t.Assembly != engine) InitFields(v, depth + 1);
                f.SetValue(o, v);
            }
        }

        static object New(Type t) => t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) is ConstructorInfo c
            ? c.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);

        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
        {
            var source = original is Component oc ? oc.gameObject : (GameObject)original;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component from, Component to)>();
            var clone = CloneTree(source, null, map, pairs);
            clone.name = source.name + "(Clone)";
            clone.transform.position = position ?? source.transform.position;
            clone.transform.rotation = rotation ?? source.transform.rotation;
            foreach (var (from, to) in pairs)
            {
                if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
                if (from is RectTransform r) ((RectTransform)to).sizeDelta = r.sizeDelta;
                if (from is Transform) continue;
                foreach (var f in Fields(from.GetType())) f.SetValue(to, Copy(f.GetValue(from), map, 0));
            }
            foreach (var (_, to) in pairs) Engine.Added(to);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            go.active = source.active; go.layer = source.layer; go.tag = source.tag;
            map[source] = go;
            if (parent != null) go.transform.SetParent(parent);
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            foreach (var c in source.components.Where(c => !c.destroyed))
            {
                var copy = c is Transform ? go.transform : go.AddRaw(c.GetType());
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (var child in source.transform.children.ToList()) CloneTree(child.gameObject, go.transform, map, pairs);
            return go;
        }

        static object Copy(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            if (v is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            // Delegates are copied and, when their target was in the cloned tree, rebound to its
            // copy; Unity does not serialize delegate fields, so a clone keeps the value a new
            // instance gets.
            if (v is Delegate d) return d.Target != null && map.TryGetValue(d.Target, out var target) ? Delegate.CreateDelegate(d.GetType(), target, d.Method) : d;
            Type t = v.GetType();
            if (v is Array a)
            {
                var copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) list.Add(Copy(e, map, depth + 1));
                return list;
            }
            if (t.IsValueType || !Serializable(t) || depth > 8) return t.Assembly == engine || t.IsValueType ? v : null;
            var obj = RuntimeHelpers.GetUninitializedObject(t);
            foreach (var f in Fields(t)) f.SetValue(obj, Copy(f.GetValue(v), map, depth + 1));
            return obj;
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }
}
