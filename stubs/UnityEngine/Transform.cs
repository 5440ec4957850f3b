// Stand-in for UnityEngine.Transform (plain engine stand-in): the hierarchy and
// local/world position, rotation and scale, computed through the parent chain.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentValue;

        public Vector3 localPosition { get; set; } = Vector3.zero;
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        #region Hierarchy
        public Transform parent { get { return parentValue; } set { SetParent(value, true); } }
        public int childCount { get { return children.Count; } }
        public Transform root { get { Transform t = this; while (t.parentValue != null) t = t.parentValue; return t; } }

        public void SetParent(Transform parent) { SetParent(parent, true); }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            // Unity refuses to make a descendant the parent, but this stub has no such check, so a
            // cycle makes root and the world-space getters loop forever.
            SetParentRaw(newParent);
            if (newParent != null) gameObject.sceneValue = newParent.gameObject.scene;
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 parentScale = newParent == null ? Vector3.one : newParent.lossyScale;
                localScale = new Vector3(Div(scale.x, parentScale.x), Div(scale.y, parentScale.y), Div(scale.z, parentScale.z));
            }
            bool isActive = gameObject.activeInHierarchy;
            if (wasActive && !isActive) gameObject.DeactivateTree();
            else if (!wasActive && isActive) gameObject.ActivateTree();
        }

        internal void SetParentRaw(Transform newParent)
        {
            parentValue?.children.Remove(this);
            parentValue = newParent;
            newParent?.children.Add(this);
        }

        public Transform GetChild(int index) { return children[index]; }
        public int GetSiblingIndex() { return parentValue == null ? 0 : parentValue.children.IndexOf(this); }

        public void SetSiblingIndex(int index)
        {
            if (parentValue == null) return;
            parentValue.children.Remove(this);
            parentValue.children.Insert(Math.Max(0, Math.Min(index, parentValue.children.Count)), this);
        }

        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        public bool IsChildOf(Transform parent)
        {
            for (Transform t = this; t != null; t = t.parentValue) if (t == parent) return true;
            return false;
        }

        /// <summary>Finds a descendant by name, or by a path of names separated by '/'.</summary>
        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (Transform c in current.children) if (c.name == part) { next = c; break; }
                if (next == null) return null;
                current = next;
            }
            return current;
        }

        public Transform FindChild(string n) { return Find(n); }

        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
        #endregion

        #region World space
        public Vector3 lossyScale
        {
            // This multiplies the scales axis by axis and ignores rotation between the levels, so
            // a rotated child under a non-uniformly scaled parent can differ from Unity.
            get { return parentValue == null ? localScale : Vector3.Scale(parentValue.lossyScale, localScale); }
        }

        public Vector3 position
        {
            get { return parentValue == null ? localPosition : parentValue.TransformPoint(localPosition); }
            set { localPosition = parentValue == null ? value : parentValue.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentValue == null ? localRotation : parentValue.rotation * localRotation; }
            set { localRotation = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
        public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }
        public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(localPosition, localRotation, localScale);
                return parentValue == null ? local : parentValue.localToWorldMatrix * local;
            }
        }

        public Vector3 TransformPoint(Vector3 p) { return rotation * Vector3.Scale(lossyScale, p) + position; }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (p - position);
            Vector3 s = lossyScale;
            return new Vector3(Div(local.x, s.x), Div(local.y, s.y), Div(local.z, s.z));
        }

        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }
        #endregion

        #region Moving
        public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }
        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z), Space.Self); }

        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = localRotation * q;
            else rotation = q * rotation;
        }

        public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 dir = worldPosition - position;
            if (dir.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(dir, worldUp);
        }
        #endregion

        internal virtual void CopyFrom(Transform other)
        {
            localPosition = other.localPosition;
            localRotation = other.localRotation;
            localScale = other.localScale;
            // As the engine does: the children move over, and the object keeps its place among its siblings.
            Transform p = other.parentValue;
            int index = other.GetSiblingIndex();
            other.SetParentRaw(null);
            foreach (Transform c in other.children.ToArray()) c.SetParentRaw(this);
            SetParentRaw(p);
            SetSiblingIndex(index);
        }
    }
}
