// Stand-in for the Unity engine (UnityEngine.Object, GameObject, components, Transform,
// ScriptableObject), written for this project from the calls its scripts make. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string _name;
        internal bool destroyed;

        public virtual string name { get => _name; set => _name = value; }

        public static implicit operator bool(Object o) => !IsNull(o);

        static bool IsNull(Object o) => o is null || o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b))
                return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);

        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// This returns the bare name, unlike Unity, whose ToString also appends the type in
        /// brackets, such as "Player (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() => name;

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Cloner.Clone(original, parent, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Cloner.Clone(original, null, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return Cloner.Clone(original, parent, position, rotation);
        }

        public static void Destroy(Object obj, float t = 0f)
        {
            if (IsNull(obj))
                return;
            if (t > 0f)
            {
                Engine.DestroyLater(obj, t);
                return;
            }
            // Destruction takes effect at once in this stub; in Unity, Destroy with no delay waits
            // until after the current Update loop, so there the object still tests as alive for
            // the rest of that frame.
            obj.DestroyNow();
        }

        internal virtual void DestroyNow()
        {
            destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // Given a child object, this stub marks that child's root to be kept; Unity keeps only
            // root objects and, for a child, logs a warning instead.
            if (go != null)
                go.transform.root.gameObject.keptOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object => FindAnyObjectByType<T>();

        public static T FindAnyObjectByType<T>() where T : Object
        {
            foreach (var go in GameObject.all.ToArray())
            {
                if (!go.isLive || !go.activeInHierarchy)
                    continue;
                foreach (var c in go.components)
                    if (c is T found)
                        return found;
            }
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool isAsset;
        internal bool keptOnLoad;
        bool _active = true;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            AddComponent<Transform>();
            all.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => _active;
        public bool activeInHierarchy => !destroyed && _active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>Live: in a loaded scene (or kept on load), not a prefab or asset.</summary>
        internal bool isLive => !destroyed && !transform.root.gameObject.isAsset;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            Serializer.FillSerializedDefaults(c);
            if (c is Transform t && components.Count > 0)
            {
                // A RectTransform replaces the plain Transform, as in Unity.
                var old = transform;
                t.CopyFrom(old);
                components[0] = t;
                old.gameObject = null;
            }
            else
            {
                components.Add(c);
            }
            c.gameObject = this;
            Engine.Added(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            foreach (var go in transform.Subtree())
                if (includeInactive || go.activeInHierarchy)
                    result.AddRange(go.components.OfType<T>());
            return result.ToArray();
        }

        public void SetActive(bool value)
        {
            if (_active == value)
                return;
            bool was = activeInHierarchy;
            _active = value;
            if (was != activeInHierarchy)
                Engine.ActivationChanged(this, activeInHierarchy);
        }

        internal override void DestroyNow()
        {
            if (destroyed)
                return;
            if (activeInHierarchy)
                Engine.ActivationChanged(this, false);
            foreach (var go in transform.Subtree().ToList())
            {
                foreach (var c in go.components)
                {
                    Engine.Call(c, "OnDestroy");
                    c.destroyed = true;
                }
                go.destroyed = true;
                all.Remove(go);
            }
            transform.SetParent(null);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);

        internal override void DestroyNow()
        {
            if (destroyed)
                return;
            if (this is Behaviour b && b.enabled && gameObject.activeInHierarchy && b.awoken)
                Engine.Call(this, "OnDisable");
            Engine.Call(this, "OnDestroy");
            destroyed = true;
            gameObject.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        internal bool awoken, started;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value)
                    return;
                _enabled = value;
                if (awoken && gameObject.activeInHierarchy)
                    Engine.Call(this, value ? "OnEnable" : "OnDisable");
            }
        }

    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public void StopAllCoroutines() => Engine.StopCoroutines(this);

        public static void print(object message) => Debug.Log(message);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var so = (T)Activator.CreateInstance(typeof(T), true);
            Serializer.FillSerializedDefaults(so);
            so.name = typeof(T).Name;
            return so;
        }
    }

    public class Transform : Component, IEnumerable
    {
        Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Quaternion rotation { get; set; } = Quaternion.identity;

        /// <summary>
        /// World position here is only the sum of local positions up the chain, and rotation is
        /// stored per transform without combining with the parent's; in Unity, a parent's rotation
        /// and scale also move its children's world position, and world rotation is the parent's
        /// rotation times the local one.
        /// </summary>
        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.position + localPosition;
            set => localPosition = _parent == null ? value : value - _parent.position;
        }

        public Transform parent { get => _parent; set => SetParent(value); }
        public Transform root => _parent == null ? this : _parent.root;
        /// <summary>
        /// A root transform always gives 0 here, while Unity gives its index among the root objects
        /// of its scene.
        /// </summary>
        public int GetSiblingIndex() => _parent == null ? 0 : _parent.children.IndexOf(this);

        /// <summary>
        /// This matches only a direct child by exact name; Unity's Transform.Find also takes a
        /// slash-separated path into deeper children.
        /// </summary>
        public Transform Find(string n) => children.FirstOrDefault(c => c.name == n);

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            var world = position;
            bool was = gameObject != null && gameObject.activeInHierarchy;
            _parent?.children.Remove(this);
            _parent = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
                position = world;
            if (gameObject != null && was != gameObject.activeInHierarchy)
                Engine.ActivationChanged(gameObject, !was);
        }

        internal virtual void CopyFrom(Transform other)
        {
            localPosition = other.localPosition;
            localScale = other.localScale;
            rotation = other.rotation;
            _parent = other._parent;
            if (_parent != null)
                _parent.children[_parent.children.IndexOf(other)] = this;
            children.AddRange(other.children);
            foreach (var c in children)
                c._parent = this;
        }

        internal IEnumerable<GameObject> Subtree()
        {
            yield return gameObject;
            foreach (var c in children.ToList())
                foreach (var go in c.Subtree())
                    yield return go;
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// The anchored position here is just the local position's x and y, whereas in Unity it is
        /// the pivot's offset from the anchor reference point, so it depends on the anchors and
        /// pivot.
        /// </summary>
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);

        internal override void CopyFrom(Transform other)
        {
            base.CopyFrom(other);
            if (other is RectTransform r)
                sizeDelta = r.sizeDelta;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
        public string fileName { get; set; }
        public int order { get; set; }
    }

    /// <summary>Unity's serializer rules, used by Instantiate, AddComponent and JsonUtility.</summary>
    static class Serializer
    {
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized)
                        continue;
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField)))
                        yield return f;
                }
            }
        }

        static bool IsSerializableClass(Type t) => t.IsClass && !typeof(Object).IsAssignableFrom(t) && t != typeof(string)
            && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t);

        /// <summary>Gives each null serialized field of a serializable class, list or array type an instance.</summary>
        internal static void FillSerializedDefaults(object target, int depth = 0)
        {
            if (depth > 6)
                return;
            foreach (var f in SerializedFields(target.GetType()))
            {
                if (f.GetValue(target) != null)
                    continue;
                var t = f.FieldType;
                object value = null;
                if (t.IsArray)
                    value = Array.CreateInstance(t.GetElementType(), 0);
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                    value = Activator.CreateInstance(t);
                else if (IsSerializableClass(t) && t.GetConstructor(Type.EmptyTypes) != null)
                {
                    value = Activator.CreateInstance(t);
                    FillSerializedDefaults(value, depth + 1);
                }
                if (value != null)
                    f.SetValue(target, value);
            }
        }

        /// <summary>Copies a serialized value, pointing object references inside the copy at the copy.</summary>
        internal static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _:
                    return value;
                // Delegates are copied here with any targets from the cloned tree moved onto the
                // copy; Unity does not serialize delegate fields, so a Unity clone's delegate
                // fields keep whatever its own field initializers give.
                case Delegate d:
                    return Rebind(d, map);
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++)
                        arr.SetValue(CopyValue(a.GetValue(i), map), i);
                    return arr;
                case IList list when value.GetType().IsGenericType:
                    var copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list)
                        copy.Add(CopyValue(item, map));
                    return copy;
            }
            var type = value.GetType();
            // An object of a class without [Serializable] is shared by reference between original
            // and copy here, whereas Unity does not serialize such a field at all, so its clone
            // keeps its own default.
            if (type.IsPrimitive || type.IsEnum || type.IsValueType || !type.IsDefined(typeof(SerializableAttribute), false))
                return value;
            var clone = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            for (var t = type; t != null; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(clone, CopyValue(f.GetValue(value), map));
            return clone;
        }

        static Delegate Rebind(Delegate d, Dictionary<Object, Object> map)
        {
            Delegate result = null;
            foreach (var single in d.GetInvocationList())
            {
                var part = single.Target is Object o && map.TryGetValue(o, out var mapped)
                    ? Delegate.CreateDelegate(single.GetType(), mapped, single.Method)
                    : single;
                result = Delegate.Combine(result, part);
            }
            return result;
        }
    }

    static class Cloner
    {
        internal static T Clone<T>(T original, Transform parent, Vector3? position, Quaternion? rotation) where T : Object
        {
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                foreach (var f in Serializer.SerializedFields(so.GetType()))
                    f.SetValue(copy, Serializer.CopyValue(f.GetValue(so), new Dictionary<Object, Object>()));
                copy.name = so.name + "(Clone)";
                return (T)(object)copy;
            }
            var source = original as GameObject ?? ((Component)(object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component from, Component to)>();
            var root = CloneTree(source, map, pairs);
            root.name = source.name + "(Clone)";
            foreach (var (from, to) in pairs)
                foreach (var f in Serializer.SerializedFields(from.GetType()))
                    if (!(from is Transform))
                        f.SetValue(to, Serializer.CopyValue(f.GetValue(from), map));
            root.transform.SetParent(parent, false);
            if (position.HasValue)
                root.transform.position = position.Value;
            if (rotation.HasValue)
                root.transform.rotation = rotation.Value;
            Engine.Instantiated(root, pairs.Select(p => p.to));
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(source.name);
            go.isAsset = true; // not live until the whole copy stands
            go.SetActive(source.activeSelf);
            map[source] = go;
            foreach (var c in source.components)
            {
                Component copy;
                if (c is Transform t)
                {
                    if (c is RectTransform)
                        go.AddComponent<RectTransform>();
                    copy = go.transform;
                    copy.transform.localPosition = t.localPosition;
                    copy.transform.localScale = t.localScale;
                    copy.transform.rotation = t.rotation;
                    if (c is RectTransform r)
                        ((RectTransform)copy).sizeDelta = r.sizeDelta;
                }
                else
                {
                    copy = go.AddComponent(c.GetType());
                    if (c is Behaviour b)
                        ((Behaviour)copy).enabled = b.enabled;
                }
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (var child in source.transform.children)
            {
                var childCopy = CloneTree(child.gameObject, map, pairs);
                childCopy.transform.SetParent(go.transform, false);
                childCopy.isAsset = false;
            }
            go.isAsset = false;
            return go;
        }
    }
}
