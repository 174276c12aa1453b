using System;
using System.Runtime.InteropServices;

namespace Vuforia.Internal.VuforiaDriver
{
    /// <summary>
    /// One camera frame posted to the Unity driver. The pixels stay in the buffer the poster owns;
    /// packed like its sibling DevicePose, so the layout matches the native struct.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct CameraImage
    {
        public IntPtr Buffer;
        public int Width;
        public int Height;
        public DriverPixelFormat Format;
        public int BufferSize;

        /// <summary>
        /// Nanoseconds.
        /// </summary>
        public long Timestamp;

        public CameraIntrinsics Intrinsics;

        /// <summary>
        /// The lens of the camera in pixels; zero focal lengths leave the choice to the engine.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct CameraIntrinsics
        {
            public float FocalLengthX;
            public float FocalLengthY;
            public float PrincipalPointX;
            public float PrincipalPointY;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public float[] DistortionCoefficients;
        }
    }
}
