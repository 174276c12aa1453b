using UnityEngine;
using Vuforia.Internal.Utility;

namespace Vuforia.Internal.Simulator
{
    internal class SimulatedObjectFactory : ISimulatedObjectFactory
    {
        /// <summary>
        /// Edge lengths of the small trigger collider placed at a bounding box parent's origin.
        /// </summary>
        static readonly Vector3 COLLIDER_SIZE = new Vector3(0.05f, 0.05f, 0.05f);
        const string TRANSPARENT_SHADER = "Transparent/VertexLit with Z";
        const string BOUNDING_BOX_NAME = "Bounding Box";

        /// <summary>
        /// Blue at 25% alpha, drawn with the transparent shader above.
        /// </summary>
        static readonly Color BOUNDING_BOX_COLOR = new Color(0.0f, 0.0f, 1.0f, 0.25f);

        const string SEE_TRHOUGH_CAM_NAME = "SeeThroughCamera";

        public ISimulatedObject CreateSimulatedObject(ObserverBehaviour behaviour)
        {
            var areaTarget = behaviour as AreaTargetBehaviour;
            if (areaTarget != null)
            {
                // Only one see-through camera is made, found by name, and only when the area
                // target has runtime occlusion turned off.
                if (!areaTarget.RuntimeOcclusion && !DoesSeeThroughCameraExist())
                {
                    CreateSeeThroughCamera();
                }

                return CreateTargetVisualization<AreaTargetBehaviour, AreaTargetPreview>(areaTarget,
                    SimulatedVisibility.ALWAYS_VISIBLE);
            }

            var cylinderTarget = behaviour as CylinderTargetBehaviour;
            if (cylinderTarget != null)
            {
                return CreateTargetVisualization<CylinderTargetBehaviour, CylinderTargetPreview>(cylinderTarget,
                    SimulatedVisibility.FULLY_OMNIDIRECTIONAL);
            }

            var devicePose = behaviour as DevicePoseBehaviour;
            if (devicePose != null)
            {
                return CreateDevicePoseVisualization(behaviour.gameObject);
            }

            var imageTarget = behaviour as ImageTargetBehaviour;
            if (imageTarget != null)
            {
                // Only predefined image targets get a preview; other image targets get a
                // SimulatedObject with no GameObject.
                if (imageTarget.ImageTargetType.Equals(ImageTargetType.PREDEFINED))
                {
                    return CreateTargetVisualization<ImageTargetBehaviour, ImageTargetPreview>(imageTarget,
                        SimulatedVisibility.FRONT_ONLY);
                }

                return new SimulatedObject(null, SimulatedVisibility.FRONT_ONLY);
            }

            var modelTarget = behaviour as ModelTargetBehaviour;
            if (modelTarget != null)
            {
                return CreateTargetVisualization<ModelTargetBehaviour, ModelTargetPreview>(modelTarget,
                    SimulatedVisibility.FULLY_OMNIDIRECTIONAL);
            }

            var multiTarget = behaviour as MultiTargetBehaviour;
            if (multiTarget != null)
            {
                return CreateTargetVisualization<MultiTargetBehaviour, MultiTargetPreview>(multiTarget,
                    SimulatedVisibility.FULLY_OMNIDIRECTIONAL);
            }

            var vumark = behaviour as VuMarkBehaviour;
            if (vumark != null)
            {
                return CreateTargetVisualization<VuMarkBehaviour, VuMarkPreview>(vumark,
                    SimulatedVisibility.FRONT_ONLY);
            }

            // Callers receive null for unsupported types.
            Log.Warning($"Observers of type {behaviour.GetType()} are not supported in Simulator Mode.");
            return null;
        }

        /// <summary>
        /// Creates an empty object, lets preview U build itself under it, and then copies the
        /// target's transform; setup runs first so any children it creates are included in the
        /// layer change.
        /// </summary>
        static SimulatedObject CreateTargetVisualization<T, U>(T targetBehaviour, SimulatedVisibility visibility)
            where T : DataSetTrackableBehaviour where U : TargetPreview
        {
            var simulatedTarget = new GameObject();
            var targetPreview = simulatedTarget.AddComponent<U>();
            targetPreview.SetupForSimulator(targetBehaviour, simulatedTarget.transform);
            SetSimulatedObjectTransform(simulatedTarget, targetBehaviour.gameObject);

            return new SimulatedObject(simulatedTarget, visibility);
        }

        static SimulatedObject CreateDevicePoseVisualization(GameObject devicePoseBehaviourGameObject)
        {
            // No new object is made: the pose provider goes on the device pose observer itself,
            // which then serves as the simulated object.
            devicePoseBehaviourGameObject.AddComponent<SimulatorDevicePoseProvider>();

            return new SimulatedObject(devicePoseBehaviourGameObject, SimulatedVisibility.ALWAYS_VISIBLE);
        }

        /// <summary>
        /// Builds a parent at targetPosition holding a translucent cube sized to the min/max
        /// corners; e.g. min (-1,0,-2) and max (1,2,2) give size (2,2,4), centered at (0,1,0)
        /// relative to the parent.
        /// </summary>
        static GameObject CreateBoundingBoxVisualization(Vector3 targetPosition, 
            Vector3 bboxMin, Vector3 bboxMax, string targetName)
        {
            var boundingBoxParent = new GameObject(targetName + " (simulated)");
            boundingBoxParent.transform.position = targetPosition;

            var boundingBox = GameObject.CreatePrimitive(PrimitiveType.Cube);
            // The cube's own collider is removed; the parent gets a small trigger collider at its
            // origin instead.
            Object.Destroy(boundingBox.GetComponent<BoxCollider>());
            boundingBox.transform.SetParent(boundingBoxParent.transform);
            boundingBox.name = BOUNDING_BOX_NAME;

            // Abs lets the corners come in either order, and a unit cube scaled by this size
            // matches the box.
            var boundingBoxSize = new Vector3(
                Mathf.Abs(bboxMax.x - bboxMin.x),
                Mathf.Abs(bboxMax.y - bboxMin.y),
                Mathf.Abs(bboxMax.z - bboxMin.z));
            var boundingBoxCenter = (bboxMax + bboxMin) / 2.0f;

            boundingBox.transform.localScale = boundingBoxSize;
            boundingBox.transform.localPosition = boundingBoxCenter;

            var parentBoxCollider = boundingBoxParent.AddComponent<BoxCollider>();
            parentBoxCollider.size = COLLIDER_SIZE;
            parentBoxCollider.isTrigger = true;
            parentBoxCollider.center = Vector3.zero;

            // Runs after the cube is parented so that the layer change reaches the cube too.
            AddLayerToSimulatedObject(boundingBoxParent);

            Material boundingBoxMaterial = new Material(Shader.Find(TRANSPARENT_SHADER)) { color = BOUNDING_BOX_COLOR };
            boundingBox.GetComponent<MeshRenderer>().sharedMaterial = boundingBoxMaterial;

            return boundingBoxParent;
        }

        void CreateSeeThroughCamera()
        {
            // The check can also try to create the PhysicalWorld layer; on any error nothing is
            // changed and no camera is made.
            var accessLayersError = SimulatorOcclusionLayerHandler.IsVuforiaLayerMaskAvailable();

            if (!accessLayersError.Equals(LayerAccessError.NOTHING))
            {
                if (accessLayersError.Equals(LayerAccessError.CANNOT_ACCESS_TAG_MANAGER))
                {
                    Log.Error("Can't set up the layers. It's possible the format of the Layers and Tags manager's data has changed in this version of Unity.");
                }

                if (accessLayersError.Equals(LayerAccessError.LAYER_LIMIT_REACHED))
                {
                    Log.Error("Please make sure that there's a free layer for Vuforia Engine, otherwise occlusion of simulator mode cannot work!");
                }

                return;
            }

            var vuforiaCamera = VuforiaBehaviour.Instance.gameObject.GetComponent<Camera>();
            // The Vuforia camera now clears only depth, keeping the color drawn by the lower-depth
            // see-through camera, and stops rendering the PhysicalWorld layer.
            vuforiaCamera.clearFlags = CameraClearFlags.Depth;
            vuforiaCamera.cullingMask &= ~(1 << LayerMask.NameToLayer("PhysicalWorld"));

            // Runs before the new camera exists, so the returned depth is below every existing
            // camera unless the lowest is already -100.
            var cameraDepth = GetMinCameraDepthAndSetRenderingLayers();

            var seeThroughGO = new GameObject(SEE_TRHOUGH_CAM_NAME);
            var seeThroughCamera = seeThroughGO.AddComponent<Camera>();

            seeThroughCamera.gameObject.name = SEE_TRHOUGH_CAM_NAME;
            seeThroughGO.transform.SetParent(vuforiaCamera.transform);
            seeThroughGO.transform.localPosition = Vector3.zero;
            seeThroughGO.transform.localRotation = Quaternion.identity;
            seeThroughGO.transform.localScale = Vector3.one;

            // The new camera clears to a solid color, renders first by depth and draws only
            // PhysicalWorld objects.
            seeThroughCamera.clearFlags = CameraClearFlags.SolidColor;
            seeThroughCamera.depth = cameraDepth;
            seeThroughCamera.cullingMask = 1 << LayerMask.NameToLayer("PhysicalWorld");
            seeThroughGO.AddComponent<FieldOfViewAdjuster>();
        }

        bool DoesSeeThroughCameraExist()
        {
            return GameObject.Find(SEE_TRHOUGH_CAM_NAME) != null;
        }

        /// <summary>
        /// Scans every camera found, removing PhysicalWorld from each culling mask and tracking the
        /// lowest depth.
        /// </summary>
        static float GetMinCameraDepthAndSetRenderingLayers()
        {
            Camera[] cameras = Object.FindObjectsOfType<Camera>();

            float minDepth = cameras[0].depth;

            for (int i = 0; i < cameras.Length; i++)
            {
                // Keeps the smallest depth found.
                if (minDepth > cameras[i].depth)
                {
                    minDepth = cameras[i].depth;
                }

                cameras[i].cullingMask &= ~(1 << LayerMask.NameToLayer("PhysicalWorld"));
            }

            // Returns one below the lowest depth, except that -100 is returned unchanged; e.g.
            // depths 0 and -1 give -2.
            return Mathf.Approximately(minDepth, -100f) ? minDepth : minDepth - 1;
        }

        /// <summary>
        /// Names the copy "&lt;name&gt; (simulated)" and copies world position, world rotation and
        /// the original's local scale.
        /// </summary>
        static void SetSimulatedObjectTransform(GameObject simulatedObject, GameObject originalObject)
        {
            simulatedObject.name = originalObject.name + " (simulated)";
            simulatedObject.transform.position = originalObject.transform.position;
            simulatedObject.transform.rotation = originalObject.transform.rotation;
            simulatedObject.transform.localScale = originalObject.transform.localScale;

            AddLayerToSimulatedObject(simulatedObject);
        }

        /// <summary>
        /// Re-checks the layer on each call; if it is unavailable and cannot be created, the
        /// objects keep their current layer.
        /// </summary>
        static void AddLayerToSimulatedObject(GameObject rootObject)
        {
            var errorSetup = SimulatorOcclusionLayerHandler.IsVuforiaLayerMaskAvailable();

            if (!errorSetup.Equals(LayerAccessError.NOTHING))
            {
                return;
            }

            var layerIndex = LayerMask.NameToLayer("PhysicalWorld");
            ChangeLayer(rootObject.transform, layerIndex);
        }

        /// <summary>
        /// The root is set here, and the extension applies the same layer to the children.
        /// </summary>
        static void ChangeLayer(Transform root, int layer)
        {
            root.gameObject.layer = layer;
            root.ApplyToAllChildrenRecursive(t => t.gameObject.layer = layer);
        }
    }
}
