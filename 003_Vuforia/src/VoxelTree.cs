/*
 * Streams a tile tree into pooled voxel objects based on the active camera. Initialize numbers and
 * places the tiles and creates the root voxel. StartRendering then runs a loop that every 0.2
 * seconds drops the children of far tiles and adds voxels for tiles in range and in the frustum.
 * It also asks unloaded voxels to load while a counter shared by all trees is under its limit. A
 * loaded voxel's mesh is hidden once all its children are loaded, and mesh builds need a request
 * from a capped list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using Vuforia;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace Vuforia
{
    [ExecuteInEditMode]
    internal abstract class VoxelTree : MonoBehaviour
    {
        /// <summary>
        /// Shared across every tree: raised before each voxel load call and lowered by its
        /// loading-done callback; no new loads start while it is at CoroutineLimit.
        /// </summary>
        internal static int RunningCoroutines = 0;

        internal static int CoroutineLimit = 100;

        /// <summary>
        /// Cap on build requests held at once by this tree; TryRequestLoading refuses any beyond
        /// it.
        /// </summary>
        private const int MAXIMUM_REQUEST_COUNT = 600;

        /// <summary>
        /// Once this many voxels exist, a pass only removes voxels and neither adds nor loads any.
        /// </summary>
        private const int MAX_VOXELS = 5000;

        private const float VISIBILITY_RANGE = 1f;

        /// <summary>
        /// Removal uses a longer range than adding, so a tile near the edge is not added and
        /// removed on alternate passes. With ratio 1.5 and a bounds diagonal of 10 at scale 1,
        /// tiles are added within 15 units and their children are dropped beyond 22.5.
        /// </summary>
        private const float VISIBILITY_RANGE_LONG = 1.5f;

        private const float DISTANCE_SIZE_RATIO = 1.5f;

        internal Material ContentMaterial;

        internal bool OcclusionIsOn;

        internal IntPtr zipHandle { get; set; }


        internal int MaxDepth { get; set; }

        internal Voxel RootVoxel;

        internal GameObject RootGameObject;

        private bool mInitialized;

        private Transform mRootTransform;

        private Transform mAreaTargetTransform;

        private Camera mActiveCamera;

        private float mCurrentVirtualScale = 1f;

        private Coroutine mRenderingCoroutine;

        /// <summary>
        /// Voxels in use, keyed by tile id; the root is key 0.
        /// </summary>
        private readonly Dictionary<int, ContentTile> mContentTiles = new Dictionary<int, ContentTile>();

        private readonly VoxelPool mVoxelPool = new VoxelPool();

        private readonly List<MeshConstructionRequest> mMeshBuildingRequests = new List<MeshConstructionRequest>();

        private readonly WaitForSeconds mVoxelCheckWait = new WaitForSeconds(0.2f);

        internal void Initialize(Transform areaTargetTransform, Transform parent, PCTile rootTile, bool occlusion)
        {
            RootGameObject = parent.gameObject;
            mAreaTargetTransform = areaTargetTransform;
            mRootTransform = parent;
            OcclusionIsOn = occlusion;
            mInitialized = true;
            // Ids start at 0, so depth-first numbering gives the root id 0, matching its key
            // below.
            int id = 0;
            mVoxelPool.Get(out VoxelGameObject voxelGameObject);
            // The root voxel is made here rather than through AddTileVoxel. The tiles are numbered
            // and placed before its Init, which reads depth, bounds and position from the tile.
            RootVoxel = CreateVoxel(voxelGameObject.gameObject);
            voxelGameObject.gameObject.name = "root";
            voxelGameObject.gameObject.transform.SetParent(parent);
            InitTiles(rootTile, 0, Vector3.zero, ref id);
            RootVoxel.Init(this, parent, rootTile, voxelGameObject);
            mContentTiles.Add(0, new ContentTile
            {
                tile = rootTile,
                voxelGameObject = voxelGameObject,
                voxel = RootVoxel
            });
            mCurrentVirtualScale = VuforiaConfiguration.Instance.Vuforia.VirtualSceneScaleFactor;
            VuforiaConfiguration.GenericVuforiaConfiguration.VirtualSceneScaleFactorUpdated += OnVirtualSceneScaleUpdated;
        }

        private void OnVirtualSceneScaleUpdated(float currentValue, float newValue)
        {
            mCurrentVirtualScale = newValue;
        }

        /// <summary>
        /// Numbers tiles depth-first and stores each tile's depth, root-relative center and bounds.
        /// Centers add up along the path: a parent at (1,0,0) with a child local center of (0,2,0)
        /// puts the child at (1,2,0), and the child's bounds are offset by that center.
        /// </summary>
        private void InitTiles(PCTile tile, int depth, Vector3 parentCenter, ref int id)
        {
            if (tile == null)
            {
                return;
            }

            tile.id = id++;
            tile.depth = depth;
            Vector3 localCenter = TileSetUtil.GetLocalCenter(tile);
            Vector3 center = parentCenter + localCenter;
            tile.relativeToRootPosition = center;
            Bounds bounds = TileSetUtil.GetBounds(tile);
            tile.visibilityBounds = new Bounds(center + bounds.center, bounds.size);
            if (tile.children == null)
            {
                return;
            }

            foreach (PCTile child in tile.children)
            {
                InitTiles(child, depth + 1, center, ref id);
            }
        }

        private IEnumerator UpdateVisibleTiles()
        {
            Plane[] frustumPlanes = new Plane[6];
            // Runs until the root tile is gone, waiting a frame at a time while there is no
            // camera.
            while (RootVoxel.Tile != null)
            {
                if (mActiveCamera == null)
                {
                    yield return null;
                    continue;
                }

                CalculateFrustumPlanes(frustumPlanes);
                RemoveNonVisibleVoxels();
                if (mContentTiles.Count >= MAX_VOXELS)
                {
                    yield return null;
                    continue;
                }

                SearchForVisibleVoxelsAndCreateContentTiles(RootVoxel.Tile, frustumPlanes);
                UpdateMeshConstructions();
                yield return mVoxelCheckWait;
            }
        }

        /// <summary>
        /// The plane matrix includes this object's transform, so the planes lie in its local space,
        /// the space in which the tile bounds are tested.
        /// </summary>
        private void CalculateFrustumPlanes(Plane[] frustumPlanes)
        {
            Matrix4x4 projectionMatrix = mActiveCamera.projectionMatrix;
            Matrix4x4 worldToCameraMatrix = mActiveCamera.worldToCameraMatrix;
            Matrix4x4 localToWorldMatrix = base.transform.localToWorldMatrix;
            Matrix4x4 m = worldToCameraMatrix * localToWorldMatrix;
            GeometryUtility.CalculateFrustumPlanes(projectionMatrix * m, frustumPlanes);
        }

        /// <summary>
        /// Each unloaded voxel gets a load call while the shared counter is below its limit. Every
        /// other voxel is shown unless all its children are loaded, so a parent hides once its
        /// children can replace it.
        /// </summary>
        private void UpdateMeshConstructions()
        {
            foreach (ContentTile contentTile in mContentTiles.Values)
            {
                if (!contentTile.voxel.IsLoaded && RunningCoroutines < CoroutineLimit)
                {
                    Interlocked.Increment(ref RunningCoroutines);
                    contentTile.voxel.LoadVoxelMeshes(OnVoxelMeshesLoaded);
                }
                else
                {
                    bool show = !AllChildrenReady(contentTile);
                    contentTile.voxel.ShowMesh(show);
                }
            }
        }

        private void OnVoxelMeshesLoaded()
        {
            if (RunningCoroutines > 0)
            {
                Interlocked.Decrement(ref RunningCoroutines);
            }
        }

        /// <summary>
        /// Adds voxels for every visible tile and also for its direct children, so children can
        /// load before the parent is hidden.
        /// </summary>
        private void SearchForVisibleVoxelsAndCreateContentTiles(PCTile tile, Plane[] frustumPlanes)
        {
            List<PCTile> tiles = new List<PCTile>();
            tiles.Capacity = 500;
            GetVisibleTiles(tile, frustumPlanes, VISIBILITY_RANGE, tiles);
            foreach (PCTile visibleTile in tiles)
            {
                AddTileVoxel(visibleTile);
                if (visibleTile.children != null)
                {
                    foreach (PCTile child in visibleTile.children)
                    {
                        AddTileVoxel(child);
                    }
                }
            }
        }

        private void RemoveNonVisibleVoxels()
        {
            List<int> removedIds = new List<int>();
            foreach (KeyValuePair<int, ContentTile> entry in mContentTiles)
            {
                // Tiles at depth 2 or more that are beyond the long range lose their children's
                // voxels but keep their own. Ids are collected first because the dictionary cannot
                // change while it is being enumerated.
                if (!mContentTiles.ContainsKey(entry.Key) || entry.Value.voxel.Depth < 2 || IsTileInDistanceRange(entry.Value.tile, VISIBILITY_RANGE_LONG * mCurrentVirtualScale) || entry.Value.tile.children == null)
                {
                    continue;
                }

                foreach (PCTile child in entry.Value.tile.children)
                {
                    removedIds.Add(child.id);
                }
            }

            foreach (int id in removedIds)
            {
                RemoveTileVoxel(id);
            }
        }

        private bool IsTileVisible(PCTile tile, Plane[] frustumPlanes, float scaleFactor)
        {
            // The distance test runs before the frustum test; a tile out of range counts as
            // invisible whatever the frustum says.
            if (IsTileInDistanceRange(tile, scaleFactor * mCurrentVirtualScale))
            {
                return GeometryUtility.TestPlanesAABB(frustumPlanes, tile.visibilityBounds);
            }

            return false;
        }

        private void RemoveTileVoxel(int tileID)
        {
            if (mContentTiles.TryGetValue(tileID, out var contentTile))
            {
                mContentTiles.Remove(tileID);
                mVoxelPool.Return(contentTile);
            }
        }

        private void AddTileVoxel(PCTile tile)
        {
            if (tile != null && !mContentTiles.ContainsKey(tile.id))
            {
                mVoxelPool.Get(out VoxelGameObject voxelGameObject);
                // A pooled object may already carry a voxel from earlier use, which is reused
                // instead of adding a second component.
                Voxel voxel = voxelGameObject.gameObject.GetComponent<Voxel>();
                if (voxel == null)
                {
                    voxel = CreateVoxel(voxelGameObject.gameObject);
                }

                voxelGameObject.gameObject.name = "Voxel_" + tile.id;
                voxel.Init(this, mRootTransform, tile, voxelGameObject);
                mContentTiles[tile.id] = new ContentTile
                {
                    voxelGameObject = voxelGameObject,
                    voxel = voxel,
                    tile = tile
                };
            }
        }

        /// <summary>
        /// A tile without children is never ready, so its own mesh stays shown. With 8 children of
        /// which 7 are loaded, this returns false and the parent stays visible.
        /// </summary>
        private bool AllChildrenReady(ContentTile contentTile)
        {
            if (contentTile == null || contentTile.tile.children == null || contentTile.tile.children.Length == 0)
            {
                return false;
            }

            int readyChildren = 0;
            foreach (PCTile child in contentTile.tile.children)
            {
                if (mContentTiles.TryGetValue(child.id, out var childTile) && childTile.voxel.IsLoaded)
                {
                    readyChildren++;
                }
            }

            return readyChildren == contentTile.tile.children.Length;
        }

        /// <summary>
        /// The range is the distance-to-size ratio times the bounds diagonal times the scale factor
        /// passed in. For ratio 1.5, bounds size (2,2,1) with diagonal 3 and factor 1, the tile is
        /// in range while the camera is under 4.5 units from the tile center. That center is scaled
        /// by the scene scale and then moved to world space.
        /// </summary>
        private bool IsTileInDistanceRange(PCTile tile, float scaleFactor)
        {
            if (tile == null)
            {
                return false;
            }

            float range = GetDistanceSizeRatio() * tile.visibilityBounds.size.magnitude;
            Vector3 position = base.transform.TransformPoint(tile.visibilityBounds.center * mCurrentVirtualScale);
            return Vector3.Distance(mActiveCamera.transform.position, position) < range * scaleFactor;
        }

        private void GetVisibleTiles(PCTile tile, Plane[] frustumPlanes, float scaleFactor, List<PCTile> tiles)
        {
            // Descendants of a tile that fails the test are not checked.
            if (IsTileVisible(tile, frustumPlanes, scaleFactor))
            {
                tiles.Add(tile);
                if (tile.children != null)
                {
                    foreach (PCTile child in tile.children)
                    {
                        GetVisibleTiles(child, frustumPlanes, scaleFactor, tiles);
                    }
                }
            }
        }

        /// <summary>
        /// Hands out a new request while fewer than the cap are held; the voxel returns it through
        /// DeQueueRequest.
        /// </summary>
        internal bool TryRequestLoading(out MeshConstructionRequest request)
        {
            request = null;
            if (mMeshBuildingRequests.Count >= MAXIMUM_REQUEST_COUNT)
            {
                return false;
            }

            request = new MeshConstructionRequest();
            mMeshBuildingRequests.Add(request);
            return true;
        }

        /// <summary>
        /// Removes the first request with the same id; an unknown request changes nothing.
        /// </summary>
        internal void DeQueueRequest(MeshConstructionRequest request)
        {
            for (int i = 0; i < mMeshBuildingRequests.Count; i++)
            {
                if (mMeshBuildingRequests[i].UniqueId == request.UniqueId)
                {
                    mMeshBuildingRequests.RemoveAt(i);
                    break;
                }
            }
        }

        protected abstract Voxel CreateVoxel(GameObject body);

        /// <summary>
        /// Base distance-to-size ratio; subclasses may return a larger one to keep tiles in range
        /// from farther away.
        /// </summary>
        protected virtual float GetDistanceSizeRatio()
        {
            return DISTANCE_SIZE_RATIO;
        }

        internal virtual Material GetMaterial(int level)
        {
            return ContentMaterial;
        }

        protected virtual void OnDestroy()
        {
            VuforiaConfiguration.GenericVuforiaConfiguration.VirtualSceneScaleFactorUpdated -= OnVirtualSceneScaleUpdated;
        }

        /// <summary>
        /// Keeps the root on the area target's pose each frame. Without a root this component is
        /// removed, and without an area target the whole object is removed.
        /// </summary>
        protected virtual void Update()
        {
            if (!mInitialized)
            {
                return;
            }

            if (mAreaTargetTransform)
            {
                if (mRootTransform == null)
                {
                    UnityEngine.Object.DestroyImmediate(this);
                    return;
                }

                mRootTransform.position = mAreaTargetTransform.position;
                mRootTransform.rotation = mAreaTargetTransform.rotation;
            }
            else
            {
                UnityEngine.Object.DestroyImmediate(base.gameObject);
            }
        }

        protected virtual void OnRenderObject()
        {
            // In the editor outside play mode the scene view camera is used, keeping the previous
            // one when none is found; otherwise the camera on the VuforiaBehaviour instance is
            // used.
            if (Application.isEditor && !Application.isPlaying)
            {
                Camera currentSceneCamera = PlayModeEditorUtility.Instance.GetCurrentSceneCamera();
                mActiveCamera = ((currentSceneCamera != null) ? currentSceneCamera : mActiveCamera);
            }
            else if (VuforiaBehaviour.Instance != null)
            {
                mActiveCamera = VuforiaBehaviour.Instance.GetComponent<Camera>();
            }
        }

        internal void StartRendering()
        {
            // Has no effect while the loop is already running; re-enables the voxel objects that
            // StopRendering disabled.
            if (mRenderingCoroutine == null)
            {
                foreach (KeyValuePair<int, ContentTile> entry in mContentTiles)
                {
                    ContentTile contentTile = entry.Value;
                    if (contentTile != null && contentTile.voxelGameObject != null)
                    {
                        contentTile.voxelGameObject.gameObject.SetActive(true);
                    }
                }

                mRenderingCoroutine = StartCoroutine(UpdateVisibleTiles());
            }
        }

        internal void StopRendering()
        {
            // Stops the loop and deactivates the voxel objects without unloading them.
            if (mRenderingCoroutine != null)
            {
                StopCoroutine(mRenderingCoroutine);
                mRenderingCoroutine = null;
                foreach (KeyValuePair<int, ContentTile> entry in mContentTiles)
                {
                    ContentTile contentTile = entry.Value;
                    if (contentTile != null && contentTile.voxelGameObject != null)
                    {
                        contentTile.voxelGameObject.gameObject.SetActive(false);
                    }
                }
            }
        }
    }
}
