// Stand-in for the Unity engine's GameObject: components, active state with OnEnable/OnDisable, tags, Find, SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool _activeSelf = true;

        public Transform transform { get; internal set; }
        public string tag { get; set; } = "Untagged";
        public GameObject gameObject => this;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false)
        {
            transform = new Transform { go = this };
            components.Add(transform);
        }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var t in components) AddComponent(t);
        }
        internal GameObject(string name, bool bare) { _name = name; }

        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => !destroyed && _activeSelf && (transform._parent is null || transform._parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (_activeSelf == value || destroyed) return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            if (was == activeInHierarchy) return;
            if (value) Activate(); else Deactivate();
        }

        // This object just became active in the hierarchy: Awake/OnEnable here, then in active children.
        internal void Activate()
        {
            foreach (var c in components.ToArray())
            {
                if (!activeInHierarchy) return;
                if (c is MonoBehaviour mb && !mb.destroyed) Engine.Wake(mb);
            }
            foreach (var t in transform.children.ToArray())
                if (activeInHierarchy && t.gameObject._activeSelf) t.gameObject.Activate();
        }

        // This object just left the active hierarchy: OnDisable and its coroutines stop, here and below.
        internal void Deactivate()
        {
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb)
                {
                    Engine.Disable(mb);
                    Engine.StopCoroutines(mb);
                }
            foreach (var t in transform.children.ToArray())
                if (t.gameObject._activeSelf) t.gameObject.Deactivate();
        }

        internal void DestroyTree()
        {
            foreach (var c in components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    Engine.StopCoroutines(mb);
                    if (mb.awoken) Messages.Send(mb, "OnDestroy");
                }
                c.destroyed = true;
            }
            destroyed = true;
            foreach (var t in transform.children.ToArray()) t.gameObject.DestroyTree();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Serial.New(type);
            c.go = this;
            if (c is Transform nt)
            {
                // A Transform subclass (RectTransform) takes over the plain Transform's place and links.
                var old = transform;
                nt.lp = old.lp; nt.lr = old.lr; nt.ls = old.ls; nt._parent = old._parent;
                nt.children.AddRange(old.children);
                foreach (var ch in nt.children) ch._parent = nt;
                if (old._parent != null) old._parent.children[old._parent.children.IndexOf(old)] = nt;
                components[components.IndexOf(old)] = nt;
                old.destroyed = true;
                transform = nt;
                return nt;
            }
            components.Add(c);
            Serial.Fill(c, 0);
            if (c is MonoBehaviour mb && activeInHierarchy) Engine.Wake(mb);
            return c;
        }

        public T GetComponent<T>() => components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();

        // Depth first, this object first; inactive objects only when asked.
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }
        static void Collect<T>(GameObject g, bool inactive, List<T> found)
        {
            if (!inactive && !g.activeInHierarchy) return;
            found.AddRange(g.GetComponents<T>());
            foreach (var t in g.transform.children) Collect(t.gameObject, inactive, found);
        }

        public bool CompareTag(string tag) => this.tag == tag;

        // Calls the method on every MonoBehaviour of this (active) object, at any access level.
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool found = false;
            if (activeInHierarchy)
                foreach (var c in components.ToArray())
                {
                    if (!(c is MonoBehaviour) || c.destroyed) continue;
                    var m = Messages.FindCall(c.GetType(), methodName, value != null);
                    if (m == null) continue;
                    found = true;
                    Messages.Call(c, m, value, false);
                }
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);

        static IEnumerable<GameObject> Active() => Engine.Live().OfType<GameObject>().Where(g => g.activeInHierarchy);
        /// <summary>
        /// Only an exact name matches here, unlike Unity, which also treats a name containing '/'
        /// as a path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) => Active().FirstOrDefault(g => g._name == name);
        /// <summary>
        /// Tags are not checked against a defined list here, so an unknown tag gives null or an
        /// empty array, where Unity throws for a tag that is not defined.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Active().FirstOrDefault(g => g.tag == tag);
        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        public static GameObject[] FindGameObjectsWithTag(string tag) => Active().Where(g => g.tag == tag).ToArray();
    }
}
