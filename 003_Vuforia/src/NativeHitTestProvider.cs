/*
 * Implements IHitTestProvider by passing each hit test straight to the AnchorObserver given at
 * construction, with the hint and default height unchanged. Dispose does nothing and leaves the
 * observer untouched.
 */
using System;
using UnityEngine;
using Vuforia.Internal.Observers;

namespace Vuforia
{
    internal class NativeHitTestProvider : IHitTestProvider, IDisposable
    {
        readonly AnchorObserver mAnchorObserver;

        public NativeHitTestProvider(AnchorObserver anchorObserver)
        {
            mAnchorObserver = anchorObserver;
        }

        public void Dispose()
        {
        }

        public HitTestResult HitTest(
            IVuCameraFrame cameraFrame, Vector2 imageSpacePos,
            VuHitTestHint hint, float defaultHeight)
        {
            return mAnchorObserver.HitTest(cameraFrame, imageSpacePos, hint, defaultHeight);
        }
    }
}
