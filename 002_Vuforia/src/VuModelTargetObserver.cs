/*
 * Wraps a native model target observer for managed callers. The two config classes hold the
 * caller's settings and each turns them into a sequential Internal struct, which is passed by
 * reference to the native create call, where the marshaler converts the strings. The matching
 * Create overload returns an observer only when that call succeeds. After that, every property
 * reads from the native observer through mNativeHandle and every setter forwards straight to it,
 * so nothing is cached on the managed side. Guide views and states are read through short-lived
 * native lists that are copied into managed lists and then disposed.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Vuforia
{
#region structures
    /// <summary>
    /// Model target from a device database.
    /// </summary>
    internal class VuModelTargetConfig
    {
        /// <summary>
        /// The empty defaults mean an unchanged config still marshals as empty strings. A null here
        /// would instead reach the native call as a null pointer.
        /// </summary>
        public string databasePath = "";
        public string targetName = "";
        /// <summary>
        /// Stays VuBool.TRUE unless the caller changes it, and the value goes to the native call as
        /// is.
        /// </summary>
        public VuBool activate = VuBool.TRUE;

        /// <summary>
        /// Layout passed as const VuModelTargetConfig* to vuEngineCreateModelTargetObserver.
        /// The strings are ANSI copies valid only during the call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct Internal
        {
            /// <summary>
            /// Field order and types must stay as they are, because the native side reads this
            /// struct by position: two string pointers followed by the VuBool.
            /// </summary>
            [MarshalAs(UnmanagedType.LPStr)]
            public string databasePath;
            [MarshalAs(UnmanagedType.LPStr)]
            public string targetName;
            public VuBool activate;

            /// <summary>
            /// Only copies references. The ANSI conversion happens later, when the struct is
            /// marshaled for vuEngineCreateModelTargetObserver.
            /// </summary>
            public static Internal Create(VuModelTargetConfig config)
            {
                return new Internal
                {
                    databasePath = config.databasePath,
                    targetName = config.targetName,
                    activate = config.activate
                };
            }
        }
    }

    /// <summary>
    /// Model target from database data in memory. Only the pointer is passed; the data
    /// must stay valid during the create call.
    /// </summary>
    internal class VuModelTargetBufferConfig
    {
        /// <summary>
        /// Stays IntPtr.Zero, with a size of 0, until the caller points it at the database bytes.
        /// For a managed array, that means pinning it for the whole create call, since the garbage
        /// collector could otherwise move it.
        /// </summary>
        public IntPtr buffer = IntPtr.Zero;
        /// <summary>
        /// Byte count of the data at buffer. Because it is an int, a buffer can be described only
        /// up to int.MaxValue bytes.
        /// </summary>
        public int bufferSize = 0;
        public string targetName = "";
        public VuBool activate = VuBool.TRUE;

        /// <summary>
        /// Layout passed as const VuModelTargetBufferConfig* to vuEngineCreateModelTargetObserverFromBufferConfig.
        /// The strings are ANSI copies valid only during the call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct Internal
        {
            /// <summary>
            /// Order must match the native struct: the data pointer, the size, the name pointer,
            /// then the flag.
            /// </summary>
            public IntPtr buffer;
            public int bufferSize;
            [MarshalAs(UnmanagedType.LPStr)]
            public string targetName;
            public VuBool activate;

            /// <summary>
            /// The buffer pointer is copied as a plain value; nothing is pinned, copied or freed
            /// here, so the memory stays owned by the caller.
            /// </summary>
            public static Internal Create(VuModelTargetBufferConfig config)
            {
                return new Internal
                {
                    buffer = config.buffer,
                    bufferSize = config.bufferSize,
                    targetName = config.targetName,
                    activate = config.activate
                };
            }
        }
    }
#endregion // structures

    /// <summary>
    /// Instances come only from the two static Create overloads, because the constructor is
    /// private. Each instance therefore holds a handle returned by a successful native create call.
    /// </summary>
    internal class VuModelTargetObserver : VuObserver, IVuModelTargetObserver
    {
#region public_methods
        /// <summary>
        /// Each access queries the native observer again.
        /// </summary>
        public string TargetUniqueID => ValueAccessUtils.GetStringValue(mNativeHandle, vuModelTargetObserverGetTargetUniqueId);

        /// <summary>
        /// Each getter hands its native function to ValueAccessUtils as a method group, together
        /// with mNativeHandle. No value is stored in this class.
        /// </summary>
        public string TargetName => ValueAccessUtils.GetStringValue(mNativeHandle, vuModelTargetObserverGetTargetName);

        /// <summary>
        /// TargetSize and BoundingBox return copies of the native structs, so editing the returned
        /// value does not change the observer.
        /// </summary>
        public VuVector3F TargetSize => ValueAccessUtils.GetStructValue<VuVector3F>(mNativeHandle, vuModelTargetObserverGetTargetSize);

        public VuAABB BoundingBox => ValueAccessUtils.GetStructValue<VuAABB>(mNativeHandle, vuModelTargetObserverGetAABB);

        /// <summary>
        /// The enum getters read the native out value straight into the managed enum type. That
        /// only works while the managed enums keep the native underlying size and values.
        /// </summary>
        public VuTrackingOptimization TrackingOptimization => ValueAccessUtils.GetEnumValue<VuTrackingOptimization>(mNativeHandle, vuModelTargetObserverGetTrackingOptimization);

        public string ActiveGuideViewName => ValueAccessUtils.GetStringValue(mNativeHandle, vuModelTargetObserverGetActiveGuideViewName);

        public string ActiveStateName => ValueAccessUtils.GetStringValue(mNativeHandle, vuModelTargetObserverGetActiveStateName);

        /// <summary>
        /// The native VuBool out value is turned into a managed bool by GetBoolValue.
        /// </summary>
        public bool IsAdvanced => ValueAccessUtils.GetBoolValue(mNativeHandle, vuModelTargetObserverIsAdvanced);

        public VuMotionHint MotionHint => ValueAccessUtils.GetEnumValue<VuMotionHint>(mNativeHandle, vuModelTargetObserverGetMotionHint);

        public VuModelTargetTrackingMode TrackingMode => ValueAccessUtils.GetEnumValue<VuModelTargetTrackingMode>(mNativeHandle, vuModelTargetObserverGetTrackingMode);

        /// <summary>
        /// The setters add no checks of their own. The argument goes to the native function
        /// unchanged, and its VuResult is turned into a bool by ConversionUtils.ToBool.
        /// </summary>
        public bool SetTargetScale(float scale)
        {
            return ConversionUtils.ToBool(vuModelTargetObserverSetTargetScale(mNativeHandle, scale));
        }

        public bool SetTrackingOptimization(VuTrackingOptimization optimization)
        {
            return ConversionUtils.ToBool(vuModelTargetObserverSetTrackingOptimization(mNativeHandle, optimization));
        }

        public bool SetMotionHint(VuMotionHint motionHint)
        {
            return ConversionUtils.ToBool(vuModelTargetObserverSetMotionHint(mNativeHandle, motionHint));
        }

        public bool SetTrackingMode(VuModelTargetTrackingMode trackingMode)
        {
            return ConversionUtils.ToBool(vuModelTargetObserverSetTrackingMode(mNativeHandle, trackingMode));
        }

        /// <summary>
        /// The guide views belong to the observer; the wrappers are built anew on each access.
        /// </summary>
        public IList<IVuGuideView> GuideViews
        {
            get
            {
                // The using block disposes the native list on every exit path, including the throw
                // below, so one list never outlives a single read.
                using (var list = new VuGuideViewList())
                {
                    // Only VuResult.FAILED counts as an error here; any other result goes on to
                    // read the list.
                    if (vuModelTargetObserverGetGuideViews(mNativeHandle, list.NativeHandle) == VuResult.FAILED)
                        throw new Exception("Failed to retrieve guide views");

                    var guideViews = new List<IVuGuideView>();
                    // Size is read once before the loop. With a size of 3, the indexer is called
                    // for 0, 1 and 2, and the results are copied into guideViews before the list
                    // is disposed.
                    int size = list.Size;
                    for (int i = 0; i < size; ++i)
                    {
                        guideViews.Add(list[i]);
                    }

                    return guideViews;
                }
            }
        }

        /// <summary>
        /// The states the model target can be in; their names are valid for SetActiveStateName.
        /// </summary>
        public IList<VuModelTargetStateInfo> States
        {
            get
            {
                // Same pattern as GuideViews, but each element becomes a VuModelTargetStateInfo
                // whose Name is copied into a managed string. The returned list therefore holds
                // plain values that do not depend on the disposed native list.
                using (var list = new VuModelTargetStateList())
                {
                    // Throwing here, rather than returning an empty list, lets callers tell a
                    // failed read apart from a target with no states, which gives an empty list.
                    if (vuModelTargetObserverGetAvailableStates(mNativeHandle, list.NativeHandle) == VuResult.FAILED)
                        throw new Exception("Failed to retrieve model target states");

                    var states = new List<VuModelTargetStateInfo>();
                    int size = list.Size;
                    for (int i = 0; i < size; ++i)
                    {
                        states.Add(list[i]);
                    }

                    return states;
                }
            }
        }

        /// <summary>
        /// The name is marshaled as a temporary ANSI string for this call only. A null name is
        /// passed as a null pointer.
        /// </summary>
        public bool SetActiveGuideViewName(string name)
        {
            return ConversionUtils.ToBool(vuModelTargetObserverSetActiveGuideViewName(mNativeHandle, name));
        }

        public bool SetActiveStateName(string name)
        {
            return ConversionUtils.ToBool(vuModelTargetObserverSetActiveStateName(mNativeHandle, name));
        }

        /// <summary>
        /// Forwards only the handle to vuModelTargetObserverReset, and the result is reported the
        /// same way as the setters' results.
        /// </summary>
        public bool Reset()
        {
            return ConversionUtils.ToBool(vuModelTargetObserverReset(mNativeHandle));
        }

        internal static VuModelTargetObserver Create(VuEngine engine, VuModelTargetConfig config, out VuModelTargetCreationError error)
        {
            // A local struct is needed because the native function takes the config by ref. The
            // config object itself is never passed to native code.
            var nativeConfig = VuModelTargetConfig.Internal.Create(config);
            // Only VuResult.SUCCESS produces a wrapper, which is a stricter test than the ==
            // FAILED checks in the list getters.
            if (vuEngineCreateModelTargetObserver(engine.NativeHandle, out var nativeHandle, ref nativeConfig, out error) == VuResult.SUCCESS)
            {
                // On success the error is forced to NONE; on failure it keeps the native code
                // and null is returned.
                error = VuModelTargetCreationError.NONE;
                return new VuModelTargetObserver(engine, nativeHandle);
            }

            return null;
        }

        /// <summary>
        /// Behaves like the database overload, including how error is set and the null result on
        /// failure. Only the config type and the native function differ.
        /// </summary>
        internal static VuModelTargetObserver Create(VuEngine engine, VuModelTargetBufferConfig config, out VuModelTargetCreationError error)
        {
            var nativeConfig = VuModelTargetBufferConfig.Internal.Create(config);
            if (vuEngineCreateModelTargetObserverFromBufferConfig(engine.NativeHandle, out var nativeHandle, ref nativeConfig, out error) == VuResult.SUCCESS)
            {
                error = VuModelTargetCreationError.NONE;
                return new VuModelTargetObserver(engine, nativeHandle);
            }

            return null;
        }
#endregion // public_methods

        private VuModelTargetObserver(VuEngine engine, IntPtr nativeHandle) : base(engine, nativeHandle)
        {
        }

#region PInvoke
        /// <summary>
        /// These signatures must match both the native functions and the delegate types the
        /// ValueAccessUtils helpers take, because the properties pass these methods as method
        /// groups. A changed parameter breaks that conversion at compile time.
        /// </summary>
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuEngineCreateModelTargetObserver(IntPtr engineHandle, out IntPtr observerHandle, [In] ref VuModelTargetConfig.Internal config, out VuModelTargetCreationError errorCode);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuEngineCreateModelTargetObserverFromBufferConfig(IntPtr engineHandle, out IntPtr observerHandle, [In] ref VuModelTargetBufferConfig.Internal config, out VuModelTargetCreationError errorCode);

        /// <summary>
        /// String getters give back a native char pointer in an out IntPtr, which GetStringValue
        /// turns into a managed string.
        /// </summary>
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuModelTargetObserverGetTargetUniqueId(IntPtr observerHandle, out IntPtr value);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuModelTargetObserverGetTargetName(IntPtr observerHandle, out IntPtr value);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuModelTargetObserverGetTargetSize(IntPtr observerHandle, out VuVector3F value);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuModelTargetObserverGetAABB(IntPtr observerHandle, out VuAABB value);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuModelTargetObserverGetTrackingOptimization(IntPtr observerHandle, out VuTrackingOptimization value);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuModelTargetObserverGetActiveGuideViewName(IntPtr observerHandle, out IntPtr value);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuModelTargetObserverGetActiveStateName(IntPtr observerHandle, out IntPtr value);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuModelTargetObserverIsAdvanced(IntPtr observerHandle, out VuBool value);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuModelTargetObserverGetMotionHint(IntPtr observerHandle, out VuMotionHint value);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuModelTargetObserverGetTrackingMode(IntPtr observerHandle, out VuModelTargetTrackingMode value);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuModelTargetObserverSetTargetScale(IntPtr observerHandle, float scale);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuModelTargetObserverSetTrackingOptimization(IntPtr observerHandle, VuTrackingOptimization optimization);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuModelTargetObserverSetMotionHint(IntPtr observerHandle, VuMotionHint motionHint);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuModelTargetObserverSetTrackingMode(IntPtr observerHandle, VuModelTargetTrackingMode trackingMode);

        /// <summary>
        /// Takes a list handle the caller already created instead of returning one, which is why
        /// the getters above build the list first.
        /// </summary>
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuModelTargetObserverGetGuideViews(IntPtr observerHandle, IntPtr guideViewListHandle);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuModelTargetObserverGetAvailableStates(IntPtr observerHandle, IntPtr stateListHandle);

        /// <summary>
        /// The name goes over as an ANSI char pointer, so characters outside the current ANSI code
        /// page may not survive the conversion.
        /// </summary>
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuModelTargetObserverSetActiveGuideViewName(IntPtr observerHandle, [In][MarshalAs(UnmanagedType.LPStr)] string name);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuModelTargetObserverSetActiveStateName(IntPtr observerHandle, [In][MarshalAs(UnmanagedType.LPStr)] string name);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuModelTargetObserverReset(IntPtr observerHandle);
#endregion // PInvoke
    }
}
