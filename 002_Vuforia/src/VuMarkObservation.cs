/*
 * Wraps a native VuMark observation handle and exposes its status, template info, instance info,
 * instance image and runtime id as properties read through native calls. The status, info and id
 * properties go through base helpers that receive a nullable field by reference. The instance
 * image is fetched once and kept in mInstanceImage. UnregisterObservation disposes that image and
 * sets every stored field to null before the base class unregisters.
 */
using System;
using System.Runtime.InteropServices;

namespace Vuforia
{
    internal class VuMarkObservation : VuObservationWithPose, IVuMarkObservation
    {
        VuVuMarkObservationStatusInfo? mStatusInfo;
        VuVuMarkObservationTemplateInfo? mTemplateInfo;
        VuVuMarkObservationInstanceInfo? mInstanceInfo;
        VuVuMarkObservationInfo? mInfo;
        IVuImage mInstanceImage;

        internal VuMarkObservation()
        {
        }

        public VuVuMarkObservationStatusInfo StatusInfo
        {
            get
            {
                return GetEnumValue(ref mStatusInfo, vuVuMarkObservationGetStatusInfo);
            }
        }

        public VuVuMarkObservationTemplateInfo TemplateInfo
        {
            get
            {
                return GetStructValue(ref mTemplateInfo, VuVuMarkObservationTemplateInfo.Create);
            }
        }

        public VuVuMarkObservationInstanceInfo InstanceInfo
        {
            get
            {
                return GetStructValue(ref mInstanceInfo, VuVuMarkObservationInstanceInfo.Create);
            }
        }

        public IVuImage InstanceImage
        {
            get
            {
                // The image is requested from native code only while no wrapper is held, so
                // repeated reads return the same VuImage object.
                if (mInstanceImage == null)
                {
                    vuVuMarkObservationGetInstanceImage(mNativeHandle, out var imageHandle);
                    mInstanceImage = new VuImage(imageHandle, false);
                }

                return mInstanceImage;
            }
        }

        public int RuntimeId
        {
            get
            {
                // Only the id member of the info struct is returned.
                return GetStructValue(ref mInfo, VuVuMarkObservationInfo.Create).id;
            }
        }

        public override void UnregisterObservation()
        {
            // Dispose runs before the field is set to null, because clearing it first would leave
            // the image unreachable without being disposed.
            mInstanceImage?.Dispose();
            mStatusInfo = null;
            mTemplateInfo = null;
            mInstanceInfo = null;
            mInfo = null;
            mInstanceImage = null;

            base.UnregisterObservation();
        }

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        static extern VuResult vuVuMarkObservationGetStatusInfo(IntPtr observationHandle, out VuVuMarkObservationStatusInfo statusInfo);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        static extern VuResult vuVuMarkObservationGetInstanceImage(IntPtr observationHandle, out IntPtr imageHandle);
    }
}
