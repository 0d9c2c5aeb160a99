// Stand-in for the Unity engine's Component, Behaviour and MonoBehaviour (enabled state, coroutines).
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public string tag { get => go.tag; set => go.tag = value; }

        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public bool CompareTag(string tag) => go.tag == tag;
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) =>
            go.SendMessage(methodName, value, options);
        public void SendMessage(string methodName, SendMessageOptions options) => go.SendMessage(methodName, null, options);
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour mb && mb.awoken && !destroyed && go != null && go.activeInHierarchy)
                {
                    if (value) Engine.Enable(mb); else Engine.Disable(mb);
                }
            }
        }
        public bool isActiveAndEnabled => _enabled && go != null && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, live;

        // Runs to the first yield at once; null (with an error) when the GameObject is inactive.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // A null routine gives null here, unlike Unity, which throws NullReferenceException.
            if (routine == null || destroyed) return null;
            if (go == null || !go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Engine.Start(this, routine);
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) Engine.StopCoroutines(this, routine); }
        public void StopCoroutine(IEnumerator routine) { if (routine != null) Engine.StopCoroutines(this, routine); }
        public void StopAllCoroutines() => Engine.StopCoroutines(this);
    }
}
