/*
 * Packs a Unity transform into a pose struct laid out for native marshalling: a timestamp, a
 * 3-float translation, a row-major 3x3 rotation and three int fields. Update inverts the
 * transform's local-to-world matrix, left-multiplies it by the orientation adjuster, and copies
 * the translation and rotation with fixed sign changes.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Vuforia.Internal.VuforiaDriver
{
    /// <summary>
    /// Pack = 1 removes padding between fields, so the native side sees them back to back.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    struct DevicePose
    {
        public DevicePose(Transform transform, UInt64 timestamp, Matrix4x4 orientationAdjuster)
        {
            // A struct constructor must assign every field before calling an instance method, so
            // Update can run only after these defaults are set.
            Timestamp = 0;
            TranslationData = null;
            RotationData = null;
            Reason = 1;
            CoordinateSystem = 0;
            Validity = 0;

            Update(transform, timestamp, orientationAdjuster);
        }

        public void Update(Transform newTransform, UInt64 timestamp, Matrix4x4 orientationAdjuster)
        {
            Matrix4x4 trackableToWorld = newTransform.localToWorldMatrix;
            Matrix4x4 worldToTrackable = trackableToWorld.inverse;
            // The adjuster is applied after the inversion, on the left of world-to-trackable.
            worldToTrackable = orientationAdjuster * worldToTrackable;

            Vector4 c0 = worldToTrackable.GetColumn(0);
            Vector4 c1 = worldToTrackable.GetColumn(1);
            Vector4 c2 = worldToTrackable.GetColumn(2);
            Vector4 c3 = worldToTrackable.GetColumn(3);

            // Only the Y component of the translation is negated.
            TranslationData = new float[3] { c3.x, -c3.y, c3.z };
            // The second row and the third column are negated. The element in both keeps its sign,
            // so c2.y stays positive.
            RotationData = new float[9] { c0.x, c1.x, -c2.x,
                                         -c0.y, -c1.y,  c2.y,
                                          c0.z,  c1.z, -c2.z };

            Timestamp = timestamp;
        }

        public UInt64 Timestamp;

        // Float-Precision (F32) Translation
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public float[] TranslationData;

        // Float-Precision (F32) Rotation
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
        public float[] RotationData;

        public int Reason;
        public int CoordinateSystem;
        public int Validity;
    }
}
