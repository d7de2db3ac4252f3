// Stand-in only: the frame loop that the Unity player runs. The host (example, tests) calls it; no Unity API has it.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> s_scene = new List<GameObject>();
        static readonly HashSet<(Collider, Collider)> s_touching = new HashSet<(Collider, Collider)>();
        static float s_fixedTime;

        internal static IEnumerable<GameObject> Scene { get { return s_scene.ToArray(); } }
        internal static void Register(GameObject go) { s_scene.Add(go); }
        internal static void Unregister(GameObject go) { s_scene.Remove(go); }

        static IEnumerable<MonoBehaviour> Behaviours(bool running)
        {
            return Scene.Where(g => g.activeInHierarchy).SelectMany(g => g.Components).OfType<MonoBehaviour>()
                .Where(b => !b.m_destroyed && (!running || b.running));
        }

        /// <summary>Destroys every object and sets time, input, physics and the network back to their start.</summary>
        public static void Reset()
        {
            foreach (GameObject go in Scene) if (go.transform.parent == null) Object.Destroy(go);
            s_scene.Clear();
            s_touching.Clear();
            s_fixedTime = 0;
            Time.Reset();
            Input.Reset();
            Networking.NetworkServer.Reset();
        }

        /// <summary>Runs frames of deltaTime seconds until the given seconds have passed.</summary>
        public static void Run(float seconds, float deltaTime = 1 / 60f)
        {
            for (float end = Time.time + seconds - deltaTime / 2; Time.time < end;) Frame(deltaTime);
        }

        /// <summary>One player frame: Awake/OnEnable/Start of new components, fixed steps with
        /// triggers, Update, coroutines, LateUpdate and end-of-frame coroutines.</summary>
        public static void Frame(float deltaTime = 1 / 60f)
        {
            Time.frameCount++;
            StartNew();
            float frameTime = Time.time + deltaTime;
            // Nothing caps the number of fixed steps per frame, unlike Unity's maximum allowed
            // timestep.
            while (s_fixedTime + Time.fixedDeltaTime <= frameTime + 1e-5f)
            {
                s_fixedTime += Time.fixedDeltaTime;
                Time.time = Time.unscaledTime = s_fixedTime;
                Time.deltaTime = Time.fixedDeltaTime;
                foreach (MonoBehaviour b in Behaviours(true)) b.Send("FixedUpdate");
                UpdateTriggers();
            }
            Time.time = Time.unscaledTime = frameTime;
            Time.deltaTime = deltaTime;
            foreach (MonoBehaviour b in Behaviours(true)) b.Send("Update");
            foreach (MonoBehaviour b in Behaviours(true)) b.ResumeRoutines(false);
            foreach (MonoBehaviour b in Behaviours(true)) b.Send("LateUpdate");
            foreach (MonoBehaviour b in Behaviours(true)) b.ResumeRoutines(true);
            Input.EndFrame();
        }

        static void StartNew()
        {
            foreach (MonoBehaviour b in Behaviours(false).Where(b => !b.awoken).ToList())
            {
                b.awoken = true;
                b.Send("Awake");
                b.Sync();
            }
            foreach (MonoBehaviour b in Behaviours(true).Where(b => !b.started).ToList())
            {
                b.started = true;
                b.Send("Start");
            }
        }

        // Where a collider's bounds come to overlap a trigger's, both sides get OnTriggerEnter; OnTriggerExit when they part.
        static void UpdateTriggers()
        {
            Collider[] colliders = Object.FindObjectsOfType<Collider>().Where(c => c.enabled).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            // Overlap is tested on bounding boxes and needs no Rigidbody, whereas Unity tests the
            // collider shapes and sends trigger messages only when one side has a Rigidbody.
            foreach (Collider trigger in colliders.Where(c => c.isTrigger))
                foreach (Collider other in colliders)
                    if (other.gameObject != trigger.gameObject && trigger.bounds.Intersects(other.bounds)) now.Add((trigger, other));
            foreach (var pair in now.Except(s_touching).ToList()) Notify(pair, "OnTriggerEnter");
            foreach (var pair in s_touching.Except(now).ToList()) Notify(pair, "OnTriggerExit");
            s_touching.Clear();
            s_touching.UnionWith(now);
        }

        static void Notify((Collider trigger, Collider other) pair, string message)
        {
            foreach (MonoBehaviour b in pair.trigger.GetComponents<MonoBehaviour>().Where(b => b.running)) b.Send(message, pair.other);
            foreach (MonoBehaviour b in pair.other.GetComponents<MonoBehaviour>().Where(b => b.running)) b.Send(message, pair.trigger);
        }
    }
}
