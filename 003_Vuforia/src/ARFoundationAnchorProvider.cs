/*
 * Implements IAnchorProvider by passing every call to the AnchorObserver given at construction.
 * Hit-test anchors become mid-air anchors placed at the hit result's position and rotation.
 */
using UnityEngine;
using Vuforia.Internal.Observers;

namespace Vuforia
{
    internal class ARFoundationAnchorProvider : IAnchorProvider
    {
        private readonly AnchorObserver mAnchorObserver;

        public ARFoundationAnchorProvider(AnchorObserver anchorObserver)
        {
            mAnchorObserver = anchorObserver;
        }
        
        public AnchorInstance CreateMidAirAnchor(string name, Vector3 position, Quaternion rotation)
        {
            return mAnchorObserver.CreateMidAirAnchor(name, position, rotation);
        }

        public AnchorInstance CreateHitTestAnchor(string name, HitTestResult hitTestResult)
        {
            // Only the hit result's position and rotation are passed on; the rest of the hit
            // result is not used.
            return mAnchorObserver.CreateMidAirAnchor(name, hitTestResult.Position, hitTestResult.Rotation);
        }
        
        public void DestroyAllAnchors()
        {
            mAnchorObserver.DestroyAllAnchors();
        }
    }
}
