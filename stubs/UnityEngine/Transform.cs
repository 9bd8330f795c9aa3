// Stand-in for the Unity engine (UnityEngine): the transform hierarchy. Positions compose by plain
// addition (no rotation or scale); rotations are kept as given.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new();

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localEulerAngles;
        /// <summary>
        /// up is a plain field here that no rotation changes, while in Unity it follows the
        /// rotation.
        /// </summary>
        public Vector3 up = Vector3.up;

        public Transform parent { get => parentTransform; set => SetParent(value); }

        public Transform root => parentTransform == null ? this : parentTransform.root;

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform == null ? value : value - parentTransform.position;
        }

        public Quaternion rotation { get => localRotation; set => localRotation = value; }

        public int childCount => children.Count;

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 world = position;
            parentTransform?.children.Remove(this);
            parentTransform = p;
            p?.children.Add(this);
            if (worldPositionStays) position = world;
        }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public Transform GetChild(int index) => children[index];

        public Vector3 TransformPoint(Vector3 point) => position + point;

        /// <summary>
        /// Only localEulerAngles changes here and relativeTo is ignored, while Unity's Rotate turns
        /// the rotation itself in the given space.
        /// </summary>
        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self) => localEulerAngles += eulers;

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }
}
