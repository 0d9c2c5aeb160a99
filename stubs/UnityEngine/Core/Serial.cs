// Stand-in for the Unity engine's serializer as Instantiate and AddComponent use it: which fields count, deep copies, defaults.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Serial
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly engine = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, bool> plain = new Dictionary<Type, bool>();
        static readonly object Skip = new object();

        static bool IsCore(Type t) => t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
            || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(GameObject);

        // Script types: public or [SerializeField] fields. Stand-in engine types: all their state. Never delegates.
        internal static FieldInfo[] Fields(Type type)
        {
            if (cache.TryGetValue(type, out var r)) return r;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object) && !IsCore(t); t = t.BaseType)
                foreach (var f in t.GetFields(Declared))
                    if (!f.IsDefined(typeof(NonSerializedAttribute)) && !typeof(Delegate).IsAssignableFrom(f.FieldType)
                        && (t.Assembly == engine || !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField)))))
                        list.Add(f);
            return cache[type] = list.ToArray();
        }

        internal static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        internal static bool IsSerializableClass(Type t) => t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t)
            && !typeof(Delegate).IsAssignableFrom(t)
            && (t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System") || typeof(UnityEventBase).IsAssignableFrom(t));

        internal static object New(Type t) =>
            t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

        // What the serializer leaves in a field it found null: "", empty arrays and lists, new [Serializable] objects.
        internal static object Default(Type t, int depth)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (IsList(t)) return Activator.CreateInstance(t);
            if (depth < 8 && IsSerializableClass(t)) { var o = New(t); Fill(o, depth + 1); return o; }
            return null;
        }

        // Only fields a script would serialize: public or [SerializeField].
        internal static void Fill(object o, int depth)
        {
            foreach (var f in Fields(o.GetType()))
                if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && f.GetValue(o) == null
                    && Default(f.FieldType, depth) is object d) f.SetValue(o, d);
        }

        // A copy as the serializer makes it: references to objects in the copied hierarchy go to their clones.
        static object Copy(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (v is string || IsPlain(t)) return v;
            if (depth > 10) return Skip;
            if (v is Array a)
            {
                if (IsPlain(t.GetElementType()) || t.GetElementType() == typeof(string)) return a.Clone();
                var r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) { var e = Copy(a.GetValue(i), map, depth + 1); if (e != Skip) r.SetValue(e, i); }
                return r;
            }
            if (IsList(t))
            {
                var r = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) { var c = Copy(e, map, depth + 1); r.Add(c == Skip ? null : c); }
                return r;
            }
            if (t.IsValueType) { CopyFields(v, v, map, depth); return v; }
            if (!IsSerializableClass(t)) return Skip;
            var n = New(t);
            CopyFields(v, n, map, depth);
            return n;
        }

        // Values with no references inside (numbers, vectors, colors) are copied as they are.
        static bool IsPlain(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(decimal)) return true;
            if (!t.IsValueType) return false;
            if (plain.TryGetValue(t, out var p)) return p;
            plain[t] = false;
            p = true;
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) p &= IsPlain(f.FieldType);
            return plain[t] = p;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map, int depth)
        {
            foreach (var f in Fields(from.GetType()))
            {
                var c = Copy(f.GetValue(from), map, depth + 1);
                if (c != Skip) f.SetValue(to, c);
            }
        }

        internal static T Instantiate<T>(T original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot) where T : Object
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var src = original as GameObject ?? (original as Component)?.gameObject;
            if (src is null) return (T)original.CloneLoose();
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var root = Shell(src, map);
            foreach (var pair in new List<KeyValuePair<object, object>>(map))
                if (pair.Key is Component c)
                {
                    CopyFields(c, pair.Value, map, 0);
                    Fill(pair.Value, 0);
                }
            root._name = src._name + "(Clone)";
            var rt = root.transform;
            rt._parent = parent;
            parent?.children.Add(rt);
            if (pos.HasValue) { rt.position = pos.Value; rt.rotation = rot.Value; }
            else if (worldStays) { rt.position = src.transform.position; rt.rotation = src.transform.rotation; }
            if (root.activeInHierarchy) root.Activate();
            return (T)map[original];
        }

        // The GameObjects and components of the copy, linked as the original's, before any field is copied.
        static GameObject Shell(GameObject src, Dictionary<object, object> map)
        {
            var g = new GameObject(src._name, true) { _activeSelf = src._activeSelf, tag = src.tag };
            map[src] = g;
            foreach (var c in src.components)
            {
                if (c.destroyed) continue;
                var n = (Component)New(c.GetType());
                n.go = g;
                g.components.Add(n);
                map[c] = n;
                if (c is Behaviour b) ((Behaviour)n)._enabled = b._enabled;
                if (c is Transform t)
                {
                    var nt = (Transform)n;
                    nt.lp = t.lp; nt.lr = t.lr; nt.ls = t.ls;
                    g.transform = nt;
                }
            }
            foreach (var ch in src.transform.children)
            {
                var cg = Shell(ch.gameObject, map);
                cg.transform._parent = g.transform;
                g.transform.children.Add(cg.transform);
            }
            return g;
        }
    }
}
