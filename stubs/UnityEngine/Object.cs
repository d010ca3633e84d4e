// Stand-in for Unity, not Unity: objects, components, behaviours and coroutines, with only the members
// that the game's scripts call. The frame that runs them is in Host.cs.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public static GameObject Instantiate(GameObject original)
        {
            return Instantiate(original, original.transform.position, original.transform.rotation);
        }

        // A copy of the object and its components, in the scene
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            // Only the root's components are copied; children are not, while Unity copies the
            // whole hierarchy. The copy is also active even when the original is not, while Unity
            // keeps the original's state.
            var copy = new GameObject(original.name + "(Clone)") { tag = original.tag };
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            copy.transform.localScale = original.transform.localScale;
            foreach (Component component in original.components.Skip(1))
            {
                var clone = (Component)component.MemberwiseClone();
                clone.gameObject = copy;
                if (clone is MonoBehaviour behaviour)
                    behaviour.started = false;
                copy.components.Add(clone);
            }
            return copy;
        }

        public static void Destroy(GameObject obj, float t = 0)
        {
            Host.destroys.Add((obj, Time.time + t));
        }

        public static T FindAnyObjectByType<T>() where T : Object
        {
            return Host.Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().FirstOrDefault();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool inScene = true;
        /// <summary>
        /// Any string is accepted here, while Unity throws when a tag that is not defined is set.
        /// </summary>
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public Transform transform => (Transform)components[0];
        public bool activeInHierarchy => activeSelf && inScene && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            AddComponent<Transform>();
            Host.Objects.Add(this);
        }

        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        // itself first, then its children
        public T GetComponentInChildren<T>() => Family().SelectMany(g => g.components).OfType<T>().FirstOrDefault();

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        internal IEnumerable<GameObject> Family() => transform.children.SelectMany(c => c.gameObject.Family()).Prepend(this);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    // A child keeps its own position: it need not follow its parent
    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        // runs at once up to the first yield
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = this, routine = routine };
            if (coroutine.Step())
                Host.coroutines.Add(coroutine);
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine) => routine.stopped = true;

        public void StopAllCoroutines()
        {
            foreach (Coroutine coroutine in Host.coroutines.Where(c => c.owner == this))
                coroutine.stopped = true;
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool stopped;
        private int frame;
        private bool realtime;
        private float due;

        /// <summary>
        /// A coroutine keeps stepping after its object is deactivated or destroyed, while Unity
        /// stops it then.
        /// </summary>
        internal bool Ready => !stopped && frame != Time.frameCount && (realtime ? Time.realtimeSinceStartup : Time.time) >= due;

        internal bool Step()
        {
            stopped = !routine.MoveNext();
            frame = Time.frameCount;
            // Any other yielded value, even an IEnumerator or Coroutine, resumes on the next
            // frame, while Unity waits for those to finish.
            var wait = routine.Current as WaitForSeconds;
            realtime = wait is WaitForSecondsRealtime;
            due = wait == null ? 0 : (realtime ? Time.realtimeSinceStartup : Time.time) + wait.seconds;
            return !stopped;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class WaitForSecondsRealtime : WaitForSeconds
    {
        public WaitForSecondsRealtime(float time) : base(time) { }
    }
}
