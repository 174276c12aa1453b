/*
 * Creates and wraps a native validation area observer. Each of the three Create overloads takes a
 * different config kind: device database, buffer or file. Each converts its config into a native
 * layout, asks the engine for a new observer, and on success wraps the handle. The observer's
 * properties query the native observer on every access, and the two list properties copy native
 * lists into managed lists before those lists are disposed. The associated observer methods pass
 * handles of other VuObserver objects and map a returned handle back to an engine observer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Vuforia
{
#region structures
    /// <summary>
    /// Validation area from a device database.
    /// </summary>
    internal class VuValidationAreaConfig
    {
        /// <summary>
        /// Defaults: no pose observer, activate set to TRUE and an identity pose offset.
        /// </summary>
        public IVuObserver devicePoseObserver = null;
        public string databasePath = "";
        public string validationAreaName = "";
        public VuBool activate = VuBool.TRUE;
        public VuMatrix44F poseOffset = VuMatrix44F.Identity;

        /// <summary>
        /// Layout passed as const VuValidationAreaConfig* to vuEngineCreateValidationAreaObserver.
        /// The strings are ANSI copies valid only during the call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct Internal
        {
            /// <summary>
            /// Filled from the pose observer's NativeHandle, or IntPtr.Zero when none is set.
            /// </summary>
            public IntPtr devicePoseObserver;
            [MarshalAs(UnmanagedType.LPStr)]
            public string databasePath;
            [MarshalAs(UnmanagedType.LPStr)]
            public string validationAreaName;
            public VuBool activate;
            public VuMatrix44F poseOffset;

            public static Internal Create(VuValidationAreaConfig config)
            {
                // A null observer becomes IntPtr.Zero; an observer of another type throws
                // InvalidCastException.
                return new Internal
                {
                    devicePoseObserver = ((VuDevicePoseObserver)config.devicePoseObserver)?.NativeHandle ?? IntPtr.Zero,
                    databasePath = config.databasePath,
                    validationAreaName = config.validationAreaName,
                    activate = config.activate,
                    poseOffset = config.poseOffset
                };
            }
        }
    }
#endregion // structures

    /// <summary>
    /// Observer for one validation area; instances come only from the static Create overloads.
    /// </summary>
    internal class VuValidationAreaObserver : VuObserver, IVuValidationAreaObserver
    {
#region public_methods
        /// <summary>
        /// Each access queries the native observer again.
        /// </summary>
        public string UniqueID => ValueAccessUtils.GetStringValue(mNativeHandle, vuValidationAreaObserverGetAreaUniqueId);

        public string AreaName => ValueAccessUtils.GetStringValue(mNativeHandle, vuValidationAreaObserverGetAreaName);

        /// <summary>
        /// Size and pose offset come back as whole structs through GetStructValue.
        /// </summary>
        public VuVector3F AreaSize => ValueAccessUtils.GetStructValue<VuVector3F>(mNativeHandle, vuValidationAreaObserverGetAreaSize);

        public VuMatrix44F PoseOffset => ValueAccessUtils.GetStructValue<VuMatrix44F>(mNativeHandle, vuValidationAreaObserverGetPoseOffset);

        /// <summary>
        /// Read fresh on every access, so a later read can change as training goes on.
        /// </summary>
        public VuValidationAreaTrainingStatus TrainingStatus => ValueAccessUtils.GetEnumValue<VuValidationAreaTrainingStatus>(mNativeHandle, vuValidationAreaObserverGetTrainingStatus);

        /// <summary>
        /// Derived from TrainingStatus.
        /// </summary>
        public bool IsClassifierTrained => TrainingStatus == VuValidationAreaTrainingStatus.TRAINED;

        /// <summary>
        /// The labels are copied out of a native list that lives only for this call.
        /// </summary>
        public IList<IVuValidationAreaLabel> AvailableLabels
        {
            get
            {
                // The temporary native label list is disposed by the using block, including when
                // the fetch throws.
                using (var list = new VuValidationAreaLabelList())
                {
                    // Only FAILED throws; the native call fills the list whose handle is passed
                    // in.
                    if (vuValidationAreaObserverGetAvailableLabels(mNativeHandle, list.NativeHandle) == VuResult.FAILED)
                        throw new Exception("Failed to retrieve validation area labels");

                    var labels = new List<IVuValidationAreaLabel>();
                    // Size is read once; an empty list gives an empty result.
                    int size = list.Size;
                    for (int i = 0; i < size; ++i)
                    {
                        // Each element comes through the list indexer and is added to a managed
                        // list that outlives the native one.
                        labels.Add(list[i]);
                    }

                    return labels;
                }
            }
        }

        /// <summary>
        /// The images are copied, so they stay valid after the native list is destroyed.
        /// </summary>
        public IList<VuRepresentativeImageInfo> RepresentativeImageInfos
        {
            get
            {
                // Uses VuRepresentativeImageInfoList, whose GetElement builds a managed info from
                // each raw element.
                using (var list = new VuRepresentativeImageInfoList())
                {
                    if (vuValidationAreaObserverGetRepresentativeImageInfos(mNativeHandle, list.NativeHandle) == VuResult.FAILED)
                        throw new Exception("Failed to retrieve representative images");

                    var infos = new List<VuRepresentativeImageInfo>();
                    int size = list.Size;
                    for (int i = 0; i < size; ++i)
                    {
                        // Each index read produces a new managed info through the list's
                        // GetElement.
                        infos.Add(list[i]);
                    }

                    return infos;
                }
            }
        }

        /// <summary>
        /// Throws InvalidCastException for an observer that is not a native one.
        /// </summary>
        public bool SetAssociatedObserver(IVuObserver observer)
        {
            // The passed observer is cast to VuObserver to get its native handle, and the native
            // result is reported as a bool.
            return ConversionUtils.ToBool(vuValidationAreaObserverSetAssociatedObserver(mNativeHandle, ((VuObserver)observer).NativeHandle));
        }

        /// <summary>
        /// The engine's observer with the handle the native observer reports; null when none is
        /// associated.
        /// </summary>
        public IVuObserver GetAssociatedObserver()
        {
            // Both a FAILED call and a zero handle mean no associated observer, and both give
            // null.
            if (vuValidationAreaObserverGetAssociatedObserver(mNativeHandle, out IntPtr observerHandle) == VuResult.FAILED ||
                observerHandle == IntPtr.Zero)
            {
                return null;
            }

            // Searches the engine's observers for a matching handle; an observer the engine does
            // not list gives null through FirstOrDefault.
            return mEngine.Observers.OfType<VuObserver>().FirstOrDefault(observer => observer.NativeHandle == observerHandle);
        }

        public bool RemoveAssociatedObserver()
        {
            // Forwards to the native remove and reports the result as a bool.
            return ConversionUtils.ToBool(vuValidationAreaObserverRemoveAssociatedObserver(mNativeHandle));
        }

        /// <summary>
        /// Builds an observer from a device database config.
        /// </summary>
        internal static VuValidationAreaObserver Create(VuEngine engine, VuValidationAreaConfig config, out VuValidationAreaCreationError error)
        {
            // The native layout is built before the call; its string fields are marshalled when
            // the struct is passed by reference.
            var nativeConfig = VuValidationAreaConfig.Internal.Create(config);
            if (vuEngineCreateValidationAreaObserver(engine.NativeHandle, out var nativeHandle, ref nativeConfig, out error) == VuResult.SUCCESS)
            {
                // On success the error is forced to NONE; on failure it keeps the native code
                // and null is returned.
                error = VuValidationAreaCreationError.NONE;
                return new VuValidationAreaObserver(engine, nativeHandle);
            }

            return null;
        }

        /// <summary>
        /// Same flow as the database overload, but with a buffer config and its own error enum; on
        /// failure null is returned and error keeps the native code.
        /// </summary>
        internal static VuValidationAreaObserver Create(VuEngine engine, VuValidationAreaBufferConfig config, out VuValidationAreaBufferCreationError error)
        {
            var nativeConfig = VuValidationAreaBufferConfig.Internal.Create(config);
            if (vuEngineCreateValidationAreaObserverFromBufferConfig(engine.NativeHandle, out var nativeHandle, ref nativeConfig, out error) == VuResult.SUCCESS)
            {
                error = VuValidationAreaBufferCreationError.NONE;
                return new VuValidationAreaObserver(engine, nativeHandle);
            }

            return null;
        }

        /// <summary>
        /// Same flow for a file config: success forces the error to NONE and wraps the handle,
        /// failure returns null.
        /// </summary>
        internal static VuValidationAreaObserver Create(VuEngine engine, VuValidationAreaFileConfig config, out VuValidationAreaFileCreationError error)
        {
            var nativeConfig = VuValidationAreaFileConfig.Internal.Create(config);
            if (vuEngineCreateValidationAreaObserverFromFileConfig(engine.NativeHandle, out var nativeHandle, ref nativeConfig, out error) == VuResult.SUCCESS)
            {
                error = VuValidationAreaFileCreationError.NONE;
                return new VuValidationAreaObserver(engine, nativeHandle);
            }

            return null;
        }
#endregion // public_methods

        /// <summary>
        /// Private, so an observer exists only after a successful native create.
        /// </summary>
        private VuValidationAreaObserver(VuEngine engine, IntPtr nativeHandle) : base(engine, nativeHandle)
        {
        }

#region PInvoke
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuEngineCreateValidationAreaObserver(IntPtr engineHandle, out IntPtr observerHandle, [In] ref VuValidationAreaConfig.Internal config, out VuValidationAreaCreationError errorCode);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuEngineCreateValidationAreaObserverFromBufferConfig(IntPtr engineHandle, out IntPtr observerHandle, [In] ref VuValidationAreaBufferConfig.Internal config, out VuValidationAreaBufferCreationError errorCode);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuEngineCreateValidationAreaObserverFromFileConfig(IntPtr engineHandle, out IntPtr observerHandle, [In] ref VuValidationAreaFileConfig.Internal config, out VuValidationAreaFileCreationError errorCode);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuValidationAreaObserverGetAreaUniqueId(IntPtr observerHandle, out IntPtr value);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuValidationAreaObserverGetAreaName(IntPtr observerHandle, out IntPtr value);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuValidationAreaObserverGetAreaSize(IntPtr observerHandle, out VuVector3F value);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuValidationAreaObserverGetPoseOffset(IntPtr observerHandle, out VuMatrix44F value);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuValidationAreaObserverGetTrainingStatus(IntPtr observerHandle, out VuValidationAreaTrainingStatus value);

        /// <summary>
        /// The caller creates the label list and passes its handle for the native call to fill.
        /// </summary>
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuValidationAreaObserverGetAvailableLabels(IntPtr observerHandle, IntPtr labelListHandle);

        /// <summary>
        /// Same caller-owned list pattern as the labels, here for image infos.
        /// </summary>
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuValidationAreaObserverGetRepresentativeImageInfos(IntPtr observerHandle, IntPtr imageInfoListHandle);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuValidationAreaObserverSetAssociatedObserver(IntPtr observerHandle, IntPtr associatedObserverHandle);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuValidationAreaObserverGetAssociatedObserver(IntPtr observerHandle, out IntPtr associatedObserverHandle);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuValidationAreaObserverRemoveAssociatedObserver(IntPtr observerHandle);
#endregion // PInvoke
    }
}
