// Stand-in for Unity's Transform and RectTransform: local and world placement under a parent, children, Space.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Which frame Rotate works in: the game only rotates in its own.</summary>
    public enum Space
    {
        Self
    }

    /// <summary>Position, rotation and scale of a GameObject, relative to its parent.</summary>
    public class Transform : Component
    {
        internal Vector3 lp, ls = Vector3.one;
        internal Quaternion lr = Quaternion.identity;
        internal Transform p;
        internal readonly List<Transform> kids = new List<Transform>();

        public Vector3 localPosition { get => lp; set => lp = value; }

        public Vector3 localScale { get => ls; set => ls = value; }

        public Transform parent => p;

        public Vector3 position
        {
            get => p == null ? lp : p.Point(lp);
            set => lp = p == null ? value : p.InversePoint(value);
        }

        public Quaternion rotation
        {
            get => p == null ? lr : p.rotation * lr;
            set => lr = p == null ? value : Quaternion.Inverse(p.rotation) * value;
        }

        public Vector3 forward => rotation * Vector3.forward;

        public int childCount => kids.Count;

        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException here, while Unity
        /// throws a UnityException.
        /// </summary>
        public Transform GetChild(int index) => kids[index];

        /// <summary>
        /// Only a direct child's exact name is matched here, while Unity's Find also accepts a
        /// slash-separated path through descendants.
        /// </summary>
        public Transform Find(string n) => kids.Find(k => k.name == n);

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 d = worldPosition - position;
            if (d != Vector3.zero)
            {
                rotation = Quaternion.LookRotation(d);
            }
        }

        // About the local axes (Space.Self).
        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo) => lr *= Quaternion.Euler(xAngle, yAngle, zAngle);

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 wp = position, s = Lossy;
            Quaternion wr = rotation;
            bool was = go.activeInHierarchy;
            Reparent(parent);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                ls = Div(s, p == null ? Vector3.one : p.Lossy);
            }
            if (was != go.activeInHierarchy)
            {
                Engine.SetLive(go, !was);
            }
        }

        internal void Reparent(Transform parent)
        {
            p?.kids.Remove(this);
            p = parent;
            parent?.kids.Add(this);
        }

        private Vector3 Lossy => p == null ? ls : Vector3.Scale(p.Lossy, ls);

        private Vector3 Point(Vector3 v)
        {
            v = lr * Vector3.Scale(ls, v) + lp;
            return p == null ? v : p.Point(v);
        }

        private Vector3 InversePoint(Vector3 v)
        {
            if (p != null)
            {
                v = p.InversePoint(v);
            }
            return Div(Quaternion.Inverse(lr) * (v - lp), ls);
        }

        private static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(a.x / b.x, a.y / b.y, a.z / b.z);
    }

    /// <summary>The Transform of a UI element; its layout values are plain state (no layout pass).</summary>
    public class RectTransform : Transform
    {
        /// <summary>
        /// These values are independent of one another and of localPosition here; in Unity they are
        /// derived from one another, so setting one changes the others.
        /// </summary>
        public Vector2 anchoredPosition { get; set; }

        public Vector2 sizeDelta { get; set; }

        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 offsetMin { get; set; }

        public Vector2 offsetMax { get; set; }
    }
}
