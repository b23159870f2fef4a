// Stand-in for Unity's UnityEngine: objects, components, scripts and the transform hierarchy.
// Only what the game's scripts and the start in example/ call; written from those callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        internal Object Clone() { return (Object)MemberwiseClone(); }

        // Unity's null rule: a destroyed object equals null and is false as a bool.
        public static bool operator ==(Object a, Object b)
        {
            if (a is null) return b is null || b.destroyed;
            if (b is null) return a.destroyed;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }
        /// <summary>
        /// Compares references only, so a destroyed object does not Equals null here, unlike Unity,
        /// where it does.
        /// </summary>
        public override bool Equals(object other) { return ReferenceEquals(this, other); }
        public override int GetHashCode() { return base.GetHashCode(); }
        /// <summary>
        /// Gives the bare name, where Unity adds the type in brackets after it.
        /// </summary>
        public override string ToString() { return name; }

        public static T Instantiate<T>(T original) where T : Object
        {
            // Only a GameObject can be given here, and a component throws an invalid cast; Unity
            // instead copies that component's object and returns the copy's component.
            var copy = ((GameObject)(Object)original).CloneTree();
            Engine.AwakeTree(copy);
            return (T)(Object)copy;
        }

        /// <summary>
        /// The rotation is ignored, unlike Unity, which sets it on the copy.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var copy = ((GameObject)(Object)original).CloneTree();
            copy.transform.position = position;
            Engine.AwakeTree(copy);
            return (T)(Object)copy;
        }

        /// <summary>Takes the object and its children out at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            // A component given here is only marked destroyed at the end of the frame and stays on
            // its object, unlike Unity, which removes it.
            if (obj != null) Engine.pendingDestroy.Add(obj);
        }

        public static Object FindObjectOfType(Type type)
        {
            return Engine.SceneComponents().FirstOrDefault(type.IsInstanceOfType);
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.SceneComponents().OfType<T>().ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        bool activeSelfField = true;
        internal bool isPrefab;
        internal readonly List<Component> components = new List<Component>();

        public Transform transform { get; private set; }

        public GameObject(string name = "GameObject", params Type[] types)
        {
            this.name = name;
            Type transformType = types.FirstOrDefault(typeof(Transform).IsAssignableFrom) ?? typeof(Transform);
            AddComponent(transformType);
            foreach (Type type in types.Where(t => !typeof(Transform).IsAssignableFrom(t))) AddComponent(type);
            Engine.objects.Add(this);
        }

        GameObject(GameObject original)
        {
            name = original.name;
            tag = original.tag;
            activeSelfField = original.activeSelfField;
            Engine.objects.Add(this);
        }

        public bool activeSelf { get { return activeSelfField; } }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || !activeSelfField) return false;
                Transform parent = transform.parent;
                return parent == null ? !isPrefab : parent.gameObject.activeInHierarchy;
            }
        }

        /// <summary>
        /// Only Awake runs when an object becomes active; Unity also calls OnEnable and OnDisable,
        /// which this stub never calls.
        /// </summary>
        public void SetActive(bool value)
        {
            Engine.MainThreadOnly("SetActive");
            bool was = activeInHierarchy;
            activeSelfField = value;
            if (was && !activeInHierarchy)
            {
                // Deactivating an object stops the coroutines of its scripts and its children's.
                foreach (MonoBehaviour script in GetComponentsInChildren<MonoBehaviour>()) script.coroutines.Clear();
            }
            if (!was && activeInHierarchy) Engine.AwakeTree(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            if (component is Transform t) transform = t;
            if (component is MonoBehaviour script && !Engine.loading && activeInHierarchy) Engine.Awake(script);
            return component;
        }

        public T GetComponent<T>()
        {
            Engine.MainThreadOnly("GetComponent");
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Components on inactive children are included, unlike Unity's call without
        /// includeInactive, which skips them.
        /// </summary>
        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>(components.OfType<T>());
            foreach (Transform child in transform) found.AddRange(child.gameObject.GetComponentsInChildren<T>());
            return found.ToArray();
        }

        /// <summary>The active scene object of that name, or null.</summary>
        public static GameObject Find(string name)
        {
            return Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        }

        internal GameObject Root()
        {
            return transform.parent == null ? this : transform.parent.gameObject.Root();
        }

        /// <summary>
        /// Copies this object with its children and components. Fields that point inside the
        /// original point at the copy's parts; arrays are copied.
        /// </summary>
        internal GameObject CloneTree()
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(map);
            foreach (Object part in map.Values.ToList())
            {
                for (Type type = part.GetType(); type != typeof(Object); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object value = field.GetValue(part);
                        if (value is Object o && map.TryGetValue(o, out Object mapped)) field.SetValue(part, mapped);
                        else if (value is Array array) field.SetValue(part, array.Clone());
                    }
                }
            }
            return copy;
        }

        GameObject CopyTree(Dictionary<Object, Object> map)
        {
            var copy = new GameObject(this);
            map[this] = copy;
            foreach (Component component in components)
            {
                Component part = component.CloneComponent();
                copy.components.Add(part);
                map[component] = part;
                if (part is Transform t) copy.transform = t;
            }
            foreach (Transform child in transform)
            {
                child.gameObject.CopyTree(map).transform.Attach(copy.transform);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public string tag { get { return gameObject.tag; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public bool CompareTag(string tag) { return gameObject.tag == tag; }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

        internal virtual Component CloneComponent() { return (Component)Clone(); }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public sealed class Coroutine
    {
        internal IEnumerator routine;
        internal int frame;
        internal double resumeAt;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal List<Coroutine> coroutines = new List<Coroutine>();

        /// <summary>Runs the routine up to its first yield, then on from frame to frame.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Engine.MainThreadOnly("StartCoroutine");
            var coroutine = new Coroutine { routine = routine };
            coroutines.Add(coroutine);
            Engine.Step(this, coroutine);
            return coroutine;
        }

        public void StopCoroutine(Coroutine coroutine) { coroutines.Remove(coroutine); }

        internal override Component CloneComponent()
        {
            var copy = (MonoBehaviour)base.CloneComponent();
            copy.awoken = copy.started = false;
            copy.coroutines = new List<Coroutine>();
            return copy;
        }
    }

    public class Transform : Component, IEnumerable
    {
        Transform parentField;
        List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Vector3 position
        {
            // Adds only the parent's position, with no parent rotation or scale, unlike Unity.
            get { return parentField == null ? localPosition : parentField.position + localPosition; }
            set { localPosition = parentField == null ? value : value - parentField.position; }
        }

        public Transform parent
        {
            get { return parentField; }
            set
            {
                Vector3 world = position;
                if (parentField != null) parentField.children.Remove(this);
                parentField = value;
                if (value != null) value.children.Add(this);
                position = world;
            }
        }

        public void SetParent(Transform parent) { this.parent = parent; }

        /// <summary>Joins a copied child to its copied parent, keeping its local position.</summary>
        internal void Attach(Transform parent)
        {
            parentField = parent;
            parent.children.Add(this);
        }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

        internal override Component CloneComponent()
        {
            var copy = (Transform)base.CloneComponent();
            copy.parentField = null;
            copy.children = new List<Transform>();
            return copy;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin;
        public Vector2 anchorMax = new Vector2(1, 1);
    }
}
