using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using Vuforia.Internal.Observers;

namespace Vuforia.Internal.Core
{
    /// <summary>
    /// Creates the observers of targets, meshes and cloud recognition. Observers are created
    /// inactive unless stated otherwise; a failed creation throws ObserverNotCreatedException.
    /// </summary>
    internal interface IObserverFactory
    {
        AreaTargetObserver CreateAreaTargetObserver(DeviceObserver deviceObserver, string dataSetPath,
            string targetName, bool requiresExternalPositions = false);

        /// <summary>
        /// Creates an area target whose data is streamed from the cloud service.
        /// </summary>
        AreaTargetObserver CreateAreaTargetObserver(DeviceObserver deviceObserver, string clientId,
            string clientSecret, string targetId, bool requiresExternalPositions);

        CylinderTargetObserver CreateCylinderTargetObserver(string dataSetPath, string targetName,
            float? sideLength = null, float? topDiameter = null, float? bottomDiameter = null,
            TrackingOptimization? trackingOptimization = null);

        ImageTargetObserver CreateImageTargetObserver(string datasetPath, string targetName,
            TrackingOptimization? trackingOptimization = null);

        ImageTargetObserver CreateImageTargetObserver(string filePath, float widthInMeters, string targetName);

        ImageTargetObserver CreateImageTargetObserver(Texture2D texture, float widthInMeters, string targetName,
            TrackingOptimization? trackingOptimization = null);

        ImageTargetObserver CreateImageTargetObserver(IntPtr texturePointer, int textureWidth, int textureHeight,
            TextureFormat format, float widthInMeters, string targetName,
            TrackingOptimization? trackingOptimization = null);

        /// <summary>
        /// Creates the observer of a target found by cloud recognition.
        /// </summary>
        ImageTargetObserver CreateImageTargetObserver(IVuCloudImageTargetObservation observation);

        MeshObserver CreateMeshObserver(ModelTargetObserver modelTargetObserver);

        MeshObserver CreateMeshObserver(IVuAreaTargetObserver areaTarget, string occlusionMeshPath);

        /// <summary>
        /// Creates the mesh observer off the main thread; the task faults when the engine refuses it.
        /// </summary>
        Task<IObserver> CreateMeshObserverAsync(IVuAreaTargetObserver areaTarget, string occlusionMeshPath);

        MeshObserver CreateMeshObserver(IVuAreaTargetCapture areaTargetCapture);

        ModelTargetObserver CreateModelTargetObserver(string dataSetPath, string targetName,
            TrackingOptimization? trackingOptimization = null);

        MultiTargetObserver CreateMultiTargetObserver(string datasetPath, string targetName,
            TrackingOptimization? trackingOptimization = null);

        /// <summary>
        /// One observer is kept per dataset path and template name until it is disposed.
        /// </summary>
        VuMarkObserver GetOrCreateVuMarkObserver(string datasetPath, string targetName,
            TrackingOptimization? trackingOptimization = null);

        /// <summary>
        /// Creates one observer per supported target of the database.
        /// </summary>
        IEnumerable<IObserverWithName> CreateObserversFromDatabase(string dataSetPath);

        /// <summary>
        /// Creates a validation area from a template image.
        /// </summary>
        ValidationAreaObserver CreateValidationAreaObserver(DeviceObserver deviceObserver, Texture2D image,
            string label, string name);

        /// <summary>
        /// Reports failure through initError and a null return value.
        /// </summary>
        CloudImageTargetObserver CreateCloudImageTargetObserver(string userAuth, string secretAuth,
            out CloudRecoBehaviour.InitError initError);
    }
}
