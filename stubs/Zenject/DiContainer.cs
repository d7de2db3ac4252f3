// Stand-in for Zenject: [Inject] and a small container that binds instances to types and injects an object's
// [Inject] fields, properties and methods. A member whose type is not bound is left as it is.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Zenject
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method | AttributeTargets.Parameter)]
    public class InjectAttribute : Attribute { }

    public class DiContainer
    {
        readonly Dictionary<Type, object> m_bindings = new Dictionary<Type, object>();

        public void Bind<TContract>(TContract instance) { m_bindings[typeof(TContract)] = instance; }

        public object Resolve(Type type)
        {
            object instance;
            return m_bindings.TryGetValue(type, out instance) ? instance : null;
        }

        public void Inject(object target)
        {
            const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            var types = new List<Type>();
            for (Type t = target.GetType(); t != null; t = t.BaseType) types.Insert(0, t);
            foreach (Type t in types)
            {
                foreach (FieldInfo f in t.GetFields(Members).Where(f => f.IsDefined(typeof(InjectAttribute))))
                    if (Resolve(f.FieldType) != null) f.SetValue(target, Resolve(f.FieldType));
                foreach (PropertyInfo p in t.GetProperties(Members).Where(p => p.IsDefined(typeof(InjectAttribute))))
                    if (Resolve(p.PropertyType) != null) p.SetValue(target, Resolve(p.PropertyType));
                foreach (MethodInfo m in t.GetMethods(Members).Where(m => m.IsDefined(typeof(InjectAttribute))))
                    m.Invoke(target, m.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
            }
        }

        /// <summary>Injects every MonoBehaviour of the GameObject and its children, as a scene context does.</summary>
        public void InjectGameObject(GameObject gameObject)
        {
            foreach (MonoBehaviour b in gameObject.GetComponentsInChildren<MonoBehaviour>(true)) Inject(b);
        }
    }
}
