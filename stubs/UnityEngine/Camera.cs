// Stand-in for Unity: Camera, a perspective view of the scene that covers the whole screen, and Canvas.
using System.Collections.Generic;
using UnityEngine.Host;
using UnityEngine.Rendering;

namespace UnityEngine
{
    /// <summary>
    /// A perspective camera at its Transform's pose, looking along its forward axis, drawing to
    /// the whole screen (Player.ScreenWidth x ScreenHeight). Nothing is drawn: the command buffers
    /// are only kept.
    /// </summary>
    public sealed class Camera : Behaviour
    {
        readonly Dictionary<CameraEvent, List<CommandBuffer>> mCommandBuffers =
            new Dictionary<CameraEvent, List<CommandBuffer>>();
        Matrix4x4 mProjectionMatrix;
        bool mHasCustomProjection;

        #region PROPERTIES

        /// <summary>
        /// The first enabled camera on an active GameObject tagged "MainCamera", or null.
        /// </summary>
        public static Camera main
        {
            get
            {
                foreach (Camera camera in FindObjectsOfType<Camera>())
                {
                    if (camera.enabled && camera.gameObject.tag == "MainCamera")
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;

        /// <summary>Cameras draw in order of depth, lowest first.</summary>
        public float depth { get; set; }

        /// <summary>The layers the camera draws, one bit per layer.</summary>
        public int cullingMask { get; set; } = -1;

        /// <summary>The vertical field of view in degrees.</summary>
        public float fieldOfView { get; set; } = 60f;

        public float nearClipPlane { get; set; } = 0.3f;

        public float farClipPlane { get; set; } = 1000f;

        public int pixelWidth => Player.ScreenWidth;

        public int pixelHeight => Player.ScreenHeight;

        /// <summary>
        /// The perspective projection of fieldOfView, the screen's aspect and the clip planes, until
        /// a matrix is set: that one is kept instead.
        /// </summary>
        public Matrix4x4 projectionMatrix
        {
            get
            {
                return mHasCustomProjection
                    ? mProjectionMatrix
                    : Matrix4x4.Perspective(fieldOfView, pixelWidth / (float)pixelHeight, nearClipPlane, farClipPlane);
            }
            set
            {
                mProjectionMatrix = value;
                mHasCustomProjection = true;
            }
        }

        /// <summary>
        /// World to camera space, where the camera looks down -z (the Transform's scale is left out).
        /// </summary>
        public Matrix4x4 worldToCameraMatrix
        {
            get
            {
                Matrix4x4 m = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
                m.m20 = -m.m20;
                m.m21 = -m.m21;
                m.m22 = -m.m22;
                m.m23 = -m.m23;
                return m;
            }
        }

        #endregion // PROPERTIES

        #region PUBLIC_METHODS

        /// <summary>
        /// Pixels from the bottom left of the screen; z is the distance in front of the camera
        /// (negative behind it).
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 view = worldToCameraMatrix.MultiplyPoint3x4(position);
            Vector3 ndc = projectionMatrix.MultiplyPoint(view);
            return new Vector3((ndc.x + 1f) * 0.5f * pixelWidth, (ndc.y + 1f) * 0.5f * pixelHeight, -view.z);
        }

        /// <summary>
        /// From viewport coordinates (0..1 over the camera's rect) to pixels; z is kept.
        /// </summary>
        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            return new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z);
        }

        public void AddCommandBuffer(CameraEvent evt, CommandBuffer buffer)
        {
            if (!mCommandBuffers.TryGetValue(evt, out List<CommandBuffer> buffers))
            {
                buffers = new List<CommandBuffer>();
                mCommandBuffers[evt] = buffers;
            }
            buffers.Add(buffer);
        }

        public void RemoveCommandBuffer(CameraEvent evt, CommandBuffer buffer)
        {
            if (mCommandBuffers.TryGetValue(evt, out List<CommandBuffer> buffers))
            {
                buffers.Remove(buffer);
            }
        }

        #endregion // PUBLIC_METHODS
    }

    /// <summary>
    /// The root of a UI; nothing is drawn.
    /// </summary>
    public sealed class Canvas : Behaviour
    {
    }
}
