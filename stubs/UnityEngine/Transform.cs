// Stands in for Unity's engine core: Transform and RectTransform (hierarchy, values stored as set; position = parent position + local).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parent_;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 m_LocalPosition, m_LocalScale = Vector3.one;
        Quaternion m_LocalRotation = Quaternion.identity;

        internal Transform() { }

        public Transform parent { get => parent_; set => SetParent(value); }
        public Transform root => parent_ == null ? this : parent_.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parent_) return;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            bool was = gameObject.activeInHierarchy;
            parent_?.children.Remove(this);
            parent_ = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                m_LocalScale = new Vector3(ps.x == 0 ? scale.x : scale.x / ps.x, ps.y == 0 ? scale.y : scale.y / ps.y, ps.z == 0 ? scale.z : scale.z / ps.z);
            }
            bool now = gameObject.activeInHierarchy;
            if (!was && now) GameObject.Activate(gameObject);
            else if (was && !now) GameObject.Deactivate(gameObject);
        }

        internal void Unlink() { parent_?.children.Remove(this); parent_ = null; }

        // A name or a path "a/b" through direct children, inactive ones included.
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (var part in n.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public bool IsChildOf(Transform p)
        {
            for (var t = this; t != null; t = t.parent_) if (t == p) return true;
            return false;
        }

        /// <summary>
        /// Roots report 0 here and SetSiblingIndex ignores them, since this stub keeps no list of a
        /// scene's roots. In Unity, a root's sibling index is its place among the scene's root
        /// objects and can be changed.
        /// </summary>
        public int GetSiblingIndex() => parent_ == null ? 0 : parent_.children.IndexOf(this);
        public void SetSiblingIndex(int index)
        {
            if (parent_ == null) return;
            parent_.children.Remove(this);
            parent_.children.Insert(Mathf.Clamp(index, 0, parent_.children.Count), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Vector3 position
        {
            get => parent_ == null ? m_LocalPosition : parent_.position + m_LocalPosition;
            set => m_LocalPosition = parent_ == null ? value : value - parent_.position;
        }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
        public Vector3 lossyScale => parent_ == null ? m_LocalScale : Vector3.Scale(parent_.lossyScale, m_LocalScale);
        public Quaternion rotation
        {
            get => parent_ == null ? m_LocalRotation : parent_.rotation * m_LocalRotation;
            set
            {
                var p = parent_ == null ? Quaternion.identity : parent_.rotation;
                m_LocalRotation = new Quaternion(-p.x, -p.y, -p.z, p.w) * value;
            }
        }
        public Vector3 localEulerAngles { get => m_LocalRotation.eulerAngles; set => m_LocalRotation = Quaternion.Euler(value); }

        internal virtual void CopyFrom(Transform t)
        {
            m_LocalPosition = t.m_LocalPosition;
            m_LocalScale = t.m_LocalScale;
            m_LocalRotation = t.m_LocalRotation;
        }

        // AddComponent<RectTransform> on a plain object: the RectTransform takes the Transform's place.
        internal RectTransform BecomeRect()
        {
            var rt = new RectTransform { gameObject_ = gameObject_, parent_ = parent_ };
            rt.CopyFrom(this);
            if (parent_ != null) parent_.children[parent_.children.IndexOf(this)] = rt;
            foreach (var c in children) { c.parent_ = rt; rt.children.Add(c); }
            gameObject_.components[0] = rt;
            destroyed_ = true;
            return rt;
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100, 100);

        internal RectTransform() { }

        /// <summary>
        /// This stub has no anchors: anchoredPosition is localPosition itself, and sizeDelta is the
        /// whole size used by rect and the offsets. Unity measures anchoredPosition from the anchor
        /// reference point and adds sizeDelta to the span between the anchors.
        /// </summary>
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        public Vector3 anchoredPosition3D { get => localPosition; set => localPosition = value; }
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);

        public Vector2 offsetMin
        {
            get => anchoredPosition - new Vector2(sizeDelta.x * pivot.x, sizeDelta.y * pivot.y);
            set
            {
                Vector2 d = value - offsetMin;
                sizeDelta -= d;
                anchoredPosition += new Vector2(d.x * (1 - pivot.x), d.y * (1 - pivot.y));
            }
        }
        public Vector2 offsetMax
        {
            get => anchoredPosition + new Vector2(sizeDelta.x * (1 - pivot.x), sizeDelta.y * (1 - pivot.y));
            set
            {
                Vector2 d = value - offsetMax;
                sizeDelta += d;
                anchoredPosition += new Vector2(d.x * pivot.x, d.y * pivot.y);
            }
        }

        internal override void CopyFrom(Transform t)
        {
            base.CopyFrom(t);
            if (!(t is RectTransform r)) return;
            pivot = r.pivot; sizeDelta = r.sizeDelta;
        }
    }
}
