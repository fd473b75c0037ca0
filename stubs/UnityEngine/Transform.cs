// A stand-in for the game engine, written for this project from its callers: not the engine's code.
// Position is the parent's position plus localPosition; parents' rotation and scale are not applied.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;
        Vector3 local;
        Vector3 euler;
        Vector3 scale = Vector3.one;

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                if (parentTransform == (object)value) { return; }
                Vector3 world = position;
                bool wasActive = gameObject.activeInHierarchy;
                if (parentTransform != null) { parentTransform.children.Remove(this); }
                parentTransform = value;
                if (value != null)
                {
                    value.children.Add(this);
                    if (value.gameObject.isPrefab) { Engine.MakePrefab(gameObject); }
                }
                // Only the world position is kept, while localScale and the stored angles stay as
                // they were. Unity, by contrast, also keeps the world rotation and scale when the
                // parent changes.
                position = world;
                Engine.ActiveChanged(gameObject, wasActive);
            }
        }

        internal void CopyLocal(Transform source, Transform newParent)
        {
            local = source.local;
            euler = source.euler;
            scale = source.scale;
            parentTransform = newParent;
            if (newParent != null) { newParent.children.Add(this); }
        }

        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        public Vector3 localPosition
        {
            get { return local; }
            set { local = value; }
        }
        public Vector3 position
        {
            get { return parentTransform != null ? parentTransform.position + local : local; }
            set { local = parentTransform != null ? value - parentTransform.position : value; }
        }
        public Quaternion rotation
        {
            get { return Quaternion.Euler(euler); }
            set { euler = value.eulerAngles; }
        }
        public Vector3 localEulerAngles
        {
            get { return new Vector3(Wrap(euler.x), Wrap(euler.y), Wrap(euler.z)); }
            set { euler = value; }
        }
        public Vector3 eulerAngles
        {
            get { return localEulerAngles; }
            set { euler = value; }
        }
        public Vector3 localScale
        {
            get { return scale; }
            set { scale = value; }
        }

        static float Wrap(float angle)
        {
            angle %= 360f;
            return angle < 0 ? angle + 360f : angle;
        }
    }
}
