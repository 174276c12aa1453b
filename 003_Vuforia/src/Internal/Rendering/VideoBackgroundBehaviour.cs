/*
 * Draws the camera video as a textured grid mesh placed in front of the AR camera. Awake builds
 * the grid and hides the renderer. Each UpdateVideoBackgroundMesh call first caches values derived
 * from the new projection matrix, then rebuilds the mesh and shows the renderer if SetDirty was
 * called, and finally rotates, positions and scales the object from those cached values. The mesh
 * is a flat square from -1 to 1 in local X and Z, so scaling it by the half-extents of the view at
 * the far depth makes it fill the view.
 */
using System;
using UnityEngine;
using Vuforia.Internal.Core;

namespace Vuforia.Internal.Rendering
{
    [RequireComponent(typeof(MeshFilter))]
    [RequireComponent(typeof(MeshRenderer))]
    internal class VideoBackgroundBehaviour : VuforiaMonoBehaviour, IVideoBackgroundBehaviour, IDisposable
    {
        /// <summary>
        /// Cached projection data, refreshed at the start of every update call and read by
        /// positioning and scaling.
        /// </summary>
        private ProjectionMatrixData mLastUsedProjectionMatrix;
        private Transform mCameraTransform;
        private bool mIsDirty;

        /// <summary>
        /// 270 degrees about X turns the mesh's +Y normal to -Z and its +Z edge (grid row 0) to +Y,
        /// so the image faces a camera looking down +Z with row 0 on top.
        /// </summary>
        static Quaternion DefaultRotationTowardsCamera => Quaternion.AngleAxis(270.0f, Vector3.right);

        void Awake()
        {
            mCameraTransform = CoreDependencies.Instance.Engine.CameraController.ARCamera.transform;

            CreateAndSetVideoMesh();
            // The renderer stays hidden until the first update supplies a projection, since the
            // mesh has no valid placement before then.
            SetDirty();
        }

        public void SetDirty()
        {
            GetComponent<MeshRenderer>().enabled = false;
            mIsDirty = true;
        }

        public bool Enabled => isActiveAndEnabled;

        public void UpdateVideoBackgroundMesh(Matrix4x4 projectionMatrix, Matrix4x4 vbProjectionMatrix, Vector2 fovRads)
        {
            UpdateVideoBackgroundMesh(projectionMatrix, vbProjectionMatrix, fovRads, true);
        }

        public void UpdateVideoBackgroundMesh(Matrix4x4 projectionMatrix, Matrix4x4 vbProjectionMatrix, Vector2 fovRads,
            bool rotateToScreenOrientation)
        {
            // Must run first: the NaN guard, the positioning and the scaling below all read the
            // values cached here.
            UpdateChangedProjectionMatrix(projectionMatrix);

            if (mIsDirty)
            {
                CreateAndSetVideoMesh();
                mIsDirty = false;

                // The renderer is shown only after a rebuild, so a dirty mesh is never drawn.
                GetComponent<MeshRenderer>().enabled = true;
            }

            PositionVideoMesh(fovRads, rotateToScreenOrientation);
        }

        public Material Material
        {
            get => GetComponent<MeshRenderer>().sharedMaterial;
            set => GetComponent<MeshRenderer>().sharedMaterial = value;
        }

        void CreateAndSetVideoMesh()
        {
            // Reading MeshFilter.mesh gives this object its own mesh instance; clearing it first
            // drops the old triangles so a shorter vertex array can be assigned.
            Mesh mesh = GetComponent<MeshFilter>().mesh;
            mesh.Clear();

            // Builds a grid of N by N vertices, i.e. (N-1) squared quads; e.g. N=2 yields corners
            // (-1,0,1), (1,0,1), (-1,0,-1) and (1,0,-1).
            var numDivisions = CoreDependencies.Instance.VuforiaConfiguration.VideoBackground.NumDivisions;
            int columns = numDivisions, rows = numDivisions;

            mesh.vertices = new Vector3[rows * columns];

            var meshVertices = mesh.vertices;

            // The order of the vertices is as follows:

            // 2 0
            // 3 1

            for (int r = 0; r < rows; ++r)
            {
                for (int c = 0; c < columns; ++c)
                {
                    // Calculate the offset from the plane centre:
                    // Note -- careful with integer division
                    float wOffset = ((float)c) / (columns - 1) - 0.5f;
                    // Row 0 maps to z=+1 and the last row to z=-1; column 0 maps to x=-1 and the
                    // last column to x=+1.
                    float hOffset = 1.0f - ((float)r) / (rows - 1) - 0.5f;

                    meshVertices[r * columns + c].x = wOffset * 2.0f;
                    meshVertices[r * columns + c].y = 0.0f;
                    meshVertices[r * columns + c].z = hOffset * 2.0f;
                }
            }

            mesh.vertices = meshVertices;

            mesh.triangles = new int[rows * columns * 2 * 3];

            var t = 0;
            mesh.uv = new Vector2[rows * columns];

            int[] triangles = mesh.triangles;
            Vector2[] uvs = mesh.uv;

            for (int r = 0; r < rows - 1; ++r)
            {
                for (int c = 0; c < columns - 1; ++c)
                {
                    // Quad corners are p0 (r,c), p1 (r+1,c+1), p2 (r+1,c) and p3 (r,c+1); e.g.
                    // N=3, r=0, c=0 gives 0, 4, 3, 1.
                    var p0 = r * columns + c;
                    var p1 = r * columns + c + (columns + 1);
                    var p2 = r * columns + c + columns;
                    var p3 = r * columns + c + 1;

                    // The quad is split along the p0-p1 diagonal into (p0,p1,p2) and (p1,p0,p3);
                    // this winding decides which way RecalculateNormals points.
                    triangles[t++] = p0;
                    triangles[t++] = p1;
                    triangles[t++] = p2;

                    triangles[t++] = p1;
                    triangles[t++] = p0;
                    triangles[t++] = p3;

                    // u follows the column and v the row, so row 0 at z=+1 gets v=0; vertices
                    // shared by several quads get the same value from every quad that writes them.
                    uvs[p0] = new Vector2((float)c / (columns - 1), ((float)r) / (rows - 1));
                    uvs[p1] = new Vector2((float)(c + 1) / (columns - 1), ((float)(r + 1)) / (rows - 1));
                    uvs[p2] = new Vector2((float)c / (columns - 1), ((float)(r + 1)) / (rows - 1));
                    uvs[p3] = new Vector2((float)(c + 1) / (columns - 1), ((float)(r) / (rows - 1)));
                }
            }

            mesh.triangles = triangles;
            mesh.uv = uvs;

            mesh.normals = new Vector3[mesh.vertices.Length];
            mesh.RecalculateNormals();
        }

        private void PositionVideoMesh(Vector2 fovRads, bool rotateToScreenOrientation)
        {
            float verticalFoV = mLastUsedProjectionMatrix.VerticalFoV;
            float horizontalFoV = mLastUsedProjectionMatrix.HorizontalFoV;
            // NaN here means the extracted FoVs are both zero or not numbers; the transform is
            // then left as it was.
            if (float.IsNaN(verticalFoV/horizontalFoV))
            {
                return;
            }

            gameObject.transform.localRotation = DefaultRotationTowardsCamera;
            ScreenOrientation orientation = rotateToScreenOrientation ? VuforiaRuntimeUtilities.ScreenOrientation : ScreenOrientation.LandscapeLeft;
            if (orientation == ScreenOrientation.Portrait)
            {
                // Multiplying on the right turns about the mesh's own Y axis (its normal), which
                // rotates the image within its plane.
                gameObject.transform.localRotation *= Quaternion.AngleAxis(90f, Vector3.up);
            }
            else if (orientation == ScreenOrientation.LandscapeRight)
            {
                gameObject.transform.localRotation *= Quaternion.AngleAxis(180f, Vector3.up);
            }
            else if (orientation == ScreenOrientation.PortraitUpsideDown)
            {
                gameObject.transform.localRotation *= Quaternion.AngleAxis(270f, Vector3.up);
            }

            // A plane perpendicular to the camera's forward axis at MaxDepth; the camera-space
            // center eye ray, taken to world space, hits it at the point where the mesh center
            // goes.
            Plane plane = new Plane(mCameraTransform.forward,
                mCameraTransform.position + mCameraTransform.forward * mLastUsedProjectionMatrix.MaxDepth);
            Vector3 from = mCameraTransform.TransformPoint(mLastUsedProjectionMatrix.CenterEyeRayFrom);
            Vector3 to = mCameraTransform.TransformPoint(mLastUsedProjectionMatrix.CenterEyeRayTo);
            Ray ray = new Ray(from, to - from);
            float enter;

            plane.Raycast(ray, out enter);

            // The hit point is stored as a local position in the AR camera's space.
            var position = mCameraTransform.InverseTransformPoint(ray.GetPoint(enter));
            gameObject.transform.localPosition = position;

            // Y stays 1 because local Y is the mesh normal after rotation; only the in-plane axes
            // are scaled.
            Vector2 meshScaleFactors = ScaleFromFoVRad(fovRads.x, fovRads.y);
            gameObject.transform.localScale = new Vector3(meshScaleFactors.x, 1, meshScaleFactors.y);
        }

        /// <summary>
        /// Returns the half-extents of the view at MaxDepth, using the caller's FoVs rather than
        /// the projection's; since the mesh spans 2 units, a 90 degree horizontal FoV at depth 10
        /// gives scale 10 and width 20, which is the view's width at that depth.
        /// </summary>
        private Vector2 ScaleFromFoVRad(float horizFoV, float vertFoV)
        {
            /* Scale in the x-axis is without a doubt more important for clients. The image can be scaled uniformly
            but on some phones with virtual buttons clients cut off too much of the image, so we need to scale it in
            the y-axis so that the video will fill the entire width of the screen.
            At the same time, we can not just use single FoV, because aspect ratio of the video and screen of the phone differ.*/
            float halfVertFoVRad = vertFoV / 2.0f;
            float halfHorizFoVRad = horizFoV / 2.0f;
            float uniformXYRatio = Mathf.Tan(halfVertFoVRad);
            float deltaDepthX =
                Mathf.Tan(halfHorizFoVRad) * mLastUsedProjectionMatrix.MaxDepth; // depth times tan of half FoV
            float deltaDepthY = uniformXYRatio * mLastUsedProjectionMatrix.MaxDepth;

            return new Vector2(deltaDepthX, deltaDepthY);
        }

        private void UpdateChangedProjectionMatrix(Matrix4x4 newMatrix)
        {
            mLastUsedProjectionMatrix.ProjectionMatrix = newMatrix;

            mLastUsedProjectionMatrix.InverseMatrix = newMatrix.inverse;
            mLastUsedProjectionMatrix.VerticalFoV =
                CameraConfigurationUtility.ExtractVerticalCameraFoV(mLastUsedProjectionMatrix.InverseMatrix);
            mLastUsedProjectionMatrix.HorizontalFoV =
                CameraConfigurationUtility.ExtractHorizontalCameraFoV(mLastUsedProjectionMatrix.InverseMatrix);

            CameraConfigurationUtility.ExtractCenterEyeRay(mLastUsedProjectionMatrix.InverseMatrix,
                out var centerEyeRayFrom, out var centerEyeRayTo);
            mLastUsedProjectionMatrix.CenterEyeRayFrom = centerEyeRayFrom;
            mLastUsedProjectionMatrix.CenterEyeRayTo = centerEyeRayTo;

            mLastUsedProjectionMatrix.MaxDepth =
                CameraConfigurationUtility.GetMaxDepthForVideoBackground(mLastUsedProjectionMatrix.InverseMatrix);
        }

        public void Dispose()
        {
            Destroy(gameObject);
        }

        private struct ProjectionMatrixData
        {
            public Matrix4x4 ProjectionMatrix;
            public Matrix4x4 InverseMatrix;
            public float HorizontalFoV;
            public float VerticalFoV;
            public Vector3 CenterEyeRayFrom;
            public Vector3 CenterEyeRayTo;
            public float MaxDepth;
        }
    }
}
