using System;
using System.Runtime.InteropServices;

namespace Vuforia.Internal.VuforiaDriver
{
    /// <summary>
    /// The Unity driver: the native driver library through which Unity feeds camera frames, device
    /// poses and anchors to the engine (webcam and simulator play mode, AR Foundation).
    /// </summary>
    internal interface IUnityDriver
    {
        /// <summary>
        /// The name of the driver library the engine loads in an AR Foundation scene.
        /// </summary>
        string GetDriverNameForARFoundation();

        /// <summary>
        /// The user data handed to the engine with the driver config; it carries the callbacks
        /// the driver calls once it is created.
        /// </summary>
        UnityDriverUserData CreateDriverData();

        /// <summary>
        /// Sets the config the driver reads when it starts. A version string is passed on to the
        /// driver when given.
        /// </summary>
        void ConfigureDriver(UnityDriverConfig configData, string version = null);

        /// <summary>
        /// Posts a CameraImage held in native memory.
        /// </summary>
        void PostCameraFrame(IntPtr frameData);

        /// <summary>
        /// Posts a CameraImage together with the DevicePose it was taken at.
        /// </summary>
        void PostCameraFrameAndPose(IntPtr frameData, IntPtr poseData);

        void SetCreateAnchorMethod(CreateAnchorMethod createAnchor);

        void SetRemoveAnchorMethod(RemoveAnchorMethod removeAnchor);

        /// <summary>
        /// Reports numAnchors AnchorData entries, laid out one after another, that all have the
        /// given status.
        /// </summary>
        void UpdateAnchors(IntPtr anchorsData, int numAnchors, AnchorStatus status);
    }

    /// <summary>
    /// Called by the driver to create an anchor at the DevicePose the pointer holds. Returns the
    /// id of the new anchor, or -1 when none could be created.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate int CreateAnchorMethod(IntPtr anchorPose);

    /// <summary>
    /// Called by the driver to remove the anchor with the given id; false when there is none.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    internal delegate bool RemoveAnchorMethod(int anchorId);

    /// <summary>
    /// What happened to the anchors of one UpdateAnchors call.
    /// </summary>
    internal enum AnchorStatus
    {
        /// <summary>
        /// The anchors exist, with the poses given.
        /// </summary>
        UPDATED = 0,

        /// <summary>
        /// The anchors are gone.
        /// </summary>
        REMOVED = 1
    }

    /// <summary>
    /// One anchor as the driver receives it in UpdateAnchors.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct AnchorData
    {
        public int Id;
        public DevicePose Pose;
    }
}
