// Stand-in for the Unity engine (UnityEngine): the transform tree. Positions are 2D affine (turns
// about z only, which is all the game turns) plus depth; world rotation adds up the local turns and
// lossyScale multiplies the local scales, as Unity reports them. Not the engine itself.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component
    {
        private readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        public Vector3 localPosition;
        public Vector3 localEulerAngles;
        public Vector3 localScale = Vector3.one;

        internal IEnumerable<Transform> Children => children.Where(c => !c.destroyed && !c.gameObject.destroyed);

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value); }
        }

        public int childCount => Children.Count();

        public Transform GetChild(int index) => Children.ElementAt(index);

        /// <summary>Keeps the world position, as Unity's SetParent does by default.</summary>
        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            var world = position;
            var wasInScene = gameObject.inScene;
            AttachTo(newParent);
            if (worldPositionStays) position = world;
            if (newParent != null && newParent.gameObject.inScene && !wasInScene) Engine.Join(gameObject);
            else if (newParent == null && wasInScene) Engine.Activated(gameObject);
        }

        internal void AttachTo(Transform newParent)
        {
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
        }

        internal void CopyLocal(Transform other)
        {
            localPosition = other.localPosition;
            localEulerAngles = other.localEulerAngles;
            localScale = other.localScale;
        }

        /// <summary>Finds a child by a "a/b/c" path of names, inactive ones included.</summary>
        public Transform Find(string path)
        {
            var current = this;
            foreach (var part in path.Split('/'))
            {
                current = current.Children.FirstOrDefault(c => c.gameObject.name == part);
                if (current == null) return null;
            }
            return current;
        }

        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
            set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        public Vector3 eulerAngles
        {
            get
            {
                var z = localEulerAngles.z + (parentTransform == null ? 0 : parentTransform.eulerAngles.z);
                return new Vector3(0, 0, Normalize(z));
            }
        }

        public Vector3 lossyScale
        {
            get
            {
                var s = parentTransform == null ? Vector3.one : parentTransform.lossyScale;
                return new Vector3(s.x * localScale.x, s.y * localScale.y, s.z * localScale.z);
            }
        }

        private static float Normalize(float angle)
        {
            angle %= 360;
            return angle < 0 ? angle + 360 : angle;
        }

        /// <summary>Local to world: scale, then turn about z, then move, through every parent.</summary>
        public Vector3 TransformPoint(Vector3 p)
        {
            var local = TransformVector(p) + localPosition;
            return parentTransform == null ? local : parentTransform.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var local = parentTransform == null ? p : parentTransform.InverseTransformPoint(p);
            local -= localPosition;
            var a = -localEulerAngles.z * Mathf.Deg2Rad;
            var x = local.x * Mathf.Cos(a) - local.y * Mathf.Sin(a);
            var y = local.x * Mathf.Sin(a) + local.y * Mathf.Cos(a);
            return new Vector3(x / localScale.x, y / localScale.y, local.z / localScale.z);
        }

        /// <summary>A direction in this transform's space as the world sees it, scale included.</summary>
        public Vector3 TransformDirection(Vector3 v)
        {
            var turned = TransformVector(v);
            return parentTransform == null ? turned : parentTransform.TransformDirection(turned);
        }

        private Vector3 TransformVector(Vector3 p)
        {
            var a = localEulerAngles.z * Mathf.Deg2Rad;
            var x = p.x * localScale.x;
            var y = p.y * localScale.y;
            return new Vector3(x * Mathf.Cos(a) - y * Mathf.Sin(a), x * Mathf.Sin(a) + y * Mathf.Cos(a), p.z * localScale.z);
        }
    }
}
