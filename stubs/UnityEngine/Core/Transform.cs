// Stand-in for Unity's UnityEngine.Transform: the hierarchy and local/world position, rotation and scale.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTr;
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        internal Transform()
        {
        }

        #region Hierarchy
        public Transform parent
        {
            get { return parentTr; }
            set { SetParent(value, true); }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if ((object)p == parentTr)
            {
                return;
            }
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            bool was = gameObject.activeInHierarchy;
            if ((object)parentTr != null)
            {
                parentTr.children.Remove(this);
            }
            parentTr = p;
            if ((object)p != null)
            {
                p.children.Add(this);
            }
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = (object)p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            Lifecycle.ActiveChanged(gameObject, was);
        }

        static float Div(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = t.children.Find(c => c.name == part);
                if (next == null && t.gameObject.placeholder)
                {
                    next = new GameObject(part).transform;
                    next.SetParent(t, false);
                    next.gameObject.placeholder = true;
                }
                t = next;
                if (t == null)
                {
                    return null;
                }
            }
            return t;
        }

        /// <summary>The active object at this path (a name, or names joined by '/') here or below.</summary>
        internal GameObject FindActive(string path)
        {
            string[] parts = path.Split('/');
            Transform t = name == parts[0] ? this : null;
            for (int i = 1; i < parts.Length && t != null; i++)
            {
                t = t.children.Find(c => c.name == parts[i] && c.gameObject.activeSelf);
            }
            if (t != null)
            {
                return t.gameObject;
            }
            foreach (Transform c in children)
            {
                GameObject found = c.gameObject.activeSelf ? c.FindActive(path) : null;
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
        #endregion

        #region Space
        public Vector3 position
        {
            get { return (object)parentTr == null ? localPosition : parentTr.TransformPoint(localPosition); }
            set { localPosition = (object)parentTr == null ? value : parentTr.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return (object)parentTr == null ? localRotation : parentTr.rotation * localRotation; }
            set { localRotation = (object)parentTr == null ? value : Quaternion.Inverse(parentTr.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 localEulerAngles
        {
            get { return localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            get { return (object)parentTr == null ? localScale : Vector3.Scale(parentTr.lossyScale, localScale); }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = localPosition + localRotation * Vector3.Scale(localScale, point);
            return (object)parentTr == null ? p : parentTr.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 p = Quaternion.Inverse(localRotation) * (((object)parentTr == null ? point : parentTr.InverseTransformPoint(point)) - localPosition);
            return new Vector3(Div(p.x, localScale.x), Div(p.y, localScale.y), Div(p.z, localScale.z));
        }

        public void Translate(float x, float y, float z)
        {
            position += rotation * new Vector3(x, y, z);
        }
        #endregion
    }
}
