// Stand-in for the Unity engine's object model (UnityEngine): objects, components and the
// transform hierarchy, with only the members the game's scripts call. It keeps the engine's
// rules the scripts rely on: a destroyed object compares equal to null and leaves its parent,
// Find and FindObjectsOfType see active scene objects only, Instantiate copies an object with
// its children and components and points the copy's references to its own parts at the copy.
// EngineLoop.cs runs the frames.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    public class Object
    {
        internal bool destroyed;
        string objectName;

        public virtual string name { get => objectName; set => objectName = value; }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !IsNull(o);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);

        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Unity also appends the type in brackets, as in "Name (UnityEngine.GameObject)"; this
        /// stub gives the name only.
        /// </summary>
        public override string ToString() => name;

        /// <summary>
        /// This stub ignores the rotation argument; Unity applies it to the copy.
        /// </summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = Copy(original);
            copy.transform.position = position;
            return original is Component c ? copy.GetComponent(c.GetType()) : copy;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject copy = Copy(original);
            return original is Component c ? (T)(Object)copy.GetComponent(c.GetType()) : (T)(Object)copy;
        }

        static GameObject Copy(Object original)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (Component c in map.Values.OfType<Component>())
            {
                RepointFields(c, map);
            }
            copy.AwakeTree();
            return copy;
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { tag = source.tag };
            go.active = source.active;
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localScale = source.transform.localScale;
            go.transform.eulerAngles = source.transform.eulerAngles;
            foreach (Component c in source.components.Where(c => !(c is Transform)))
            {
                var clone = (Component)c.MemberwiseClone();
                clone.ResetState(go);
                go.components.Add(clone);
                map[c] = clone;
            }
            foreach (Transform child in source.transform.children)
            {
                CopyTree(child.gameObject, map).transform.SetParent(go.transform, false);
            }
            return go;
        }

        static void RepointFields(Component c, Dictionary<Object, Object> map)
        {
            for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = f.GetValue(c);
                    if (value is Object o && map.TryGetValue(o, out Object mapped))
                    {
                        f.SetValue(c, mapped);
                    }
                    else if (value is Object[] array)
                    {
                        var copy = (Object[])array.Clone();
                        for (int i = 0; i < copy.Length; i++)
                        {
                            if (copy[i] is Object e && map.TryGetValue(e, out Object m)) copy[i] = m;
                        }
                        f.SetValue(c, copy);
                    }
                }
            }
        }

        /// <summary>
        /// This stub destroys at once and sends OnDestroy right away. Unity delays Destroy until
        /// the end of the current frame.
        /// </summary>
        public static void Destroy(Object o)
        {
            if (IsNull(o)) return;
            if (o is GameObject go)
            {
                go.DestroyTree();
            }
            else if (o is Component c)
            {
                c.gameObject.components.Remove(c);
                c.Destroyed();
            }
        }

        public static void DestroyImmediate(Object o) => Destroy(o);

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return EngineLoop.SceneObjects().SelectMany(g => g.components).OfType<T>().ToArray();
        }

        public static void DontDestroyOnLoad(Object o)
        {
            GameObject go = o as GameObject ?? ((Component)o).gameObject;
            go.transform.root.gameObject.persistent = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool asset;
        internal bool persistent;
        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            components.Add(new Transform { gameObject = this });
            EngineLoop.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];

        public bool activeSelf => active;

        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        internal bool inScene => !destroyed && !transform.root.gameObject.asset;

        public void SetActive(bool value)
        {
            active = value;
            if (value) AwakeTree();
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        internal Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            if (inScene && activeInHierarchy) EngineLoop.Awake(c);
            return c;
        }

        /// <summary>
        /// Only exact names match here; Unity also reads a name containing '/' as a path.
        /// </summary>
        public static GameObject Find(string name)
        {
            return EngineLoop.SceneObjects().FirstOrDefault(g => g.name == name);
        }

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            return EngineLoop.SceneObjects().FirstOrDefault(g => g.tag == tag);
        }

        internal void AwakeTree()
        {
            if (!inScene || !activeInHierarchy) return;
            foreach (Component c in components.ToArray()) EngineLoop.Awake(c);
            foreach (Transform child in transform.children.ToArray()) child.gameObject.AwakeTree();
        }

        internal void DestroyTree()
        {
            foreach (Transform child in transform.children.ToArray()) child.gameObject.DestroyTree();
            transform.SetParent(null, true);
            destroyed = true;
            EngineLoop.objects.Remove(this);
            foreach (Component c in components.ToArray()) c.Destroyed();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public string tag { get => gameObject.tag; set => gameObject.tag = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal virtual void ResetState(GameObject owner)
        {
            gameObject = owner;
            destroyed = false;
        }

        internal void Destroyed()
        {
            if (destroyed) return;
            destroyed = true;
            EngineLoop.Send(this, "OnDestroy");
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Setting enabled here calls no OnEnable or OnDisable, unlike Unity.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        internal override void ResetState(GameObject owner)
        {
            base.ResetState(owner);
            awoken = started = false;
        }

        public void Invoke(string methodName, float time) => EngineLoop.Invoke(this, methodName, time);
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider { }

    public class Material
    {
        public Color color = Color.white;
    }

    public class Renderer : Component
    {
        Material mat;

        public Material material { get => mat ??= new Material(); set => mat = value; }

        internal override void ResetState(GameObject owner)
        {
            base.ResetState(owner);
            mat = mat == null ? null : new Material { color = mat.color };
        }
    }

    /// <summary>
    /// A position in the hierarchy. Parents move their children; rotation and scale are kept as
    /// values but do not change the children's positions.
    /// </summary>
    public class Transform : Component
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Vector3 eulerAngles;

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform == null ? value : value - parentTransform.position;
        }

        public Transform parent { get => parentTransform; set => SetParent(value, true); }

        public Transform root => parentTransform == null ? this : parentTransform.root;

        public int childCount => children.Count;

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= children.Count) throw new UnityException("Transform child out of bounds");
            return children[index];
        }

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 world = position;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays) position = world;
        }

        public void Rotate(Vector3 eulers) => eulerAngles = eulerAngles + eulers;

        internal override void ResetState(GameObject owner)
        {
            throw new InvalidOperationException("a transform is made with its object");
        }
    }
}
