/*
 * Implements IARFoundationFacade with fixed answers, so callers need not check whether AR
 * Foundation is present. Queries return false, null or empty lists. Each request logs the same
 * warning and returns its failure value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Vuforia.ARFoundation;
using Vuforia.Internal.Utility;

namespace Vuforia.Internal.ARFoundation
{
    /// <summary>
    /// The facade while no AR Foundation implementation is loaded: no scene is an AR Foundation
    /// scene and nothing is supported. Queries answer so; requests fail with a warning.
    /// </summary>
    internal class NullARFoundationFacade : IARFoundationFacade
    {
        const string NOT_AVAILABLE = "AR Foundation is not available: no AR Foundation implementation is loaded.";

        // Never raised: there is no AR Foundation session to report images, poses or anchors.
        public event Action<ARFoundationImage> ARFoundationImageEvent;
        public event Action<Transform, long> ARFoundationPoseEvent;
        public event Action<List<Tuple<string, Transform>>, List<Tuple<string, Transform>>> AnchorsChangedEvent;

        /// <summary>
        /// False, in line with the anchor methods below, which only warn.
        /// </summary>
        public bool IsAnchorSupported => false;

        public bool IsARFoundationScene()
        {
            return false;
        }

        public bool IsARFoundationReady()
        {
            return false;
        }

        public Transform GetCameraTransform()
        {
            // Callers that need a camera transform get none here.
            return null;
        }

        public List<DriverCameraMode> GetProfiles()
        {
            // A new empty list on every call, so a caller may change it without affecting later
            // calls.
            return new List<DriverCameraMode>();
        }

        public IEnumerator CheckAvailability()
        {
            // As an iterator this logs only when the coroutine is first advanced, not when the
            // method is called, and it then ends at once.
            Log.Warning(NOT_AVAILABLE);
            yield break;
        }

        public void Init()
        {
            Log.Warning(NOT_AVAILABLE);
        }

        public void Deinit()
        {
            Log.Warning(NOT_AVAILABLE);
        }

        public IEnumerator WaitForCameraReady()
        {
            Log.Warning(NOT_AVAILABLE);
            yield break;
        }

        public bool SelectProfile(DriverCameraMode profile)
        {
            Log.Warning(NOT_AVAILABLE);
            return false;
        }

        public string AddAnchor(Pose pose)
        {
            Log.Warning(NOT_AVAILABLE);
            // No anchor id is made, so the caller gets null.
            return null;
        }

        public bool RemoveAnchor(string uuid)
        {
            Log.Warning(NOT_AVAILABLE);
            return false;
        }

        public void ClearAnchors()
        {
            Log.Warning(NOT_AVAILABLE);
        }

        public bool HitTest(Vector2 screenPoint, out List<Pose> hitPoses)
        {
            Log.Warning(NOT_AVAILABLE);
            // An empty list rather than null, so callers can iterate hitPoses even when false is
            // returned.
            hitPoses = new List<Pose>();
            return false;
        }
    }
}
