/*
 * Holds a static, settable IUnityRuntimeCompiledFacade and supplies an inert fallback when none
 * has been assigned. If Instance is read before anything sets it, it stores a
 * NullUnityRuntimeCompiledFacade. That fallback's bridges report no holographic device, no OpenXR,
 * a zero coordinate-system pointer and no new input system, and its events are never raised.
 * IsInitialized tells a real facade apart from that fallback.
 */
using System;
using UnityEngine;

namespace Vuforia.UnityRuntimeCompiled
{
    public static class UnityRuntimeCompiledFacade
    {
        public static IUnityRuntimeCompiledFacade Instance
        {
            // The ?? assignment caches the fallback, so later reads return the same object until a
            // setter replaces it.
            get { return sInstance ?? (sInstance = new NullUnityRuntimeCompiledFacade()); }
            // Assigning null makes the next read of Instance create a new fallback.
            set => sInstance = value;
        }

        /// <summary>
        /// Determines whether the Vuforia UnityRuntimeCompiled is initialized.
        /// </summary>
        public static bool IsInitialized => sInstance != null && sInstance.GetType() != typeof(NullUnityRuntimeCompiledFacade);

        /// <summary>
        /// Stays null until Instance is first read or set, and IsInitialized counts both null and
        /// the fallback type as not initialized.
        /// </summary>
        private static IUnityRuntimeCompiledFacade sInstance;
    }

    internal class NullUnityRuntimeCompiledFacade : IUnityRuntimeCompiledFacade
    {
        private class NullUnityXRBridge : IUnityXRBridge
        {
            public bool IsHolographicDevice() => false;
            public event Action OnTrackingOriginUpdated;
            public bool IsOpenXREnabled() => false;
            public IntPtr GetHoloLensSpatialCoordinateSystemPtr() => IntPtr.Zero;
            public void SetFocusPointForFrame(Vector3 position, Vector3 normal) {}
        }

        private class NullUnityRenderPipeline : IUnityRenderPipeline
        {
            public event Action<Camera[]> BeginFrameRendering;
            public event Action<Camera> BeginCameraRendering;
        }

        public IUnityRenderPipeline UnityRenderPipeline
        {
            get
            {
                // Logs an error on every read and still returns the inert pipeline, so callers get
                // no exception but the message repeats each time.
                Internal.Utility.Log.Error("UnityRenderingPipeline was not correctly set. Please make sure you have not deleted any files in the Vuforia/Scripts/Internal directory.");
                return mUnityRenderPipeline;
            }
        }

        public bool IsUnityUICurrentlySelected()
        {
            // Always returns false in the fallback, so no UI element is ever reported as selected.
            return false;
        }

        private readonly IUnityRenderPipeline mUnityRenderPipeline = new NullUnityRenderPipeline();

        public IUnityXRBridge UnityXRBridge { get; } = new NullUnityXRBridge();

        /// <summary>
        /// Without the input system package compiled in, only the legacy input is available.
        /// </summary>
        private class NullUnityInputBridge : IUnityInputBridge
        {
            public bool IsNewInputSystemEnabled() => false;
        }

        public IUnityInputBridge UnityInputBridge { get; } = new NullUnityInputBridge();
    }
}
