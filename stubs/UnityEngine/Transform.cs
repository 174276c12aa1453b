// Stand-in for Unity: Transform, the pose of a GameObject relative to its parent, and the hierarchy.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Holds the local position, rotation and scale relative to the parent; the world pose is
    /// composed through the parent chain. foreach visits the direct children.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        readonly List<Transform> mChildren = new List<Transform>();
        Transform mParent;
        Vector3 mLocalPosition = Vector3.zero;
        Quaternion mLocalRotation = Quaternion.identity;
        Vector3 mLocalScale = Vector3.one;

        protected Transform()
        {
        }

        #region PROPERTIES

        public Vector3 localPosition
        {
            get { return mLocalPosition; }
            set { mLocalPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return mLocalRotation; }
            set { mLocalRotation = value; }
        }

        public Vector3 localScale
        {
            get { return mLocalScale; }
            set { mLocalScale = value; }
        }

        public Vector3 position
        {
            get { return mParent == null ? mLocalPosition : mParent.localToWorldMatrix.MultiplyPoint3x4(mLocalPosition); }
            set { mLocalPosition = mParent == null ? value : mParent.localToWorldMatrix.inverse.MultiplyPoint3x4(value); }
        }

        public Quaternion rotation
        {
            get { return mParent == null ? mLocalRotation : mParent.rotation * mLocalRotation; }
            set { mLocalRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
        }

        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 up => rotation * Vector3.up;

        /// <summary>
        /// Parent * T * R * S of this transform; a root's is its own TRS.
        /// </summary>
        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(mLocalPosition, mLocalRotation, mLocalScale);
                return mParent == null ? local : mParent.localToWorldMatrix * local;
            }
        }

        /// <summary>
        /// Setting it keeps the world pose, as SetParent(value) does.
        /// </summary>
        public Transform parent
        {
            get { return mParent; }
            set { SetParent(value, true); }
        }

        public int childCount => mChildren.Count;

        internal List<Transform> Children => mChildren;

        #endregion // PROPERTIES

        #region PUBLIC_METHODS

        public Transform GetChild(int index)
        {
            return mChildren[index];
        }

        public IEnumerator GetEnumerator()
        {
            return mChildren.ToArray().GetEnumerator();
        }

        public Vector3 TransformPoint(Vector3 position)
        {
            return localToWorldMatrix.MultiplyPoint3x4(position);
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            return localToWorldMatrix.inverse.MultiplyPoint3x4(position);
        }

        public Vector3 TransformDirection(Vector3 direction)
        {
            return rotation * direction;
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        /// <summary>
        /// With worldPositionStays the world position, rotation and (as far as it can) scale are
        /// kept; otherwise the local values are kept. A change of active state sends
        /// OnEnable/OnDisable, and the object joins the parent's scene.
        /// </summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == mParent)
            {
                return;
            }
            for (Transform ancestor = parent; ancestor != null; ancestor = ancestor.mParent)
            {
                if (ancestor == this)
                {
                    Debug.LogError("Cannot make '" + name + "' a child of its own descendant.");
                    return;
                }
            }

            bool wasActive = gameObject.activeInHierarchy;
            string sceneName = gameObject.scene.name;
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = localToWorldMatrix.lossyScale;

            mParent?.mChildren.Remove(this);
            mParent = parent;
            if (parent == null)
            {
                gameObject.MoveToScene(sceneName);
            }
            else
            {
                parent.mChildren.Add(this);
            }

            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = parent == null ? Vector3.one : parent.localToWorldMatrix.lossyScale;
                mLocalScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y),
                    Divide(worldScale.z, parentScale.z));
            }

            if (wasActive != gameObject.activeInHierarchy)
            {
                gameObject.PropagateActivation(!wasActive);
            }
        }

        #endregion // PUBLIC_METHODS

        #region INTERNAL_METHODS

        /// <summary>
        /// Takes the child out of its parent's list without any other change (the child is being
        /// destroyed).
        /// </summary>
        internal void DetachFromParent()
        {
            mParent?.mChildren.Remove(this);
            mParent = null;
        }

        /// <summary>
        /// Hangs a new copy under the parent without messages or pose changes.
        /// </summary>
        internal void AttachSilently(Transform parent)
        {
            mParent = parent;
            parent?.mChildren.Add(this);
        }

        static float Divide(float value, float by)
        {
            return by == 0f ? value : value / by;
        }

        #endregion // INTERNAL_METHODS
    }
}
