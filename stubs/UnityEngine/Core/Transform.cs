// Stand-in for the Unity engine's Transform: parent/children hierarchy with local and world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 lp;
        internal Quaternion lr = Quaternion.identity;
        internal Vector3 ls = Vector3.one;

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Transform parent { get => _parent; set => SetParent(value); }

        public Vector3 position
        {
            get => _parent is null ? lp : _parent.localToWorldMatrix.MultiplyPoint3x4(lp);
            set => lp = _parent is null ? value : _parent.worldToLocalMatrix.MultiplyPoint3x4(value);
        }
        public Quaternion rotation
        {
            get => _parent is null ? lr : _parent.rotation * lr;
            set => lr = _parent is null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }
        /// <summary>
        /// Ignores rotations between levels, unlike Unity, which reads lossyScale off the world
        /// matrix: a child turned 90° about z under a parent scaled (2,1,1) gives (2,1,1) here but
        /// about (1,2,1) in Unity.
        /// </summary>
        public Vector3 lossyScale => _parent is null ? ls : Vector3.Scale(_parent.lossyScale, ls);

        public Matrix4x4 localToWorldMatrix =>
            _parent is null ? Matrix4x4.TRS(lp, lr, ls) : _parent.localToWorldMatrix * Matrix4x4.TRS(lp, lr, ls);
        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, _parent)) return;
            for (var a = p; !(a is null); a = a._parent)
                if (ReferenceEquals(a, this)) { Debug.LogError("Cannot parent a Transform under itself"); return; }
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            bool was = gameObject.activeInHierarchy;
            _parent?.children.Remove(this);
            _parent = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                if (!(p is null))
                {
                    Vector3 s = p.lossyScale;
                    ls = new Vector3(s.x != 0 ? ws.x / s.x : 0, s.y != 0 ? ws.y / s.y : 0, s.z != 0 ? ws.z / s.z : 0);
                }
                else ls = ws;
            }
            bool now = gameObject.activeInHierarchy;
            if (was != now) { if (now) gameObject.Activate(); else gameObject.Deactivate(); }
        }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 d = worldPosition - position;
            if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d, worldUp);
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        // A child by name, or by a path of names separated by '/'.
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (var part in n.Split('/'))
            {
                t = t.children.Find(c => c.name == part);
                if (t is null) return null;
            }
            return t;
        }

        /// <summary>
        /// Walks a copy of the children, so reparenting them inside a foreach still visits each;
        /// Unity's enumerator reads them live by index.
        /// </summary>
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }
}
