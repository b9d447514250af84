// Stand-in for Unity's engine (UnityEngine): Transform with a real parent/child hierarchy
// (local and world position, rotation and scale) and RectTransform.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 lpos;
        internal Quaternion lrot = Quaternion.identity;
        internal Vector3 lscale = Vector3.one;

        public Transform parent { get { return parentT; } set { SetParent(value, true); } }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (ReferenceEquals(newParent, parentT)) return;
            for (var p = newParent; p != null; p = p.parentT)
                if (ReferenceEquals(p, this)) return; // never a child of itself
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            if (parentT != null) Engine.RemoveRef(parentT.children, this);
            parentT = newParent;
            if (newParent != null) newParent.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = newParent == null ? Vector3.one : newParent.lossyScale;
                lscale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            Engine.RefreshTree(go);
        }

        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        public Vector3 localPosition { get { return lpos; } set { lpos = value; } }
        public Quaternion localRotation { get { return lrot; } set { lrot = value; } }
        public Vector3 localScale { get { return lscale; } set { lscale = value; } }

        public Vector3 position
        {
            get { return parentT == null ? lpos : parentT.TransformPoint(lpos); }
            set { lpos = parentT == null ? value : parentT.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentT == null ? lrot : parentT.rotation * lrot; }
            set { lrot = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

        // World scale, ignoring rotation between the levels.
        internal Vector3 lossyScale
        {
            // Unity exposes lossyScale as a public property. Here it is internal, so game code
            // cannot read it.
            get { return parentT == null ? lscale : Vector3.Scale(parentT.lossyScale, lscale); }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 inParent = lpos + lrot * Vector3.Scale(lscale, p);
            return parentT == null ? inParent : parentT.TransformPoint(inParent);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 inParent = parentT == null ? p : parentT.InverseTransformPoint(p);
            Vector3 v = Quaternion.Inverse(lrot) * (inParent - lpos);
            return new Vector3(Div(v.x, lscale.x), Div(v.y, lscale.y), Div(v.z, lscale.z));
        }

        public void Translate(Vector3 translation, Space relativeTo = Space.Self)
        {
            position += relativeTo == Space.World ? translation : rotation * translation;
        }

        public void Translate(float x, float y, float z, Space relativeTo = Space.Self)
        {
            Translate(new Vector3(x, y, z), relativeTo);
        }

        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) lrot = lrot * q;
            else rotation = q * rotation;
        }

        public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
        {
            if (relativeTo == Space.Self) lrot = lrot * Quaternion.AngleAxis(angle, axis);
            else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index) { return children[index]; }

        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        internal void CopyPlacementFrom(Transform other)
        {
            lpos = other.lpos;
            lrot = other.lrot;
            lscale = other.lscale;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100f, 100f);

        // Centred on the pivot, as with Unity's default pivot of (0.5, 0.5).
        public Rect rect { get { return new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y); } }
    }
}
