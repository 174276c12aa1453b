using System;
using System.Collections.Generic;

namespace Vuforia
{
    /// <summary>
    /// Hands out managed observation wrappers by observation type and takes them back when a list
    /// is disposed, so that the wrappers are reused from frame to frame instead of being allocated
    /// anew. Lists may be built on the native callback thread of cloud recognition, so the pool is
    /// locked.
    /// </summary>
    internal class ObservationManager : IDisposable
    {
        #region Fields

        // Wrappers that are not in use, per observation type
        private readonly Dictionary<VuObservationType, Stack<VuObservation>> mPool =
            new Dictionary<VuObservationType, Stack<VuObservation>>();

        private readonly object mLock = new object();

        #endregion

        #region Public methods

        /// <summary>
        /// Returns a wrapper registered to the given native observation. The wrapper class is chosen
        /// by the observation's native type.
        /// </summary>
        public VuObservation AcquireObservation(IntPtr observationHandle)
        {
            var type = VuObservation.GetObservationType(observationHandle);
            VuObservation observation = null;
            lock (mLock)
            {
                if (mPool.TryGetValue(type, out var pool) && pool.Count > 0)
                    observation = pool.Pop();
            }

            if (observation == null)
                observation = CreateObservation(type);

            observation.RegisterObservation(observationHandle);
            return observation;
        }

        /// <summary>
        /// Unregisters the wrapper, which drops its handle and cached values, and keeps it for
        /// reuse.
        /// </summary>
        public void ReleaseObservation(VuObservation observation)
        {
            var type = observation.ObservationType;
            observation.Dispose();
            lock (mLock)
            {
                if (!mPool.TryGetValue(type, out var pool))
                {
                    pool = new Stack<VuObservation>();
                    mPool.Add(type, pool);
                }

                pool.Push(observation);
            }
        }

        /// <summary>
        /// Drops the pooled wrappers; wrappers still held by lists are not affected.
        /// </summary>
        public void Dispose()
        {
            lock (mLock)
            {
                mPool.Clear();
            }
        }

        #endregion

        #region Private methods

        private static VuObservation CreateObservation(VuObservationType type)
        {
            switch (type)
            {
                case VuObservationType.IMAGE_TARGET:
                    return new VuImageTargetObservation();
                case VuObservationType.CYLINDER_TARGET:
                    return new VuCylinderTargetObservation();
                case VuObservationType.MULTI_TARGET:
                    return new VuMultiTargetObservation();
                case VuObservationType.VUMARK:
                    return new VuMarkObservation();
                case VuObservationType.MODEL_TARGET:
                    return new VuModelTargetObservation();
                case VuObservationType.AREA_TARGET:
                    return new VuAreaTargetObservation();
                case VuObservationType.DEVICE_POSE:
                    return new VuDevicePoseObservation();
                case VuObservationType.ANCHOR:
                    return new VuAnchorObservation();
                case VuObservationType.CLOUD_IMAGE_TARGET:
                    return new VuCloudImageTargetObservation();
                case VuObservationType.ILLUMINATION:
                    return new VuIlluminationObservation();
                case VuObservationType.VIRTUAL_BUTTON:
                    return new VuVirtualButtonObservation();
                case VuObservationType.VALIDATION_AREA:
                    return new VuValidationAreaObservation();
                case VuObservationType.MESH:
                    return new VuMeshObservation();
                case VuObservationType.BARCODE:
                    return new VuBarcodeObservation();
                default:
                    throw new Exception("Unsupported observation type: " + type);
            }
        }

        #endregion
    }
}
