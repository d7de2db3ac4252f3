// Stand-in for UnityEngine.Object: names, the implicit bool of live objects, Instantiate, Destroy and scene lookups.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class Object
    {
        internal bool m_destroyed;
        string m_name;

        public virtual string name { get { return m_name; } set { m_name = value; } }

        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.m_destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a, bNull = !b;
            if (aNull || bNull) return aNull == bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return o is Object other ? this == other : o == null && !this; }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static T Instantiate<T>(T original) where T : Object { return Instantiate(original, null); }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            // Only GameObjects and Components can be copied here: any other Object, or a null
            // original, throws NullReferenceException, whereas Unity clones other Objects and
            // throws ArgumentException for null.
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            GameObject copy = GameObject.Clone(source, parent);
            copy.name = source.name + "(Clone)";
            return original is GameObject ? copy as T : copy.GetComponent(original.GetType()) as T;
        }

        public static void Destroy(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go) go.DestroyHierarchy();
            else if (obj is Component c) c.gameObject.RemoveComponent(c);
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.Scene.Where(g => g.activeInHierarchy).SelectMany(g => g.Components).OfType<T>().ToArray();
        }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
    }
}
