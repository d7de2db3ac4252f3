// Stand-in for UnityEngine.GameObject: components (classes and interfaces), hierarchy lookups, activation, layer and tag.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public partial class GameObject : Object
    {
        readonly List<Component> m_components = new List<Component>();
        bool m_active = true;

        public int layer;
        public string tag = "Untagged";
        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = (Transform)AddComponent(typeof(Transform));
            Engine.Register(this);
            foreach (Type t in components) AddComponent(t);
        }

        internal IEnumerable<Component> Components { get { return m_components.ToArray(); } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_active; } }
        public bool activeInHierarchy { get { return m_active && !m_destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        public bool CompareTag(string t) { return tag == t; }

        public void SetActive(bool value)
        {
            m_active = value;
            foreach (MonoBehaviour b in GetComponentsInChildren<MonoBehaviour>(true)) b.Sync();
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            c.name = name;
            m_components.Add(c);
            FillSerializableFields(c);
            return c;
        }

        // As Unity's serializer does, public or [SerializeField] fields of a [Serializable] class
        // that is not a UnityEngine.Object get an instance of their own.
        internal static void FillSerializableFields(object o)
        {
            for (Type t = o.GetType(); t != null && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    Type ft = f.FieldType;
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && ft.IsClass && ft.IsDefined(typeof(SerializableAttribute), false) && !ft.IsArray
                        && !typeof(Object).IsAssignableFrom(ft) && ft != typeof(string) && !ft.IsAbstract && !ft.IsGenericType
                        && ft.GetConstructor(Type.EmptyTypes) != null && f.GetValue(o) == null)
                        f.SetValue(o, Activator.CreateInstance(ft));
                }
        }

        internal void RemoveComponent(Component c)
        {
            if (c is MonoBehaviour b) b.Teardown();
            c.m_destroyed = true;
            m_components.Remove(c);
        }

        internal void DestroyHierarchy()
        {
            foreach (Transform child in transform.Children.ToArray()) child.gameObject.DestroyHierarchy();
            foreach (Component c in m_components.ToArray()) RemoveComponent(c);
            transform.SetParent(null);
            m_destroyed = true;
            Engine.Unregister(this);
        }

        internal static GameObject Clone(GameObject source, Transform parent)
        {
            var copy = new GameObject(source.name) { layer = source.layer, tag = source.tag, m_active = source.m_active };
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            if (parent != null) copy.transform.SetParent(parent, false);
            foreach (Component c in source.m_components.Where(c => !(c is Transform)))
            {
                Component n = copy.AddComponent(c.GetType());
                for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsInitOnly) f.SetValue(n, f.GetValue(c));
            }
            foreach (Transform child in source.transform.Children) Clone(child.gameObject, copy.transform);
            return copy;
        }

        public Component GetComponent(Type type) { return m_components.FirstOrDefault(type.IsInstanceOfType); }
        public T GetComponent<T>() { return m_components.OfType<T>().FirstOrDefault(); }
        public T[] GetComponents<T>() { return m_components.OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(found, includeInactive);
            return found.ToArray();
        }

        void Collect<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            found.AddRange(m_components.OfType<T>());
            foreach (Transform child in transform.Children) child.gameObject.Collect(found, includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }
    }
}
