/*
 * Wraps a native anchor observer. Create converts the managed config into its sequential Internal
 * layout, asks the engine for a native observer and wraps the returned handle. Every later call
 * passes that handle (mNativeHandle from the base class) straight to the native library. Anchors
 * are known only by integer ids: the creation methods give null when the native call fails, and
 * the destroy methods report success as a bool. Native lists used to read ids or hit results are
 * made per call, and each is disposed here unless it is handed back to the caller.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Vuforia
{
#region structures
    /// <summary>
    /// Managed side of the creation settings; by default there is no device pose observer and the
    /// observer starts active.
    /// </summary>
    internal class VuAnchorObserverConfig
    {
        public IVuObserver devicePoseObserver = null;
        public VuBool activate = VuBool.TRUE;

        /// <summary>
        /// Layout passed as const VuAnchorObserverConfig* to vuEngineCreateAnchorObserver.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct Internal
        {
            public IntPtr devicePoseObserver;
            public VuBool activate;

            public static Internal Create(VuAnchorObserverConfig config)
            {
                // A null observer becomes IntPtr.Zero; any other observer type throws.
                return new Internal
                {
                    devicePoseObserver = ((VuDevicePoseObserver)config.devicePoseObserver)?.NativeHandle ?? IntPtr.Zero,
                    activate = config.activate
                };
            }
        }
    }
#endregion // structures

    internal class VuAnchorObserver : VuObserver, IVuAnchorObserver
    {
#region public_methods
        /// <summary>
        /// Read anew on each access.
        /// </summary>
        public IList<int> AnchorIds
        {
            get
            {
                // The native list is filled and then copied element by element, so the returned
                // List stays valid after the using block destroys the native list. An observer
                // with no anchors yields an empty list, not null.
                using (var list = new VuAnchorList())
                {
                    if (vuAnchorObserverGetAnchors(mNativeHandle, list.NativeHandle) == VuResult.FAILED)
                        throw new Exception("Failed to retrieve anchors");

                    var anchorIds = new List<int>();
                    // Size is read once before the loop and indexes run from 0 to size - 1; for
                    // example, size 3 reads list[0], list[1] and list[2].
                    int size = list.Size;
                    for (int i = 0; i < size; ++i)
                    {
                        anchorIds.Add(list[i]);
                    }

                    return anchorIds;
                }
            }
        }

        internal static VuAnchorObserver Create(VuEngine engine, VuAnchorObserverConfig config, out VuAnchorCreationError error)
        {
            var nativeConfig = VuAnchorObserverConfig.Internal.Create(config);
            // nativeConfig is passed by ref only for the length of the call. On failure the out
            // error keeps the code the engine wrote and the method returns null; on success it is
            // overwritten with NONE.
            if (vuEngineCreateAnchorObserver(engine.NativeHandle, out var nativeHandle, ref nativeConfig, out error) == VuResult.SUCCESS)
            {
                error = VuAnchorCreationError.NONE;
                return new VuAnchorObserver(engine, nativeHandle);
            }

            return null;
        }

        public int? CreateAnchor(VuAnchorCreationConfig config)
        {
            // The config struct is passed as it is, with no Internal conversion. A failed call
            // gives null, and the id written by the native side is ignored.
            if (vuAnchorObserverCreateAnchor(mNativeHandle, ref config, out int anchorId) == VuResult.SUCCESS)
                return anchorId;

            return null;
        }

        public int? CreateAnchorWithHitTest(VuAnchorCreationHitTestConfig config)
        {
            // Unlike CreateAnchor, this config must first be converted to its Internal layout
            // before it can cross to native code.
            var nativeConfig = VuAnchorCreationHitTestConfig.Internal.Create(config);
            if (vuAnchorObserverCreateAnchorWithHitTest(mNativeHandle, ref nativeConfig, out int anchorId) == VuResult.SUCCESS)
                return anchorId;

            return null;
        }

        public bool DestroyAnchor(int anchorId)
        {
            // Only the result code comes back, so the caller gets no error detail beyond false.
            return ConversionUtils.ToBool(vuAnchorObserverDestroyAnchor(mNativeHandle, anchorId));
        }

        public bool DestroyAnchors()
        {
            return ConversionUtils.ToBool(vuAnchorObserverDestroyAnchors(mNativeHandle));
        }

        /// <summary>
        /// The returned list owns the native results; an empty result gives null, as does a failed
        /// test.
        /// </summary>
        public IVuHitTestResults HitTest(VuHitTestConfig config)
        {
            var nativeConfig = VuHitTestConfig.Internal.Create(config);
            var list = new VuHitTestList();
            // The && short-circuits, so Size is read only after a successful test. A successful
            // test with zero hits still counts as no result.
            if (vuAnchorObserverHitTest(mNativeHandle, ref nativeConfig, list.NativeHandle) == VuResult.SUCCESS &&
                list.Size > 0)
            {
                return list;
            }

            // Reached on failure or on an empty list, so the native list is released here and the
            // caller gets null with nothing to dispose.
            list.Dispose();
            return null;
        }
#endregion // public_methods

        /// <summary>
        /// Private, so instances come only from Create, and only after the engine has produced a
        /// native handle.
        /// </summary>
        private VuAnchorObserver(VuEngine engine, IntPtr nativeHandle) : base(engine, nativeHandle)
        {
        }

#region PInvoke
        /// <summary>
        /// Every import here uses the Cdecl convention and returns a VuResult, which callers
        /// compare with SUCCESS or FAILED or hand to ConversionUtils.ToBool.
        /// </summary>
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuEngineCreateAnchorObserver(IntPtr engineHandle, out IntPtr observerHandle, [In] ref VuAnchorObserverConfig.Internal config, out VuAnchorCreationError errorCode);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuAnchorObserverGetAnchors(IntPtr observerHandle, IntPtr anchorListHandle);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuAnchorObserverCreateAnchor(IntPtr observerHandle, [In] ref VuAnchorCreationConfig config, out int anchorId);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuAnchorObserverCreateAnchorWithHitTest(IntPtr observerHandle, [In] ref VuAnchorCreationHitTestConfig.Internal config, out int anchorId);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuAnchorObserverDestroyAnchor(IntPtr observerHandle, int anchorId);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuAnchorObserverDestroyAnchors(IntPtr observerHandle);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuAnchorObserverHitTest(IntPtr observerHandle, [In] ref VuHitTestConfig.Internal config, IntPtr hitTestListHandle);
#endregion // PInvoke
    }
}
