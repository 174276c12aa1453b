using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using Vuforia.ARFoundation;
using Vuforia.Internal.VuforiaDriver;

namespace Vuforia.Internal.ARFoundation
{
    /// <summary>
    /// Makes the anchors the engine creates through the Unity driver AR Foundation anchors, and
    /// reports their poses back to the driver. The driver knows an anchor by an id given here; AR
    /// Foundation by its own uuid.
    /// </summary>
    internal class ARFoundationAnchorManager
    {
        /// <summary>
        /// The manager the native callbacks reach, which must be static methods.
        /// </summary>
        static ARFoundationAnchorManager sActiveManager;

        /// <summary>
        /// Held here so the collector keeps the delegates while native code may call them.
        /// </summary>
        static readonly CreateAnchorMethod sCreateAnchor = OnCreateAnchor;
        static readonly RemoveAnchorMethod sRemoveAnchor = OnRemoveAnchor;

        readonly IARFoundationFacade mFacade;
        readonly Dictionary<int, string> mUuids = new Dictionary<int, string>();
        readonly Dictionary<string, int> mIds = new Dictionary<string, int>();

        ARFoundationPoseProvider mPoseProvider;
        int mNextId;

        public ARFoundationAnchorManager(IARFoundationFacade facade)
        {
            mFacade = facade;
        }

        internal void Start(ARFoundationPoseProvider poseProvider)
        {
            mPoseProvider = poseProvider;
            sActiveManager = this;
            UnityDriver.Instance.SetCreateAnchorMethod(sCreateAnchor);
            UnityDriver.Instance.SetRemoveAnchorMethod(sRemoveAnchor);
            mFacade.AnchorsChangedEvent += OnAnchorsChanged;
        }

        /// <summary>
        /// Removes every anchor this manager created.
        /// </summary>
        internal void Stop()
        {
            if (sActiveManager != this)
            {
                return;
            }

            mFacade.AnchorsChangedEvent -= OnAnchorsChanged;
            mFacade.ClearAnchors();
            mUuids.Clear();
            mIds.Clear();
            sActiveManager = null;
        }

        [MonoPInvokeCallback(typeof(CreateAnchorMethod))]
        static int OnCreateAnchor(IntPtr anchorPose)
        {
            return sActiveManager?.CreateAnchor(Marshal.PtrToStructure<DevicePose>(anchorPose)) ?? -1;
        }

        [MonoPInvokeCallback(typeof(RemoveAnchorMethod))]
        static bool OnRemoveAnchor(int anchorId)
        {
            return sActiveManager != null && sActiveManager.RemoveAnchor(anchorId);
        }

        int CreateAnchor(DevicePose devicePose)
        {
            var uuid = mFacade.AddAnchor(ToUnityPose(devicePose));
            if (string.IsNullOrEmpty(uuid))
            {
                return -1;
            }

            var id = mNextId++;
            mUuids[id] = uuid;
            mIds[uuid] = id;
            return id;
        }

        bool RemoveAnchor(int anchorId)
        {
            if (!mUuids.TryGetValue(anchorId, out var uuid))
            {
                return false;
            }

            mUuids.Remove(anchorId);
            mIds.Remove(uuid);
            return mFacade.RemoveAnchor(uuid);
        }

        /// <summary>
        /// The facade reports the anchors that moved and the anchors that went away.
        /// </summary>
        void OnAnchorsChanged(List<Tuple<string, Transform>> updated, List<Tuple<string, Transform>> removed)
        {
            PostAnchors(updated, AnchorStatus.UPDATED);
            PostAnchors(removed, AnchorStatus.REMOVED);
            removed?.ForEach(anchor =>
            {
                if (mIds.TryGetValue(anchor.Item1, out var id))
                {
                    mIds.Remove(anchor.Item1);
                    mUuids.Remove(id);
                }
            });
        }

        void PostAnchors(List<Tuple<string, Transform>> anchors, AnchorStatus status)
        {
            var known = new List<AnchorData>();
            anchors?.ForEach(anchor =>
            {
                if (mIds.TryGetValue(anchor.Item1, out var id))
                {
                    known.Add(new AnchorData
                    {
                        Id = id,
                        Pose = new DevicePose(anchor.Item2, mPoseProvider.LatestTimestamp, Matrix4x4.identity)
                    });
                }
            });

            if (known.Count == 0)
            {
                return;
            }

            var size = Marshal.SizeOf(typeof(AnchorData));
            var pAnchors = Marshal.AllocHGlobal(size * known.Count);
            try
            {
                for (var i = 0; i < known.Count; i++)
                {
                    Marshal.StructureToPtr(known[i], pAnchors + i * size, false);
                }

                UnityDriver.Instance.UpdateAnchors(pAnchors, known.Count, status);
            }
            finally
            {
                Marshal.FreeHGlobal(pAnchors);
            }
        }

        /// <summary>
        /// Undoes DevicePose.Update: rebuilds the world-to-anchor matrix from the driver's axes and
        /// inverts it.
        /// </summary>
        static Pose ToUnityPose(DevicePose devicePose)
        {
            var r = devicePose.RotationData;
            var t = devicePose.TranslationData;
            var worldToAnchor = new Matrix4x4(
                new Vector4(r[0], -r[3], r[6], 0f),
                new Vector4(r[1], -r[4], r[7], 0f),
                new Vector4(-r[2], r[5], -r[8], 0f),
                new Vector4(t[0], -t[1], t[2], 1f));
            var anchorToWorld = worldToAnchor.inverse;
            return new Pose(anchorToWorld.GetColumn(3), anchorToWorld.rotation);
        }
    }
}
