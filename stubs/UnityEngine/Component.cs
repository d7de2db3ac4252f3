// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: messages found by name, enable/disable, coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public partial class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public Transform transform { get { return gameObject.transform; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
        public bool CompareTag(string t) { return gameObject.CompareTag(t); }
        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
    }

    public partial class Behaviour : Component
    {
        bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; (this as MonoBehaviour)?.Sync(); }
        }

        public bool isActiveAndEnabled { get { return m_enabled && gameObject.activeInHierarchy; } }
    }

    public partial class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, running;
        readonly List<Routine> m_routines = new List<Routine>();

        class Routine { public IEnumerator body; public object wait; public float until; public int frame; }

        public static void print(object message) { Debug.Log(message); }

        // Unity's messages: a method of that name declared anywhere in the class hierarchy, any access.
        internal void Send(string message, params object[] args)
        {
            for (Type t = GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == message && x.GetParameters().Length == args.Length);
                if (m == null) continue;
                try { m.Invoke(this, args); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
                return;
            }
        }

        internal void Sync()
        {
            if (!awoken || m_destroyed) return;
            bool run = isActiveAndEnabled;
            if (run == running) return;
            running = run;
            if (run) Send("OnEnable");
            else { if (!gameObject.activeInHierarchy) m_routines.Clear(); Send("OnDisable"); }
        }

        internal void Teardown()
        {
            if (running) { running = false; m_routines.Clear(); Send("OnDisable"); }
            if (awoken) Send("OnDestroy");
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var r = new Routine { body = routine };
            // This runs even when the game object is inactive, whereas Unity refuses to start the
            // coroutine and logs an error.
            if (Step(r)) m_routines.Add(r);
            // The returned handle is not tied to the routine, and yielding it waits one frame, not
            // for that coroutine to finish as in Unity.
            return new Coroutine();
        }

        public void StopAllCoroutines() { m_routines.Clear(); }

        // Runs the routine to its next yield; false when it has ended.
        bool Step(Routine r)
        {
            bool more;
            try { more = r.body.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); return false; }
            if (!more) return false;
            r.wait = r.body.Current;
            r.frame = Time.frameCount;
            if (r.wait is WaitForSeconds w) r.until = Time.time + w.seconds;
            return true;
        }

        // Resumes the routines whose wait is over: endOfFrame selects WaitForEndOfFrame ones.
        internal void ResumeRoutines(bool endOfFrame)
        {
            // The engine calls this only for running behaviours, so a disabled component's
            // coroutines pause, whereas Unity keeps them running until the object goes inactive.
            foreach (Routine r in m_routines.ToArray())
            {
                if (!m_routines.Contains(r)) continue;
                bool ready = r.wait is WaitForEndOfFrame ? endOfFrame
                    : !endOfFrame && (r.wait is WaitForSeconds ? Time.time >= r.until : r.frame < Time.frameCount);
                if (ready && !Step(r)) m_routines.Remove(r);
            }
        }
    }

    public class YieldInstruction { }
    public class Coroutine : YieldInstruction { }
    public class WaitForEndOfFrame : YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
}
