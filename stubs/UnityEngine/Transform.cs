// Stand-in for the Unity engine (not Unity's code): Transform and RectTransform. Local position,
// rotation and scale under a parent; the scale is kept but not applied to the children.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        internal Quaternion localRotation = Quaternion.identity;

        public Vector3 localPosition { get; set; }

        public Vector3 localScale { get; set; } = Vector3.one;

        // Setting the parent keeps the world position and rotation.
        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                Vector3 worldPosition = position;
                Quaternion worldRotation = rotation;
                SetParent(value);
                position = worldPosition;
                rotation = worldRotation;
            }
        }

        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.position + parentTransform.rotation * localPosition; }
            set { localPosition = parentTransform == null ? value : parentTransform.rotation.Inverse() * (value - parentTransform.position); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
            set { localRotation = parentTransform == null ? value : parentTransform.rotation.Inverse() * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.ToEuler(); }
            set { rotation = Quaternion.Euler(value.x, value.y, value.z); }
        }

        public Vector3 localEulerAngles
        {
            get { return localRotation.ToEuler(); }
            set { localRotation = Quaternion.Euler(value.x, value.y, value.z); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            set { rotation = Quaternion.LookRotation(value); }
        }

        public Transform Find(string path)
        {
            Transform found = this;
            foreach (string name in path.Split('/'))
            {
                found = found.children.Find(child => child.name == name);
                if (found == null)
                {
                    return null;
                }
            }
            return found;
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        /// <summary>
        /// This keeps the local values, so the world pose moves with the new parent, as Unity's
        /// SetParent(parent, false) does; Unity's public one-argument SetParent keeps the world
        /// pose instead.
        /// </summary>
        internal void SetParent(Transform value)
        {
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            parentTransform = value;
            if (value != null)
            {
                value.children.Add(this);
            }
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }
}
