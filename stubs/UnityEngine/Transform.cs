// Stand-in for UnityEngine's Transform and RectTransform (no rendering): the parent/child hierarchy,
// local and world position/rotation/scale through the parent chain, Translate/Rotate, and the UI
// rectangle (anchors, pivot, sizeDelta, anchoredPosition). A root Canvas that is not in world space
// covers the screen, so UI world positions are screen pixels.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space
    {
        World,
        Self,
    }

    public class Transform : Component, IEnumerable
    {
        internal Vector3 m_LocalPosition;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;

        [NonSerialized]
        internal Transform m_Parent;

        [NonSerialized]
        internal readonly List<Transform> m_Children = new List<Transform>();

        public Vector3 localPosition
        {
            get => GetLocalPosition();
            set => SetLocalPosition(value);
        }

        internal virtual Vector3 GetLocalPosition() => m_LocalPosition;

        internal virtual void SetLocalPosition(Vector3 value) => m_LocalPosition = value;

        public Quaternion localRotation
        {
            get => m_LocalRotation;
            set => m_LocalRotation = value.normalized;
        }

        public Vector3 localScale
        {
            get => m_LocalScale;
            set => m_LocalScale = value;
        }

        public Transform parent
        {
            get => m_Parent;
            set => SetParent(value, true);
        }

        public Vector3 position
        {
            get => m_Parent is null ? localPosition : m_Parent.TransformPoint(localPosition);
            set => localPosition = m_Parent is null ? value : m_Parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => m_Parent is null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
            set => localRotation = m_Parent is null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
        }

        /// <summary>
        /// Read-only here, whereas Unity's eulerAngles can also be set.
        /// </summary>
        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
        }

        /// <summary>Parent scales times the local scale, ignoring the skew of rotated parents.</summary>
        public Vector3 lossyScale => m_Parent is null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale);

        public Vector3 forward => rotation * Vector3.forward;

        public Transform root
        {
            get
            {
                Transform t = this;
                while (!(t.m_Parent is null))
                    t = t.m_Parent;
                return t;
            }
        }

        public int childCount => m_Children.Count;

        public Transform GetChild(int index) => m_Children[index];

        /// <summary>
        /// Enumerates a copy of the child list taken when the loop starts, so children reparented
        /// during a foreach are still visited; Unity's enumerator reads the live children by index.
        /// </summary>
        public IEnumerator GetEnumerator() => m_Children.ToArray().GetEnumerator();

        public bool IsChildOf(Transform p)
        {
            for (Transform t = this; !(t is null); t = t.m_Parent)
            {
                if (ReferenceEquals(t, p))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// A root always gives 0 here, whereas in Unity roots have their own order among the
        /// scene's root objects.
        /// </summary>
        public int GetSiblingIndex() => m_Parent is null ? 0 : m_Parent.m_Children.IndexOf(this);

        public void SetParent(Transform p) => SetParent(p, true);

        /// <summary>
        /// With worldPositionStays the world position, rotation and scale are kept; otherwise the
        /// local values are.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, m_Parent))
                return;
            if (!(p is null) && p.IsChildOf(this))
            {
                Debug.LogError("Cannot make a Transform a child of itself or of one of its children.");
                return;
            }
            bool wasActive = m_GameObject.activeInHierarchy;
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            Link(p);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                m_LocalScale = p is null ? scale : Divide(scale, p.lossyScale);
            }
            if (wasActive != m_GameObject.activeInHierarchy)
                GameObject.RefreshActivation(m_GameObject);
        }

        internal void Link(Transform p)
        {
            m_Parent?.m_Children.Remove(this);
            m_Parent = p;
            p?.m_Children.Add(this);
        }

        internal static Vector3 Divide(Vector3 a, Vector3 b) =>
            new Vector3(b.x == 0 ? a.x : a.x / b.x, b.y == 0 ? a.y : a.y / b.y, b.z == 0 ? a.z : a.z / b.z);

        private static Vector3 DivideOrZero(Vector3 a, Vector3 b) =>
            new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = localPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
            return m_Parent is null ? v : m_Parent.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = m_Parent is null ? p : m_Parent.InverseTransformPoint(p);
            return DivideOrZero(Quaternion.Inverse(m_LocalRotation) * (v - localPosition), m_LocalScale);
        }

        public Vector3 TransformDirection(Vector3 d) => rotation * d;

        /// <summary>In Space.Self the move follows the object's rotation (not its scale).</summary>
        public void Translate(Vector3 translation, Space relativeTo = Space.Self) =>
            position += relativeTo == Space.Self ? TransformDirection(translation) : translation;

        public void Translate(float x, float y, float z, Space relativeTo = Space.Self) => Translate(new Vector3(x, y, z), relativeTo);

        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo = Space.Self) =>
            Rotate(Quaternion.Euler(xAngle, yAngle, zAngle), relativeTo);

        public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self) => Rotate(Quaternion.AngleAxis(angle, axis), relativeTo);

        private void Rotate(Quaternion q, Space relativeTo)
        {
            if (relativeTo == Space.Self)
                localRotation = m_LocalRotation * q;
            else
                rotation = q * rotation;
        }
    }

    public sealed class RectTransform : Transform
    {
        internal Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        internal Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        internal Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        internal Vector2 m_SizeDelta = new Vector2(100, 100);
        internal Vector2 m_AnchoredPosition;

        /// <summary>A root canvas drawn on the screen: it covers the screen whatever is set on it.</summary>
        internal bool IsScreenRoot
        {
            get
            {
                if (!(m_Parent is null) || m_GameObject is null)
                    return false;
                Canvas canvas = m_GameObject.GetComponent<Canvas>();
                return !(canvas is null) && canvas.renderMode != RenderMode.WorldSpace;
            }
        }

        public Vector2 anchorMin
        {
            get => m_AnchorMin;
            set => m_AnchorMin = value;
        }

        public Vector2 anchorMax
        {
            get => m_AnchorMax;
            set => m_AnchorMax = value;
        }

        public Vector2 pivot
        {
            get => m_Pivot;
            set => m_Pivot = value;
        }

        public Vector2 sizeDelta
        {
            get => IsScreenRoot ? new Vector2(Screen.width, Screen.height) : m_SizeDelta;
            set => m_SizeDelta = value;
        }

        public Vector2 anchoredPosition
        {
            get => m_AnchoredPosition;
            set => m_AnchoredPosition = value;
        }

        /// <summary>The rectangle in local space: the anchored area of the parent plus sizeDelta.</summary>
        public Rect rect
        {
            get
            {
                Vector2 size;
                if (IsScreenRoot)
                    size = new Vector2(Screen.width, Screen.height);
                else
                    size = Vector2.Scale(ParentSize(), m_AnchorMax - m_AnchorMin) + m_SizeDelta;
                return new Rect(-Vector2.Scale(m_Pivot, size), size);
            }
        }

        private Vector2 ParentSize() => m_Parent is RectTransform p ? p.rect.size : Vector2.zero;

        private Vector2 AnchorOffset()
        {
            if (!(m_Parent is RectTransform p))
                return Vector2.zero;
            Rect pr = p.rect;
            Vector2 a = new Vector2(
                Mathf.LerpUnclamped(m_AnchorMin.x, m_AnchorMax.x, m_Pivot.x),
                Mathf.LerpUnclamped(m_AnchorMin.y, m_AnchorMax.y, m_Pivot.y));
            return pr.min + Vector2.Scale(pr.size, a);
        }

        internal override Vector3 GetLocalPosition()
        {
            if (IsScreenRoot)
                return new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
            Vector2 p = m_AnchoredPosition + AnchorOffset();
            return new Vector3(p.x, p.y, m_LocalPosition.z);
        }

        internal override void SetLocalPosition(Vector3 value)
        {
            m_AnchoredPosition = (Vector2)value - AnchorOffset();
            m_LocalPosition.z = value.z;
        }

        /// <summary>Bottom-left, top-left, top-right, bottom-right, in world space.</summary>
        public void GetWorldCorners(Vector3[] corners)
        {
            // A null array or one shorter than 4 throws here, whereas Unity's GetWorldCorners logs
            // an error and returns.
            Rect r = rect;
            corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin));
            corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax));
            corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax));
            corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin));
        }
    }
}
