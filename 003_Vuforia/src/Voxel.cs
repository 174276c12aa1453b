/*
 * Base component for one tile of a voxel tree, moving its content from unloaded through
 * native-loaded and mesh-assembling to loaded. A file task runs on a thread-pool thread and its
 * result is posted back through the captured synchronization context. A later load call then
 * builds the mesh in a coroutine once the tree grants a build request. The callback given to
 * LoadVoxelMeshes runs at once when there is nothing to do; otherwise it is held until loading or
 * building finishes or is refused.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography;
using System.Threading;
using System.Xml.Serialization;
using Vuforia;
using Vuforia.Internal.Utility;
using Vuforia.Utility;
using Vuforia.Utility.ExtensionMethods;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace Vuforia
{
    [ExecuteInEditMode]
    internal abstract class Voxel : MonoBehaviour
    {
        internal delegate void MeshBuildCallback(Mesh mesh);

        [SerializeField]
        protected Collider mCollider;

        protected bool mMeshRendererCanBeVisible = true;

        protected MeshFilter mMeshFilter;

        internal int Depth;

        internal PCTile Tile;

        protected VoxelTree mTreeBehaviour;

        protected MeshRenderer mMeshRenderer;

        private Mesh mContentMesh;

        private Bounds mVoxelBounds;

        private FileIOTask mLoadingTask;

        private Coroutine mMeshConstruction;

        private MeshConstructionRequest mRequest;

        private MeshState mCurrentState;

        private Action mOnLoadingDone;

        /// <summary>
        /// True at or past the tree's depth limit: depth 5 with a limit of 5 is a max-depth leaf.
        /// </summary>
        internal bool IsMaxDepthLeafNode => Depth >= mTreeBehaviour.MaxDepth;

        /// <summary>
        /// Tiles without content count as loaded, as do hidden built meshes, so both count as ready
        /// children for the tree.
        /// </summary>
        internal bool IsLoaded
        {
            get
            {
                if (mCurrentState != MeshState.LOADED && mCurrentState != MeshState.DEACTIVATED)
                {
                    return mCurrentState == MeshState.NO_CONTENT;
                }

                return true;
            }
        }

        /// <summary>
        /// False while a build request is held or a load or build is under way, so repeated load
        /// calls do not start a second one.
        /// </summary>
        private bool ShouldLoad
        {
            get
            {
                if (mRequest == null)
                {
                    if (mCurrentState != MeshState.NATIVE_LOADED)
                    {
                        return mCurrentState == MeshState.UNLOADED;
                    }

                    return true;
                }

                return false;
            }
        }

        protected abstract FileIOTask CreateLoadTask();

        /// <summary>
        /// Takes depth, bounds and position from the tile, so the tree must have numbered and
        /// placed the tiles first. The renderer and filter come from the pooled object, and the
        /// material for this depth comes from the tree.
        /// </summary>
        internal void Init(VoxelTree pcBehaviour, Transform parent, PCTile tile, VoxelGameObject voxelGameObject)
        {
            mTreeBehaviour = pcBehaviour;
            Tile = tile;
            Depth = Tile.depth;
            mVoxelBounds = Tile.visibilityBounds;
            if (Tile.content == null)
            {
                mCurrentState = MeshState.NO_CONTENT;
            }

            Transform transform = base.gameObject.transform;
            transform.SetParent(parent, worldPositionStays: false);
            transform.localPosition = Tile.relativeToRootPosition;
            transform.localRotation = Quaternion.identity;
            mMeshRenderer = voxelGameObject.renderer;
            mMeshRenderer.sharedMaterial = pcBehaviour.GetMaterial(Depth);
            mMeshFilter = voxelGameObject.meshFilter;
            base.gameObject.layer = base.transform.parent.gameObject.layer;
            base.gameObject.hideFlags = HideFlags.HideAndDontSave;
        }

        internal void LoadVoxelMeshes(Action onLoadingDone)
        {
            // With nothing to do, the callback still runs, so a caller waiting on it is not left
            // pending.
            if (Tile == null || IsLoaded || !ShouldLoad)
            {
                onLoadingDone?.Invoke();
                return;
            }

            mOnLoadingDone = onLoadingDone;
            // File data already in memory goes straight to mesh building; an unloaded voxel starts
            // the file load first.
            if (mCurrentState == MeshState.NATIVE_LOADED)
            {
                TryAssemblingMesh();
            }
            else
            {
                StartLoadingContent();
            }
        }

        private void TryAssemblingMesh()
        {
            if (mRequest != null)
            {
                Debug.LogError("Voxel loading already in progress.");
                return;
            }

            // The tree caps concurrent build requests; when refused, the state stays as it is, the
            // callback fires, and the voxel retries on a later loading call.
            if (!mTreeBehaviour.TryRequestLoading(out mRequest))
            {
                InvokeOnLoadingDoneEvent();
                return;
            }

            mCurrentState = MeshState.MESH_ASSEMBLING;
            mMeshConstruction = StartCoroutine(BuildContentMesh(OnMeshBuildingCompleted));
        }

        private void OnMeshBuildingCompleted(Mesh mesh)
        {
            // A null mesh leaves the state unchanged, but the request is released and the callback
            // runs either way.
            if (mesh != null)
            {
                mContentMesh = mesh;
                mMeshFilter.sharedMesh = mesh;
                mCurrentState = MeshState.LOADED;
                mMeshConstruction = null;
            }

            CompleteMeshBuildingRequest();
            InvokeOnLoadingDoneEvent();
        }

        private void StartLoadingContent()
        {
            // Setting the state first makes ShouldLoad false while the file task runs.
            mCurrentState = MeshState.NATIVE_LOADING;
            FileIOTask task = mLoadingTask = CreateLoadTask();
            // Captured here on the calling thread, so the completion posts back through it rather
            // than touching Unity objects from the worker thread.
            SynchronizationContext mainThread = SynchronizationContext.Current;
            // The result is handed to the main thread; a load cancelled meanwhile is dropped.
            mLoadingTask.OnTaskCompletedEvent += loadedData => mainThread.Post(_ =>
            {
                if (mLoadingTask == task)
                {
                    OnContentLoaded(loadedData);
                }
            }, null);
            // The task runs on a thread-pool thread with the tree's zip handle.
            ThreadPool.QueueUserWorkItem(ProcessLoadingTask, mLoadingTask);
        }

        internal virtual void UnloadContent()
        {
            // Only an in-flight file load is cancelled; clearing the field also makes an already
            // posted completion find a different task and drop its result.
            if (mCurrentState == MeshState.NATIVE_LOADING)
            {
                mLoadingTask?.Cancel();
                mLoadingTask = null;
            }

            // The state returns to unloaded, so the next load call starts a fresh file load.
            mCurrentState = MeshState.UNLOADED;
            DestroyMeshes();
        }

        private void DestroyMeshes()
        {
            if (mContentMesh)
            {
                DestroyMesh(mContentMesh);
                mContentMesh = null;
            }

            if (mCollider)
            {
                DestroyMesh(mCollider);
                mCollider = null;
            }
        }

        private void ProcessLoadingTask(object state)
        {
            (state as FileIOTask)?.Execute(mTreeBehaviour.zipHandle);
        }

        /// <summary>
        /// Called on the main thread once the file is loaded. The state becomes native-loaded, and
        /// the next load call assembles the mesh.
        /// </summary>
        protected virtual void OnContentLoaded(object loadedData)
        {
            mCurrentState = MeshState.NATIVE_LOADED;
            mLoadingTask = null;
            InvokeOnLoadingDoneEvent();
        }

        /// <summary>
        /// The default build makes an empty mesh with the voxel's bounds and reports it at once;
        /// subclasses override it to fill in geometry over several frames.
        /// </summary>
        protected virtual IEnumerator BuildContentMesh(MeshBuildCallback meshBuildCallback)
        {
            Mesh mesh = new Mesh
            {
                bounds = mVoxelBounds
            };
            meshBuildCallback?.Invoke(mesh);
            yield break;
        }

        internal void ShowMesh(bool show)
        {
            // Only built meshes react: hiding one moves it to deactivated and showing it moves it
            // back, and both states still count as loaded.
            if (mMeshRendererCanBeVisible && (mCurrentState == MeshState.LOADED || mCurrentState == MeshState.DEACTIVATED))
            {
                mMeshRenderer.enabled = show;
                if (mCollider != null)
                {
                    mCollider.enabled = show;
                }

                if (!show && mCurrentState == MeshState.LOADED)
                {
                    mCurrentState = MeshState.DEACTIVATED;
                }
                else if (show && mCurrentState == MeshState.DEACTIVATED)
                {
                    mCurrentState = MeshState.LOADED;
                }
            }
        }

        internal void Clear()
        {
            // The callback runs first so anything waiting on this voxel is released. The build
            // request is returned before the coroutine is stopped, because a stopped coroutine
            // never reports back.
            InvokeOnLoadingDoneEvent();
            if (mRequest != null)
            {
                CompleteMeshBuildingRequest();
            }

            if (mMeshConstruction != null)
            {
                StopCoroutine(mMeshConstruction);
                mMeshConstruction = null;
            }

            UnloadContent();
        }

        private void InvokeOnLoadingDoneEvent()
        {
            mOnLoadingDone?.InvokeWithExceptionHandling();
            // Cleared after running, so one stored callback fires at most once.
            mOnLoadingDone = null;
        }

        private void CompleteMeshBuildingRequest()
        {
            if (mRequest == null)
            {
                Log.Error("Voxel dequeuing request has failed!");
                return;
            }

            mTreeBehaviour.DeQueueRequest(mRequest);
            mRequest = null;
        }

        /// <summary>
        /// Object.Destroy cannot be used in edit mode, so outside play mode DestroyImmediate
        /// removes the object at once.
        /// </summary>
        private void DestroyMesh(UnityEngine.Object mesh)
        {
            if (PCRuntimeUtility.IsEditor())
            {
                UnityEngine.Object.DestroyImmediate(mesh);
            }
            else
            {
                UnityEngine.Object.Destroy(mesh);
            }
        }
    }
}
