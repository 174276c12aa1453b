/*
 * IUnityDriver implementation that forwards camera frames, poses and anchor handlers to the native
 * UnityDriver library through P/Invoke. CreateDriverData hands two static callbacks to the native
 * side. One stores the created driver's handle in sDriverHandle, and the other copies the config
 * saved by ConfigureDriver into a native buffer. Because this state is static, every instance
 * shares it. PostCameraFrame passes IntPtr.Zero until the creation callback has fired.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Vuforia.Internal.VuforiaDriver
{
    internal class NativeUnityDriver : IUnityDriver
    {
        public string GetDriverNameForARFoundation()
        {
            // The library file name depends on the platform; any platform other than iOS and
            // Android throws NotSupportedException.
            switch (Application.platform)
            {
                case RuntimePlatform.IPhonePlayer:
                    return "UnityDriver.framework";
                case RuntimePlatform.Android:
                    return "libUnityDriver.so";
                default:
                    throw new NotSupportedException($"Platform {Application.platform} not supported!");
            }
        }

        /// <summary>
        /// MonoPInvokeCallback marks these static methods as callable from native code in
        /// ahead-of-time builds.
        /// </summary>
        [MonoPInvokeCallback(typeof(DriverCreatedHandler))]
        private static void OnDriverCreated(IntPtr driverPtr)
        {
            sDriverHandle = driverPtr;
        }

        [MonoPInvokeCallback(typeof(GetDriverConfigHandler))]
        private static void GetDriverConfig(IntPtr buffer)
        {
            // Passing false for fDeleteOld means the buffer's previous contents are not freed
            // before copying.
            Marshal.StructureToPtr(sDriverConfig, buffer, false);
        }

        public UnityDriverUserData CreateDriverData()
        {
            // The two static methods are the only handlers set; the native side uses them to
            // report the handle and to fetch the config.
            DriverData driverData = new DriverData()
            {
                DriverCreatedHandler = OnDriverCreated,
                GetDriverConfigHandler = GetDriverConfig
            };

            return UnityDriverUserData.Create(driverData);
        }

        public void ConfigureDriver(UnityDriverConfig configData, string version = null)
        {
            sDriverConfig = configData;

            // A null version skips the native call entirely; only the config is stored.
            if (version != null)
            {
                unityDriverSetVersion(version);
            }
        }

        public void PostCameraFrame(IntPtr frameData)
        {
            unityDriverPostCameraFrame(sDriverHandle, frameData);
        }

        public void PostCameraFrameAndPose(IntPtr frameData, IntPtr poseData)
        {
            // Unlike PostCameraFrame, this native call takes no driver handle.
            unityDriverPostCameraFrameAndPose(frameData, poseData);
        }

        public void SetCreateAnchorMethod(CreateAnchorMethod createAnchor)
        {
            unityDriverSetCreateAnchorMethod(createAnchor);
        }

        public void SetRemoveAnchorMethod(RemoveAnchorMethod removeAnchor)
        {
            unityDriverSetRemoveAnchorMethod(removeAnchor);
        }

        public void UpdateAnchors(IntPtr anchorsData, int numAnchors, AnchorStatus status)
        {
            unityDriverUpdateAnchors(anchorsData, numAnchors, status);
        }

        // DLL import statements
        [DllImport(UNITY_DRIVER_NAME, EntryPoint = "unityDriverSetVersion")]
        static extern void unityDriverSetVersion([MarshalAs(UnmanagedType.LPStr)] string version);

        [DllImport(UNITY_DRIVER_NAME, EntryPoint = "unityDriverPostCameraFrame")]
        static extern void unityDriverPostCameraFrame(IntPtr driverHandle, IntPtr frameData);

        [DllImport(UNITY_DRIVER_NAME, EntryPoint = "unityDriverPostCameraFrameAndPose")]
        static extern void unityDriverPostCameraFrameAndPose(IntPtr frameData, IntPtr poseData);

        [DllImport(UNITY_DRIVER_NAME, EntryPoint = "unityDriverSetCreateAnchorMethod")]
        static extern void unityDriverSetCreateAnchorMethod(CreateAnchorMethod createAnchor);

        [DllImport(UNITY_DRIVER_NAME, EntryPoint = "unityDriverSetRemoveAnchorMethod")]
        static extern void unityDriverSetRemoveAnchorMethod(RemoveAnchorMethod removeAnchor);

        [DllImport(UNITY_DRIVER_NAME, EntryPoint = "unityDriverUpdateAnchors")]
        static extern void unityDriverUpdateAnchors(IntPtr anchorsData, int numAnchors, AnchorStatus status);

        const string UNITY_DRIVER_NAME = "UnityDriver.dll";

        /// <summary>
        /// Stays IntPtr.Zero until OnDriverCreated is invoked.
        /// </summary>
        static IntPtr sDriverHandle = IntPtr.Zero;
        static UnityDriverConfig sDriverConfig;
    }
}
