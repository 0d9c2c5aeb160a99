// Stand-in for the Unity engine's Object base class: identity, fake null after Destroy, Instantiate, and the scripting attributes.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal string _name = "";
        internal bool destroyed;

        public Object() { Engine.objects.Add(this); }

        public string name
        {
            get => this is Component c && c.gameObject is GameObject g ? g._name : _name;
            set { if (this is Component c && c.gameObject is GameObject g) g._name = value; else _name = value; }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj, float t = 0f) => Engine.Destroy(obj, t);
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
        /// <summary>
        /// This does nothing in this stub. In Unity it keeps the target from being destroyed when a
        /// new scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T Instantiate<T>(T original) where T : Object => Serial.Instantiate(original, null, true, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Serial.Instantiate(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            Serial.Instantiate(original, parent, worldPositionStays, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Serial.Instantiate(original, null, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            Serial.Instantiate(original, parent, true, position, rotation);

        // Objects of type T on active GameObjects (plus loose objects such as textures).
        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.Live().OfType<T>().Where(o => o is GameObject g ? g.activeInHierarchy : !(o is Component c) || c.gameObject != null && c.gameObject.activeInHierarchy).ToArray();

        // A copy of a loose object (material, mesh...): its fields are shared shallowly, as the asset data is.
        internal Object CloneLoose()
        {
            var o = (Object)MemberwiseClone();
            Engine.objects.Add(o);
            o._name = _name + "(Clone)";
            return o;
        }
    }

    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class SerializeField : Attribute { }
    public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContextMenu : Attribute
    {
        /// <summary>
        /// The item name is dropped in this stub, while Unity's ContextMenu keeps it in its
        /// menuItem field.
        /// </summary>
        public ContextMenu(string itemName) { }
    }
}
