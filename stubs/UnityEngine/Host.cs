// Stand-in for Unity, not Unity: the host's side, what Unity's player and a scene file do. Unity has no
// such class: it runs a frame, presses keys, builds a scene by its build index, sets serialized fields
// and makes prefabs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static readonly List<GameObject> Objects = new List<GameObject>();
        public static readonly Dictionary<int, Action> Scenes = new Dictionary<int, Action>();
        public static bool Quitted;
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(GameObject obj, float due)> destroys = new List<(GameObject, float)>();
        internal static int? sceneToLoad;
        private static readonly HashSet<(BoxCollider, BoxCollider)> touching = new HashSet<(BoxCollider, BoxCollider)>();

        public static void Press(KeyCode key, bool down)
        {
            if (down)
                Input.held.Add(key);
            else
                Input.held.Remove(key);
        }

        // As a scene file does: fields by name, private ones and those of base classes too
        public static T Set<T>(T target, params (string field, object value)[] fields) where T : Object
        {
            foreach (var (field, value) in fields)
            {
                FieldInfo info = null;
                for (Type type = target.GetType(); info == null; type = type.BaseType)
                    info = type.GetField(field, Members);
                info.SetValue(target, value);
            }
            return target;
        }

        // An object outside the scene, until Instantiate copies it in
        public static GameObject Prefab(string name)
        {
            var prefab = new GameObject(name) { inScene = false };
            Objects.Remove(prefab);
            return prefab;
        }

        public static void Load(int index)
        {
            Console.WriteLine("scene " + index);
            foreach (GameObject obj in Objects)
                obj.inScene = false;
            Objects.Clear();
            coroutines.Clear();
            destroys.Clear();
            touching.Clear();
            Scenes[index]();
        }

        public static void Frame(float seconds)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = seconds;
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.realtimeSinceStartup += seconds;

            // Behaviours get Start here, before their first Update, but no Awake or OnEnable,
            // which Unity sends when a component is added or its object is activated.
            foreach (MonoBehaviour behaviour in Behaviours().Where(b => !b.started))
            {
                behaviour.started = true;
                Send(behaviour, "Start");
            }
            // Physics steps once per frame with that frame's deltaTime, and FixedUpdate is never
            // sent, unlike Unity's fixed physics timestep.
            Simulate(Time.deltaTime);
            foreach (MonoBehaviour behaviour in Behaviours().Where(b => b.started))
                Send(behaviour, "Update");
            foreach (Coroutine coroutine in coroutines.ToList().Where(c => c.Ready))
                coroutine.Step();
            coroutines.RemoveAll(c => c.stopped);
            foreach (MonoBehaviour behaviour in Behaviours().Where(b => b.started))
                Send(behaviour, "LateUpdate");
            foreach (var destroy in destroys.Where(d => d.due <= Time.time).ToList())
            {
                destroys.Remove(destroy);
                foreach (GameObject obj in destroy.obj.Family().ToList())
                {
                    obj.inScene = false;
                    Objects.Remove(obj);
                }
            }
            if (sceneToLoad is int index)
            {
                sceneToLoad = null;
                Load(index);
            }
        }

        internal static List<T> Components<T>() => Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToList();

        private static List<MonoBehaviour> Behaviours() => Components<MonoBehaviour>().Where(b => b.enabled).ToList();

        private static void Simulate(float dt)
        {
            List<BoxCollider> boxes = Components<BoxCollider>();
            foreach (Rigidbody body in Components<Rigidbody>())
            {
                body.Step(dt, boxes);
                BoxCollider own = body.GetComponent<BoxCollider>();
                if (own == null)
                    continue;
                // A pair that stops overlapping is only dropped, where Unity would send
                // OnTriggerExit; OnTriggerStay is never sent either.
                touching.RemoveWhere(pair => pair.Item1 == own && !Physics.Overlap(own, pair.Item2));
                foreach (BoxCollider trigger in boxes.Where(b => b.isTrigger && b != own && Physics.Overlap(own, b)))
                {
                    if (touching.Add((own, trigger)))
                    {
                        Send(own.gameObject, "OnTriggerEnter", trigger);
                        Send(trigger.gameObject, "OnTriggerEnter", own);
                    }
                }
            }
        }

        private static void Send(GameObject obj, string message, params object[] args)
        {
            foreach (MonoBehaviour behaviour in obj.components.OfType<MonoBehaviour>().ToList())
                Send(behaviour, message, args);
        }

        // Messages are found by name, private or not
        private static void Send(MonoBehaviour behaviour, string message, params object[] args)
        {
            for (Type type = behaviour.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                MethodInfo method = type.GetMethod(message, Members);
                if (method != null)
                {
                    method.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, args, null);
                    return;
                }
            }
        }
    }
}
