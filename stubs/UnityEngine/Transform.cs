// Stand-in for the Unity engine (no rendering): Transform (hierarchy, local and world pose) and RectTransform.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [SerializeField] Vector3 lp;
        [SerializeField] Quaternion lr = Quaternion.identity;
        [SerializeField] Vector3 ls = Vector3.one;
        Transform p;
        readonly List<Transform> kids = new List<Transform>();

        internal Transform() { }

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        /// <summary>
        /// Read-only in this stub; Unity's localEulerAngles can also be set, as can eulerAngles
        /// below.
        /// </summary>
        public Vector3 localEulerAngles => lr.eulerAngles;

        public Vector3 position
        {
            get => p == null ? lp : p.localToWorldMatrix.MultiplyPoint3x4(lp);
            set => lp = p == null ? value : p.worldToLocalMatrix.MultiplyPoint3x4(value);
        }
        public Quaternion rotation
        {
            get => p == null ? lr : p.rotation * lr;
            set => lr = p == null ? value : Quaternion.Inverse(p.rotation) * value;
        }
        public Vector3 eulerAngles => rotation.eulerAngles;
        public Vector3 lossyScale => p == null ? ls : Vector3.Scale(p.lossyScale, ls);
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 m = Matrix4x4.TRS(lp, lr, ls);
                return p == null ? m : p.localToWorldMatrix * m;
            }
        }
        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        public Vector3 TransformPoint(Vector3 position) => localToWorldMatrix.MultiplyPoint3x4(position);
        public Vector3 InverseTransformPoint(Vector3 position) => worldToLocalMatrix.MultiplyPoint3x4(position);
        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;

        public void Rotate(Vector3 eulers) => lr = lr * Quaternion.Euler(eulers);
        public void Rotate(float xAngle, float yAngle, float zAngle) => Rotate(new Vector3(xAngle, yAngle, zAngle));
        public void LookAt(Vector3 worldPosition)
        {
            Vector3 d = worldPosition - position;
            if (d != Vector3.zero) rotation = Quaternion.LookRotation(d);
        }

        public Transform parent => p;
        public Transform root => p == null ? this : p.root;
        public int childCount => kids.Count;
        /// <summary>
        /// A bad index throws the List's ArgumentOutOfRangeException here, where Unity throws a
        /// UnityException.
        /// </summary>
        public Transform GetChild(int index) => kids[index];
        public IEnumerator GetEnumerator() => kids.ToArray().GetEnumerator();

        public void SetParent(Transform parent) => SetParent(parent, true);
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, p)) return;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            if (p != null) { go.scene = root.go.scene; p.kids.Remove(this); }
            p = parent;
            if (p != null) p.kids.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                ls = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
            }
            go.RefreshTree();
        }

        internal RectTransform ToRect()
        {
            var r = new RectTransform { go = go, p = p };
            Transform t = r;
            t.lp = lp; t.lr = lr; t.ls = ls;
            if (p != null) p.kids[p.kids.IndexOf(this)] = r;
            foreach (Transform k in kids) k.p = r;
            t.kids.AddRange(kids);
            go.components[0] = r;
            go.transform = r;
            destroyed = true;
            Runtime.comps.Add(r);
            return r;
        }
    }

    public sealed class RectTransform : Transform
    {
        /// <summary>
        /// anchoredPosition and sizeDelta are only stored in this stub; in Unity, setting them
        /// moves and resizes the rect through its anchors and pivot.
        /// </summary>
        [field: SerializeField] public Vector2 anchoredPosition { get; set; }
        [field: SerializeField] public Vector2 sizeDelta { get; set; }
    }
}
