/*
 * Declares the engine contract: a disposable root that starts and stops, hands out platform,
 * camera, render, session recording, capture and upload controllers, and creates observers of many
 * kinds. Each Create method takes a config struct and reports failure through an out error enum
 * tied to that config, so overloads that return the same observer type can differ in their error
 * type. Observers exposes the observer list, and GetObserverById looks one up by its int id.
 * AcquireLatestState returns a disposable IVuState that holds the observations, camera frame and
 * render state.
 */
using System;
using System.Collections.Generic;

namespace Vuforia
{
    internal interface IVuEngine : IDisposable
    {
        bool Running { get; }

        IVuPlatformController PlatformController { get; }
        IVuCameraController CameraController { get; }
        IVuRenderController RenderController { get; }

        IVuSessionRecorderController SessionRecorderController { get; }

        IVuAreaTargetCaptureController AreaTargetCaptureController { get; }
        IVuValidationAreaCaptureController ValidationAreaCaptureController { get; }

        IVuUploadController UploadController { get; }

        IList<IVuObserver> Observers { get; }

        int MaximumSimultaneousTrackedImages { get; }
        bool ModelTargetRecoWhileExtendedTracked { get; }

        /// <summary>
        /// Start and Stop report their outcome as a bool rather than by throwing, and Running
        /// exposes the current state.
        /// </summary>
        bool Start();
        bool Stop();

        /// <summary>
        /// The returned IVuState implements IDisposable, so pair each acquisition with a Dispose
        /// once the state has been read.
        /// </summary>
        IVuState AcquireLatestState();

        /// <summary>
        /// Each creator returns the observer and sets error. The error enums shown here use 0 for
        /// NONE, so a zero error reads as NONE.
        /// </summary>
        IVuAnchorObserver CreateAnchorObserver(VuAnchorObserverConfig config, out VuAnchorCreationError error);

        IVuAreaTargetObserver CreateAreaTargetObserver(VuAreaTargetConfig config, out VuAreaTargetCreationError error);
        IVuAreaTargetObserver CreateAreaTargetObserver(VuAreaTargetCloudConfig config, out VuAreaTargetCloudCreationError error);

        IVuBarcodeObserver CreateBarcodeObserver(VuBarcodeConfig config, out VuBarcodeCreationError error);

        IVuCloudImageTargetObserver CreateCloudImageTargetObserver(VuCloudImageTargetConfig config, out VuCloudImageTargetCreationError error);

        IVuCylinderTargetObserver CreateCylinderTargetObserver(VuCylinderTargetConfig config, out VuCylinderTargetCreationError error);

        IVuDevicePoseObserver CreateDevicePoseObserver(VuDevicePoseConfig config, out VuDevicePoseCreationError error);

        IVuIlluminationObserver CreateIlluminationObserver(VuIlluminationConfig config, out VuIlluminationCreationError error);

        IVuImageTargetObserver CreateImageTargetObserver(VuImageTargetConfig config, out VuImageTargetCreationError error);
        IVuImageTargetObserver CreateImageTargetObserver(VuImageTargetFileConfig config, out VuImageTargetFileCreationError error);
        IVuImageTargetObserver CreateImageTargetObserver(VuImageTargetBufferConfig config, out VuImageTargetBufferCreationError error);
        IVuImageTargetObserver CreateImageTargetObserver(VuImageTargetCloudObservationConfig config, out VuImageTargetCloudObservationCreationError error);

        IVuMeshObserver CreateMeshObserver(VuMeshAreaTargetCaptureConfig config, out VuMeshAreaTargetCaptureCreationError error);
        IVuMeshObserver CreateMeshObserver(VuMeshAreaTargetConfig config, out VuMeshAreaTargetCreationError error);
        IVuMeshObserver CreateMeshObserver(VuMeshModelTargetConfig config, out VuMeshModelTargetCreationError error);

        IVuModelTargetObserver CreateModelTargetObserver(VuModelTargetConfig config, out VuModelTargetCreationError error);
        /// <summary>
        /// The buffer overload reuses VuModelTargetCreationError. The image target and validation
        /// area overloads instead give their file and buffer variants separate error enums.
        /// </summary>
        IVuModelTargetObserver CreateModelTargetObserver(VuModelTargetBufferConfig config, out VuModelTargetCreationError error);

        IVuMultiTargetObserver CreateMultiTargetObserver(VuMultiTargetConfig config, out VuMultiTargetCreationError error);

        IVuValidationAreaObserver CreateValidationAreaObserver(VuValidationAreaConfig config, out VuValidationAreaCreationError error);
        IVuValidationAreaObserver CreateValidationAreaObserver(VuValidationAreaBufferConfig config, out VuValidationAreaBufferCreationError error);
        IVuValidationAreaObserver CreateValidationAreaObserver(VuValidationAreaFileConfig config, out VuValidationAreaFileCreationError error);

        IVuMarkObserver CreateVuMarkObserver(VuVuMarkConfig config, out VuVuMarkCreationError error);

        IVuVirtualButtonObserver CreateVirtualButtonObserver(VuVirtualButtonConfig config, out VuVirtualButtonCreationError error);

        /// <summary>
        /// Takes the same int type as IVuObserver.Id and IVuObservation.ObserverId, so an
        /// observation's ObserverId can be passed here to reach the observer.
        /// </summary>
        IVuObserver GetObserverById(int id);

        bool ClearAreaTargetObserverCloudCache();
        bool ClearModelTargetObserverDetectionCache();

        /// <summary>
        /// Returns target info read from the database at databasePath rather than observers.
        /// Failure is reported through error.
        /// </summary>
        IList<VuDatabaseTargetInfo> GetDatabaseTargetInfo(string databasePath, out VuDatabaseTargetInfoError error);

        /// <summary>
        /// These setters pair with the MaximumSimultaneousTrackedImages and
        /// ModelTargetRecoWhileExtendedTracked getters above, and the bool is the only outcome the
        /// caller gets.
        /// </summary>
        bool SetMaximumSimultaneousTrackedImages(int maxNumberOfTargets);
        bool SetModelTargetRecoWhileExtendedTracked(bool enable);

        bool ResetWorldTracking();

        /// <summary>
        /// Hands back a raw IntPtr through an out parameter, so the caller must know from the key
        /// how to read the memory and who owns it.
        /// </summary>
        bool GetData(int key, out IntPtr data);
    }
}
