// Stand-in for Unity's Transform and RectTransform: the hierarchy, local and world position,
// rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 localPos;
        Quaternion localRot = Quaternion.identity;
        Vector3 localScl = Vector3.one;

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public Transform root { get { Transform t = this; while (t.parentTransform != null) t = t.parentTransform; return t; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        /// <summary>
        /// Iterates a copy of the child list, so children reparented inside the loop are still
        /// visited; Unity's enumerator reads the live list by index.
        /// </summary>
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentTransform) return;
            Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
            bool was = gameObject.activeInHierarchy;
            if (parentTransform != null) parentTransform.children.Remove(this);
            parentTransform = p;
            if (p != null)
            {
                p.children.Add(this);
                if (p.gameObject.isAsset) Host.MakeAsset(gameObject);
            }
            else Host.Reroot(gameObject);
            if (worldPositionStays)
            {
                position = pos; rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            Host.ActivationChanged(gameObject, was);
        }

        static float Div(float a, float b) { return b == 0f ? a : a / b; }

        public void SetSiblingIndex(int index)
        {
            // A root transform keeps its place here; Unity reorders it among the scene's root
            // objects.
            if (parentTransform == null) return;
            parentTransform.children.Remove(this);
            parentTransform.children.Insert(Mathf.Clamp(index, 0, parentTransform.children.Count), this);
        }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in t.children) if (c.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
        public Quaternion localRotation { get { return localRot; } set { localRot = value.normalized; } }
        public Vector3 localScale { get { return localScl; } set { localScl = value; } }
        public Vector3 localEulerAngles { get { return localRot.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return parentTransform == null ? localPos : parentTransform.TransformPoint(localPos); }
            set { localPos = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        /// <summary>While nonzero (Physics.Simulate's pass over the colliders, which moves nothing), world values are kept once worked out.</summary>
        internal static int frozen;
        /// <summary>
        /// While frozen equals a stamp, rotation, lossyScale and localToWorldMatrix return the
        /// value cached under that stamp even if a transform has moved since; Unity always reads
        /// the current hierarchy.
        /// </summary>
        [System.NonSerialized] int rotationStamp, scaleStamp, matrixStamp;
        [System.NonSerialized] Quaternion frozenRotation;
        [System.NonSerialized] Vector3 frozenScale;
        [System.NonSerialized] Matrix4x4 frozenMatrix;

        public Quaternion rotation
        {
            get
            {
                if (frozen != 0 && rotationStamp == frozen) return frozenRotation;
                Quaternion r = parentTransform == null ? localRot : parentTransform.rotation * localRot;
                if (frozen != 0) { rotationStamp = frozen; frozenRotation = r; }
                return r;
            }
            set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

        public Vector3 lossyScale
        {
            get
            {
                if (parentTransform == null) return localScl;
                if (frozen != 0 && scaleStamp == frozen) return frozenScale;
                Vector3 p = parentTransform.lossyScale;
                // Scales multiply axis by axis, ignoring rotation; Unity derives lossyScale from
                // the world matrix, so results differ under a rotated, unevenly scaled parent.
                var scale = new Vector3(p.x * localScl.x, p.y * localScl.y, p.z * localScl.z);
                if (frozen != 0) { scaleStamp = frozen; frozenScale = scale; }
                return scale;
            }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
        public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }
        public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                if (frozen != 0 && matrixStamp == frozen) return frozenMatrix;
                Matrix4x4 local = Matrix4x4.TRS(localPos, localRot, localScl);
                Matrix4x4 world = parentTransform == null ? local : parentTransform.localToWorldMatrix * local;
                if (frozen != 0) { matrixStamp = frozen; frozenMatrix = world; }
                return world;
            }
        }

        public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

        public Vector3 TransformPoint(Vector3 p) { return localToWorldMatrix.MultiplyPoint3x4(p); }
        public Vector3 InverseTransformPoint(Vector3 p) { return worldToLocalMatrix.MultiplyPoint3x4(p); }
        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }

        public void Translate(Vector3 translation) { Translate(translation, Space.Self); }
        public void Translate(Vector3 translation, Space relativeTo) { position += relativeTo == Space.Self ? TransformDirection(translation) : translation; }

        public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }
        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z), Space.Self); }

        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = localRot * q;
            else rotation = q * rotation;
        }

        public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }

        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            if (relativeTo == Space.Self) localRotation = localRot * Quaternion.AngleAxis(angle, axis);
            else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
        public void LookAt(Transform target, Vector3 worldUp) { LookAt(target.position, worldUp); }
        public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 dir = worldPosition - position;
            if (dir.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(dir, worldUp);
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100f, 100f);
        public Vector2 offsetMin;
        public Vector2 offsetMax;

        /// <summary>
        /// The rect comes from sizeDelta and pivot alone, and offsetMin and offsetMax are plain
        /// fields; in Unity the rect also spans the anchors in the parent, and both offsets are
        /// derived from the anchors and sizeDelta.
        /// </summary>
        public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }
    }
}
