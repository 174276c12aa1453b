/*
 * Sizes and places a textured quad so that a 2D guide view image fills the AR camera's view just
 * beyond its near clip plane. UpdateView chooses the image: the Model Target's own 2D image, or
 * else the guide view's image, which is drawn flipped vertically. It then applies the image to the
 * renderer's material and calls UpdateTransform. UpdateTransform reads the camera intrinsics and
 * the Unity camera, scales and positions the quad, and records aspect, vertical FOV and near
 * plane. Each frame Update compares the live values with those records and reruns UpdateTransform
 * when one changes, so the quad follows camera reconfiguration.
 */
using UnityEngine;

namespace Vuforia
{
    [RequireComponent(typeof(MeshRenderer))]
    public class GuideView2DBehaviour : VuforiaMonoBehaviour
    {
        /// <summary>
        /// These are the camera values UpdateTransform last laid out for. They start at zero, so
        /// the first Update with real camera values triggers a layout.
        /// </summary>
        private float mCameraAspect;
        private float mCameraFOV;
        private float mCameraNearPlane;
        private Texture2D mGuideViewTexture;
        /// <summary>
        /// UpdateView sets this to true for the guide view's own image and false for the Model
        /// Target's 2D image. UpdateTransform turns it into a texture V scale of -1 or 1.
        /// </summary>
        private bool mFlipImageVertically;

        private void Update()
        {
            var cameraState = Vuforia.Internal.Core.CoreDependencies.Instance.Engine.CurrentState;
            var intrinsics = cameraState?.CameraIntrinsics;
            // With no camera state or intrinsics yet there is nothing to compare, so the quad is
            // left as it is.
            if (intrinsics == null)
            {
                return;
            }

            var cameraAspectRatio = intrinsics.Size.x / intrinsics.Size.y;
            var cameraFov = intrinsics.GetCameraIntrinsicsGetFov().y;
            var nearPlane = VuforiaBehaviour.Instance.GetComponent<Camera>().nearClipPlane;

            // The quad is laid out again only when aspect, FOV or near plane moved by more than
            // 0.001. This avoids a material access and a transform write every frame.
            if (HasCameraChanged(cameraAspectRatio, cameraFov, nearPlane))
            {
                // mGuideViewTexture may be null here if UpdateView found no image;
                // GetTextureAspect then treats the aspect as 1.
                var material = GetComponent<MeshRenderer>().material;
                UpdateTransform(material, mGuideViewTexture);
            }
        }

        //This function resizes a quad so that it exactly matches the camera frustrum
        public bool UpdateView(ModelTargetBehaviour modelTarget, GuideView guideView)
        {
            var meshRenderer = GetComponent<MeshRenderer>();
            var material = meshRenderer.material;
            // The texture is cleared first, so a call that finds no image leaves no stale texture
            // for Update to size against.
            mGuideViewTexture = null;

            // A GuideViewCameraBehaviour under the target, even an inactive one, overrides the
            // guide view before the image is chosen.
            var viewCamera = modelTarget ? modelTarget.GetComponentInChildren<GuideViewCameraBehaviour>(true) : null;
            if (viewCamera)
            {
                guideView.OverrideFromCamera(viewCamera);
            }

            if (modelTarget && modelTarget.m2DGuideViewImage)
            {
                mGuideViewTexture = modelTarget.m2DGuideViewImage;
                mFlipImageVertically = false;
            }
            else
            {
                mGuideViewTexture = guideView.Image;
                mFlipImageVertically = true;
            }

            if (modelTarget && modelTarget.m2DGuideViewMaterial && meshRenderer.material == null)
            {
                meshRenderer.material = modelTarget.m2DGuideViewMaterial;
                material = meshRenderer.material;
            }

            // Returns false without touching the texture or the transform when there is no image
            // or it has zero size. The chosen flip is still stored.
            if (mGuideViewTexture == null || mGuideViewTexture.width == 0 || mGuideViewTexture.height == 0)
            {
                return false;
            }

            ApplyTexture(meshRenderer, mGuideViewTexture);
            UpdateTransform(material, mGuideViewTexture);

            return true;
        }

        //Update the transform of the quad so that it exactly matches the camera frustrum
        private void UpdateTransform(Material material, Texture2D guideViewTexture)
        {
            var cameraState = Vuforia.Internal.Core.CoreDependencies.Instance.Engine.CurrentState;
            var intrinsics = cameraState?.CameraIntrinsics;
            if (intrinsics == null)
            {
                return;
            }

            var camera = VuforiaBehaviour.Instance.GetComponent<Camera>();
            // The quad sits 1% past the near clip plane so that it is not clipped away.
            var distance = 1.01f * camera.nearClipPlane;

            var textureAspectRatio = GetTextureAspect(guideViewTexture);
            var cameraAspectRatio = intrinsics.Size.x / intrinsics.Size.y;
            var cameraFov = intrinsics.GetCameraIntrinsicsGetFov().y;
            var fovYRadians = cameraFov * Mathf.Deg2Rad;

            // This is the frustum height at that distance. A near plane of 0.1 and a 60° vertical
            // FOV give 2 × 0.101 × tan 30°, about 0.117.
            var height = 2 * distance * Mathf.Tan(fovYRadians / 2);

            // Frustum width; a 16:9 camera turns 0.117 into about 0.207.
            var width = height * cameraAspectRatio;

            float scaleX, scaleY;
            // When both are landscape the quad fills the width. A 4:3 image on a 16:9 camera gets
            // about 0.207 by 0.156.
            if (textureAspectRatio >= 1 && cameraAspectRatio >= 1)
            {
                scaleX = width;
                scaleY = scaleX / textureAspectRatio;
            }
            else if (textureAspectRatio < 1 && cameraAspectRatio < 1)
            {
                scaleY = height;
                scaleX = scaleY * textureAspectRatio;
            }
            else if (cameraAspectRatio < 1)
            {
                scaleX = height;
                scaleY = scaleX / textureAspectRatio;
            }
            else
            {
                scaleY = width;
                scaleX = scaleY * textureAspectRatio;
            }

            Vector3 origin, direction;
            CameraConfigurationUtility.ExtractCenterEyeRay(camera.projectionMatrix.inverse, out origin, out direction);

            // `direction` is used as a point on the ray, so subtracting origin gives the ray's
            // direction, and the quad is centred on that eye ray.
            var ray = new Ray(origin, direction - origin);
            // The plane faces +Z at z = distance, and the point where the ray hits it becomes the
            // quad's local position.
            var plane = new Plane(Vector3.forward, new Vector3(origin.x, origin.y, distance));

            float distanceFromCamera;
            plane.Raycast(ray, out distanceFromCamera);

            var worldFramePosition = ray.GetPoint(distanceFromCamera);

            // Recording the values here lets the next Update see what was just laid out and stay
            // idle until something changes.
            mCameraNearPlane = camera.nearClipPlane;
            mCameraAspect = cameraAspectRatio;
            mCameraFOV = cameraFov;
            var flip = mFlipImageVertically ? -1 : 1;
            // A Y texture scale of -1 flips the image vertically on the quad.
            material.SetTextureScale("_MainTex", new Vector2(1, flip));
            transform.localPosition = worldFramePosition;
            transform.localRotation = Quaternion.identity;
            transform.localScale = new Vector3(scaleX, scaleY, 1);
        }

        private static void ApplyTexture(MeshRenderer meshRenderer, Texture2D guideViewTexture)
        {
            if (meshRenderer && meshRenderer.material)
            {
                meshRenderer.material.mainTexture = guideViewTexture;
            }
        }

        /// <summary>
        /// A null or zero-height texture counts as square (1), so there is no division by zero.
        /// Otherwise the result is width / height; for example, 1280×720 gives about 1.78.
        /// </summary>
        private static float GetTextureAspect(Texture2D texture)
        {
            if (texture == null)
            {
                return 1;
            }
            if (texture.height == 0)
            {
                return 1;
            }

            return (float)texture.width / texture.height;
        }

        private bool HasCameraChanged(float cameraAspectRatio, float cameraFov, float nearPlane)
        {
            var aspectChanged = Mathf.Abs(mCameraAspect - cameraAspectRatio) > 0.001f;
            var fovChanged = Mathf.Abs(mCameraFOV - cameraFov) > 0.001f;
            var nearPlaneChanged = Mathf.Abs(mCameraNearPlane - nearPlane) > 0.001f;

            return aspectChanged || fovChanged || nearPlaneChanged;
        }
    }
}
