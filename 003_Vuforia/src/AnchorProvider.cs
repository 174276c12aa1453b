/*
 * Implements IAnchorProvider by passing each call straight to the AnchorObserver given at
 * construction: creating mid-air anchors, creating hit-test anchors and destroying all anchors,
 * with no checks or state of its own.
 */
using UnityEngine;
using Vuforia.Internal.Observers;

namespace Vuforia
{
    internal class AnchorProvider : IAnchorProvider
    {
        readonly AnchorObserver mAnchorObserver;

        public AnchorProvider(AnchorObserver anchorObserver)
        {
            mAnchorObserver = anchorObserver;
        }

        public AnchorInstance CreateMidAirAnchor(string name, Vector3 position, Quaternion rotation)
        {
            return mAnchorObserver.CreateMidAirAnchor(name, position, rotation);
        }

        public AnchorInstance CreateHitTestAnchor(string name, HitTestResult hitTestResult)
        {
            return mAnchorObserver.CreateHitTestAnchor(name, hitTestResult);
        }

        public void DestroyAllAnchors()
        {
            mAnchorObserver.DestroyAllAnchors();
        }
    }
}
