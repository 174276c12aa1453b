using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Vuforia
{
    /// <summary>
    /// Collects the configs an engine is created from. The native set receives each config as it
    /// is added; the managed list keeps the config objects so that hints can change them and add
    /// them again before VuEngine.Create.
    /// </summary>
    internal class VuEngineConfigSet : IVuEngineConfigSet, IDisposable
    {
        #region Private fields

        // Native config set handle, passed to vuEngineCreate
        private IntPtr mNativeHandle;

        // One entry per config type; adding a type again replaces its entry
        private readonly List<IVuEngineConfig> mConfigs = new List<IVuEngineConfig>();

        #endregion

        #region Properties

        /// <summary>
        /// Native config set handle
        /// </summary>
        public IntPtr NativeHandle => mNativeHandle;

        /// <summary>
        /// Number of configs held, one per config type
        /// </summary>
        public int Size => mConfigs.Count;

        /// <summary>
        /// The configs added so far. Changing one has no effect until it is added again.
        /// </summary>
        public IList<IVuEngineConfig> Configs => mConfigs;

        #endregion

        #region Static functions

        /// <summary>
        /// Creates an empty native config set. Throws when the native set cannot be created.
        /// </summary>
        public static VuEngineConfigSet Create()
        {
            if (vuEngineConfigSetCreate(out IntPtr configSetHandle) != VuResult.SUCCESS)
                throw new Exception("Failed to create engine config set");

            return new VuEngineConfigSet(configSetHandle);
        }

        #endregion

        #region Private constructors

        private VuEngineConfigSet(IntPtr nativeHandle)
        {
            mNativeHandle = nativeHandle;
        }

        #endregion

        #region Add methods

        public bool AddLicenseConfig(VuLicenseConfig config)
        {
            return Add(config, vuEngineConfigSetAddLicenseConfig(mNativeHandle, config));
        }

        public bool AddDriverConfig(VuDriverConfig config)
        {
            return Add(config, vuEngineConfigSetAddDriverConfig(mNativeHandle, config));
        }

        public bool AddFusionProviderConfig(VuFusionProviderConfig config)
        {
            return Add(config, vuEngineConfigSetAddFusionProviderConfig(mNativeHandle, config));
        }

        public bool AddDeviceCalibrationConfig(VuDeviceCalibrationConfig config)
        {
            return Add(config, vuEngineConfigSetAddDeviceCalibrationConfig(mNativeHandle, config));
        }

        public bool AddInternalConfig(VuInternalConfig config)
        {
            return Add(config, vuEngineConfigSetAddInternalConfig(mNativeHandle, config));
        }

        public bool AddSoftwareContextConfig(VuSoftwareContextConfig config)
        {
            return Add(config, vuEngineConfigSetAddSoftwareContextConfig(mNativeHandle, config));
        }

        public bool AddErrorHandlerConfig(VuErrorHandlerConfig config)
        {
            return Add(config, vuEngineConfigSetAddErrorHandlerConfig(mNativeHandle, config));
        }

        /// <summary>
        /// Records a config the native set accepted. A config of a type already held replaces the
        /// earlier one, as the native set does, so each type is listed once.
        /// </summary>
        private bool Add(IVuEngineConfig config, VuResult result)
        {
            if (result != VuResult.SUCCESS)
                return false;

            int index = mConfigs.FindIndex(c => c.GetType() == config.GetType());
            if (index >= 0)
                mConfigs[index] = config;
            else
                mConfigs.Add(config);
            return true;
        }

        #endregion

        #region Dispose pattern

        ~VuEngineConfigSet()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Destroys the native set once; the engine created from it keeps its own copy of the
        /// configs.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (mNativeHandle == IntPtr.Zero)
                return;

            vuEngineConfigSetDestroy(mNativeHandle);
            mNativeHandle = IntPtr.Zero;

            if (disposing)
                mConfigs.Clear();
        }

        #endregion

        #region Native functions

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuEngineConfigSetCreate(out IntPtr configSetHandle);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuEngineConfigSetDestroy(IntPtr configSetHandle);

        /// <summary>
        /// Each config class has sequential layout and is passed as a const pointer to its native
        /// struct; strings in it are temporary copies.
        /// </summary>
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuEngineConfigSetAddLicenseConfig(IntPtr configSetHandle, [In] VuLicenseConfig config);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuEngineConfigSetAddDriverConfig(IntPtr configSetHandle, [In] VuDriverConfig config);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuEngineConfigSetAddFusionProviderConfig(IntPtr configSetHandle, [In] VuFusionProviderConfig config);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuEngineConfigSetAddDeviceCalibrationConfig(IntPtr configSetHandle, [In] VuDeviceCalibrationConfig config);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuEngineConfigSetAddInternalConfig(IntPtr configSetHandle, [In] VuInternalConfig config);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuEngineConfigSetAddSoftwareContextConfig(IntPtr configSetHandle, [In] VuSoftwareContextConfig config);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuEngineConfigSetAddErrorHandlerConfig(IntPtr configSetHandle, [In] VuErrorHandlerConfig config);

        #endregion
    }
}
