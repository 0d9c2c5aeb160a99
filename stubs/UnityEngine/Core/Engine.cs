// Stand-in for the Unity engine's player loop (host side): frames, message methods, coroutines, deferred Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<Object> objects = new List<Object>();
        static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, double>> destroyQueue = new List<KeyValuePair<Object, double>>();
        static readonly List<Action> endOfFrame = new List<Action>();

        internal static IEnumerable<Object> Live() => objects.Where(o => !o.destroyed).ToArray();

        // One frame: Start, Update + coroutines, Start again, render (OnPostRender), end of frame.
        public static void Step()
        {
            Time.frameCount++;
            Time.now += Time.deltaTime;
            RunStarts();
            // Only Update is sent in this loop; LateUpdate, FixedUpdate and the other per-frame
            // messages Unity sends are never called here.
            foreach (var o in Live())
                if (o is MonoBehaviour mb && mb.started && !mb.destroyed && mb.isActiveAndEnabled) Messages.Send(mb, "Update");
            foreach (var c in coroutines.ToArray())
                if (!c.done && ReadyInUpdate(c)) Advance(c);
            RunStarts();
            foreach (var o in Live())
            {
                if (!(o is Camera cam) || cam.destroyed || !cam.isActiveAndEnabled) continue;
                foreach (var comp in cam.gameObject.components.ToArray())
                    if (comp is MonoBehaviour mb && !mb.destroyed && mb.isActiveAndEnabled && Messages.Send(mb, "OnPostRender") is IEnumerator e)
                        mb.StartCoroutine(e);
            }
            foreach (var c in coroutines.ToArray())
                if (!c.done && c.wait is WaitForEndOfFrame) Advance(c);
            while (endOfFrame.Count > 0)
            {
                var a = endOfFrame[0];
                endOfFrame.RemoveAt(0);
                try { a(); } catch (Exception ex) { Debug.LogException(ex); }
            }
            // Due destroys run only after rendering and the end-of-frame work, whereas Unity
            // finishes destroying objects after the Update loop and before rendering.
            for (var due = TakeDue(); due.Count > 0; due = TakeDue())
                foreach (var o in due) DestroyNow(o);
            objects.RemoveAll(o => o.destroyed);
        }

        public static void Run(float seconds)
        {
            int n = (int)Math.Ceiling(seconds / Time.deltaTime - 1e-4);
            for (int i = 0; i < n; i++) Step();
        }

        public static void OnEndOfFrame(Action a) => endOfFrame.Add(a);

        // Destroys every object and forgets all pending work, time, input and the PlayerPrefs cache.
        public static void Reset()
        {
            foreach (var o in Live())
                if (o is GameObject g && g.transform.parent == null) DestroyNow(g);
            foreach (var o in objects) o.destroyed = true;
            objects.Clear(); pendingStart.Clear(); coroutines.Clear(); destroyQueue.Clear(); endOfFrame.Clear();
            Time.now = 0; Time.frameCount = 0;
            Input.Reset(); PlayerPrefs.Drop(); Resources.Clear(); Screen.SetResolution(1080, 1920, true);
        }

        static void RunStarts()
        {
            foreach (var mb in pendingStart.ToArray())
            {
                pendingStart.Remove(mb);
                if (mb.destroyed || mb.started || !mb.isActiveAndEnabled) continue;
                mb.started = true;
                if (Messages.Send(mb, "Start") is IEnumerator e) mb.StartCoroutine(e);
            }
        }

        // Awake (once), then OnEnable when enabled; called as the component's GameObject becomes active.
        internal static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Messages.Send(mb, "Awake");
            }
            if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Enable(mb);
        }

        internal static void Enable(MonoBehaviour mb)
        {
            if (mb.live) return;
            mb.live = true;
            if (!mb.started && !pendingStart.Contains(mb)) pendingStart.Add(mb);
            Messages.Send(mb, "OnEnable");
        }

        internal static void Disable(MonoBehaviour mb)
        {
            if (!mb.live) return;
            mb.live = false;
            Messages.Send(mb, "OnDisable");
        }

        internal static void Destroy(Object o, float t)
        {
            if (o is null || o.destroyed) return;
            destroyQueue.Add(new KeyValuePair<Object, double>(o, Time.now + t));
        }

        static List<Object> TakeDue()
        {
            var due = destroyQueue.Where(p => p.Value <= Time.now + 1e-6).ToList();
            destroyQueue.RemoveAll(p => p.Value <= Time.now + 1e-6);
            return due.Select(p => p.Key).ToList();
        }

        internal static void DestroyNow(Object o)
        {
            if (o is null || o.destroyed) return;
            if (o is GameObject go)
            {
                if (go.activeInHierarchy) go.Deactivate();
                go.DestroyTree();
                go.transform._parent?.children.Remove(go.transform);
            }
            else if (o is Transform)
                Debug.LogError("Can't destroy Transform component of '" + o.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
            else if (o is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    Disable(mb);
                    StopCoroutines(mb);
                    if (mb.awoken) Messages.Send(mb, "OnDestroy");
                }
                c.gameObject?.components.Remove(c);
                c.destroyed = true;
            }
            else o.destroyed = true;
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine(owner, routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, object routine = null)
        {
            foreach (var c in coroutines.ToArray())
                if (c.owner == (object)owner && (routine == null || routine == (object)c || routine == c.root)) Finish(c);
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            c.stack.Clear();
            coroutines.Remove(c);
        }

        static bool ReadyInUpdate(Coroutine c)
        {
            if (c.wait is Coroutine other) return other.done;
            if (c.frame >= Time.frameCount || c.wait is WaitForEndOfFrame) return false;
            return !(c.wait is WaitForSeconds) || Time.now + 1e-6 >= c.resumeAt;
        }

        // Runs the coroutine to its next yield; nested IEnumerators (and WaitUntil/WaitWhile) run on its stack.
        static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                if (c.stack.Count == 0)
                {
                    // Finished: whoever waits on it goes on in the same frame.
                    Finish(c);
                    foreach (var waiter in coroutines.ToArray()) if (waiter.wait == c) Advance(waiter);
                    return;
                }
                var top = c.stack[c.stack.Count - 1];
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(c); return; }
                if (c.done) return;
                if (!more) { c.stack.RemoveAt(c.stack.Count - 1); continue; }
                var y = top.Current;
                if (y is IEnumerator nested) { c.stack.Add(nested); continue; }
                c.wait = y;
                c.frame = Time.frameCount;
                if (y is WaitForSeconds w) c.resumeAt = Time.now + w.seconds;
                return;
            }
        }
    }

    // Finds and calls message methods by reflection at any access level, walking base types.
    internal static class Messages
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string, bool), MethodInfo> cache = new Dictionary<(Type, string, bool), MethodInfo>();

        // A method with one parameter when an argument is given, else one without; falls back to the other.
        internal static MethodInfo FindCall(Type type, string name, bool withArg)
        {
            if (cache.TryGetValue((type, name, withArg), out var found)) return found;
            MethodInfo zero = null, one = null;
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var m in t.GetMethods(All))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    int n = m.GetParameters().Length;
                    if (n == 0 && zero == null) zero = m;
                    if (n == 1 && one == null) one = m;
                }
            return cache[(type, name, withArg)] = withArg ? one ?? zero : zero ?? one;
        }

        internal static object Send(object target, string name)
        {
            var m = FindCall(target.GetType(), name, false);
            return m == null || m.GetParameters().Length != 0 ? null : Call(target, m, null, false);
        }

        // Calls m with arg converted to its parameter type; exceptions are logged, or rethrown when asked.
        internal static object Call(object target, MethodInfo m, object arg, bool rethrow)
        {
            try
            {
                var ps = m.GetParameters();
                if (ps.Length == 0) return m.Invoke(target, null);
                var pt = ps[0].ParameterType;
                if (arg == null) arg = pt.IsValueType ? Activator.CreateInstance(pt) : null;
                else if (!pt.IsInstanceOfType(arg) && arg is IConvertible)
                    arg = pt.IsEnum ? Enum.Parse(pt, arg.ToString()) : Convert.ChangeType(arg, pt, CultureInfo.InvariantCulture);
                return m.Invoke(target, new[] { arg });
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                if (rethrow) ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                Debug.LogException(e.InnerException);
            }
            catch (Exception e) when (!rethrow)
            {
                Debug.LogException(e);
            }
            return null;
        }
    }

    public static class Time
    {
        internal static double now;
        /// <summary>
        /// deltaTime is fixed at one thirtieth of a second here, unlike Unity, where it is the
        /// measured length of the last frame.
        /// </summary>
        public static float deltaTime => 1f / 30f;
        public static float time => (float)now;
        public static double timeAsDouble => now;
        public static int frameCount { get; internal set; }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal readonly List<IEnumerator> stack = new List<IEnumerator>();
        internal object wait;
        internal int frame;
        internal double resumeAt;
        internal bool done;
        internal Coroutine(MonoBehaviour owner, IEnumerator root) { this.owner = owner; this.root = root; stack.Add(root); }
    }
}
