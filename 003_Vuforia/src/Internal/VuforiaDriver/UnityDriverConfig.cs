using System;
using System.Runtime.InteropServices;

namespace Vuforia.Internal.VuforiaDriver
{
    /// <summary>
    /// The config the Unity driver reads through its GetDriverConfig callback. Packed like
    /// DriverCameraMode, so the layout matches the native struct it is marshalled into.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct UnityDriverConfig
    {
        public Capability capabilities;
        public DriverCameraMode cameraMode;

        /// <summary>
        /// 1 when anchors are created through the CreateAnchorMethod callback, otherwise 0.
        /// </summary>
        public int isAnchorSupported;

        public uint cameraRotationInDegrees;
    }

    /// <summary>
    /// What the driver delivers beyond camera images.
    /// </summary>
    [Flags]
    internal enum Capability
    {
        /// <summary>
        /// Camera images only.
        /// </summary>
        NONE = 0,

        /// <summary>
        /// Each frame comes with the device pose it was taken at.
        /// </summary>
        CAMERA_POSE = 1
    }
}
