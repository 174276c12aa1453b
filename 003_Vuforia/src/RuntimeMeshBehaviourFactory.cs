/*
 * Attaches a hidden runtime mesh component to a model target, area target capture or area target
 * game object, and registers a mesh observer on it when one is available right away. Model targets
 * get a mesh observer built from their model target observer. Capture targets get the capture
 * variant with no observer, since that component creates one per capture session. Area targets use
 * a simulated mesh component in simulator play mode. Otherwise the occlusion mesh path is resolved
 * first, either from an explicit path or from a file found next to the dataset, and is passed to
 * the factory together with the target's observer.
 */
using System.IO;
using UnityEngine;
using Vuforia.Internal;
using Vuforia.Internal.Core;
using Vuforia.Internal.Observers;
using Vuforia.Internal.Simulator;

namespace Vuforia
{
    internal static class RuntimeMeshBehaviourFactory
    {
        private const string EXTENSION_3DT = ".3dt";

        private const string OCCLUSION_IDENTIFIER = "_occlusion";
        private const string AUTHORING_IDENTIFIER = "_authoring";

        internal static IRuntimeMeshBehaviour CreateRuntimeMeshBehaviour(ModelTargetBehaviour modelTargetBehaviour)
        {
            // Direct cast: the behaviour's observer must be a ModelTargetObserver, or this throws
            // InvalidCastException.
            MeshObserver meshObserver = CoreDependencies.Instance.Engine.ObserverFactory.CreateMeshObserver((ModelTargetObserver)modelTargetBehaviour.Observer);
            
            RuntimeMeshBehaviour meshBehaviour = modelTargetBehaviour.gameObject.AddComponent<RuntimeMeshBehaviour>();
            // HideAndDontSave keeps the component out of the hierarchy and out of saved scenes;
            // HideInInspector also hides it in the inspector.
            meshBehaviour.hideFlags = HideFlags.HideAndDontSave | HideFlags.HideInInspector;
            meshBehaviour.RegisterObserver(meshObserver);
            return meshBehaviour;
        }

        internal static IRuntimeMeshBehaviour CreateRuntimeMeshBehaviour(AreaTargetCaptureBehaviour areaTargetCaptureBehaviour)
        {
            AreaTargetCaptureRuntimeMeshBehaviour meshBehaviour = areaTargetCaptureBehaviour.gameObject.AddComponent<AreaTargetCaptureRuntimeMeshBehaviour>();
            meshBehaviour.hideFlags = HideFlags.HideAndDontSave | HideFlags.HideInInspector;
            return meshBehaviour;
        }

        internal static IRuntimeMeshBehaviour CreateRuntimeMeshBehaviour(AreaTargetBehaviour areaTargetBehaviour)
        {
            if (VuforiaRuntimeUtilities.IsSimulatorPlayMode())
            {
                // The simulated component is returned without the hide flags that the other
                // branches set.
                SimulatedRuntimeMeshBehaviour newMeshBehaviour = areaTargetBehaviour.gameObject.AddComponent<SimulatedRuntimeMeshBehaviour>();
                newMeshBehaviour.Initialize(areaTargetBehaviour);
                return newMeshBehaviour;
            }
            else
            {
                MeshObserver meshObserver = CreateAreaTargetMeshObserver(
                    (AreaTargetObserver)areaTargetBehaviour.Observer,
                    areaTargetBehaviour.DataSetPath,
                    areaTargetBehaviour.DataSetName,
                    areaTargetBehaviour.OcclusionModelPath,
                    areaTargetBehaviour.OcclusionModelStorageType);

                RuntimeMeshBehaviour meshBehaviour = areaTargetBehaviour.gameObject.AddComponent<RuntimeMeshBehaviour>();
                meshBehaviour.hideFlags = HideFlags.HideAndDontSave | HideFlags.HideInInspector;
                meshBehaviour.RegisterObserver(meshObserver);
                return meshBehaviour;
            }
        }

        private static MeshObserver CreateAreaTargetMeshObserver(
            AreaTargetObserver areaTargetObserver,
            string datasetPath, string datasetName,
            string occlusionModelPath, StorageType occlusionMeshStorageType)
        {
            IObserverFactory observerFactory = CoreDependencies.Instance.Engine.ObserverFactory;

            // An empty occlusion path falls back to a "<dataset>_occlusion.3dt" file beside the
            // dataset, and may stay null if none is found; either is used as it is.
            if (string.IsNullOrEmpty(occlusionModelPath))
            {
                occlusionModelPath = LocateOcclusionMesh(datasetPath, datasetName);
                // The located path is already absolute, so the storage type is switched to
                // ABSOLUTE to keep it from being resolved a second time against app resources.
                occlusionMeshStorageType = StorageType.ABSOLUTE;
            }

            // Any storage type other than ABSOLUTE treats the path as relative to the app's
            // Vuforia resources and resolves it below.
            string fullPath = occlusionMeshStorageType == StorageType.ABSOLUTE ? 
                occlusionModelPath : 
                GetFullPathToOcclusionMeshFromAppResource(datasetName, occlusionModelPath);

            return observerFactory.CreateMeshObserver((IVuAreaTargetObserver)areaTargetObserver.VuObserver, fullPath);
        }

        /// <summary>
        /// tries to locate an occlusion model from the parameters
        /// </summary>
        /// <returns>absolute path to occlusion model or null if it could not be found</returns>
        private static string LocateOcclusionMesh(string datasetPath, string datasetName)
        {
            // GetDirectoryName yields null or empty for a path with no directory part, such as
            // "Office.xml", which leaves nowhere to search. Example: datasetPath
            // "/data/sets/Office.xml" with datasetName "Office" gives
            // "/data/sets/Office_occlusion.3dt".
            var occlusionDirectory = Path.GetDirectoryName(datasetPath);
            if (string.IsNullOrEmpty(occlusionDirectory))
            {
                return null;
            }
            
            var fileInDir = Path.Combine(occlusionDirectory, datasetName + OCCLUSION_IDENTIFIER + EXTENSION_3DT);

            if (!File.Exists(fileInDir))
            {
                return null;
            }

            return fileInDir;
        }
        
        /// <summary>
        /// In the editor, the path is cut down to its file name, and the part of that name before
        /// the first "_occlusion" (or, failing that, "_authoring") becomes a subfolder. Example:
        /// "Tiles\Office_occlusion.3dt" for dataset "Office" gives
        /// dataPath/Editor/Vuforia/Office/Office/Office_occlusion.3dt. In a player, "Vuforia/" is
        /// prefixed to the path, which is then resolved by GetStoragePath.
        /// </summary>
        private static string GetFullPathToOcclusionMeshFromAppResource(string dataSetName, string tileSetFilePath)
        {
            if (Application.isEditor)
            {
                // Backslashes are normalized first so that Windows-style paths split into the same
                // parts.
                var filePathParts = tileSetFilePath.Replace('\\', '/').Split('/');
                var fileName = filePathParts[filePathParts.Length - 1];

                var occlusionOrAuthoringIndex = fileName.IndexOf(OCCLUSION_IDENTIFIER, System.StringComparison.Ordinal);
                if(occlusionOrAuthoringIndex == -1)
                {
                    occlusionOrAuthoringIndex = fileName.IndexOf(AUTHORING_IDENTIFIER, System.StringComparison.Ordinal);
                }

                return PosixPath.Join(
                        Application.dataPath,
                        "Editor",
                        "Vuforia",
                        dataSetName,
                        fileName.Substring(0, occlusionOrAuthoringIndex),
                        fileName
                    );
            }
            else
            {
                tileSetFilePath = PosixPath.Join("Vuforia", tileSetFilePath);
                return VuforiaRuntimeUtilities.GetStoragePath(tileSetFilePath);
            }
        }
    }
}
