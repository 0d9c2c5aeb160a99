// Stand-in for the Unity engine's UnityEvent family: runtime listeners plus serialized (scene-wired) calls made by reflection.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // A scene-wired call: target and method name, with an optional fixed argument.
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public object argument;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        public void AddPersistentListener(Object target, string methodName, object argument = null) =>
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });

        // Calls on destroyed targets are skipped; the fixed argument wins over the event's own.
        protected void InvokePersistent(object arg, bool hasArg)
        {
            foreach (var c in m_PersistentCalls.ToArray())
            {
                if (!c.target) continue;
                var m = Messages.FindCall(c.target.GetType(), c.methodName, hasArg || c.argument != null);
                if (m == null) Debug.LogError("UnityEvent: no method " + c.methodName + " on " + c.target);
                else Messages.Call(c.target, m, c.argument ?? arg, true);
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => (calls ??= new List<UnityAction>()).Add(call);
        /// <summary>
        /// List.Remove drops only the first equal delegate, so a listener added twice still runs
        /// once; Unity's RemoveListener removes every call with that target and method.
        /// </summary>
        public void RemoveListener(UnityAction call) => calls?.Remove(call);
        public void Invoke()
        {
            InvokePersistent(null, false);
            if (calls != null) foreach (var c in calls.ToArray()) c();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => (calls ??= new List<UnityAction<T0>>()).Add(call);
        public void RemoveListener(UnityAction<T0> call) => calls?.Remove(call);
        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0, true);
            if (calls != null) foreach (var c in calls.ToArray()) c(arg0);
        }
    }
}
