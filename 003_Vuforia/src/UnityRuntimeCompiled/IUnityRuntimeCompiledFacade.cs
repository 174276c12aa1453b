using System;
using UnityEngine;

namespace Vuforia.UnityRuntimeCompiled
{
    /// <summary>
    /// Access to the Unity packages that are compiled with the application (render pipeline, XR,
    /// UI and input system), which this layer cannot reference directly.
    /// </summary>
    public interface IUnityRuntimeCompiledFacade
    {
        IUnityRenderPipeline UnityRenderPipeline { get; }

        IUnityXRBridge UnityXRBridge { get; }

        IUnityInputBridge UnityInputBridge { get; }

        bool IsUnityUICurrentlySelected();
    }

    /// <summary>
    /// The XR platform the application runs on: holographic devices and OpenXR.
    /// </summary>
    public interface IUnityXRBridge
    {
        event Action OnTrackingOriginUpdated;

        bool IsHolographicDevice();

        bool IsOpenXREnabled();

        IntPtr GetHoloLensSpatialCoordinateSystemPtr();

        void SetFocusPointForFrame(Vector3 position, Vector3 normal);
    }

    /// <summary>
    /// The render callbacks of the scriptable render pipeline in use.
    /// </summary>
    public interface IUnityRenderPipeline
    {
        event Action<Camera[]> BeginFrameRendering;

        event Action<Camera> BeginCameraRendering;
    }
}
