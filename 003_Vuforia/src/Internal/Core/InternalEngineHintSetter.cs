/*
 * Collects boolean hints keyed by integer ids and later writes them into engine config objects.
 * SetHint keeps the latest value for each id and ignores ids missing from the hint map.
 * ApplyInternalHints runs each recorded hint's setter. The setter finds the single config of its
 * type in the set and assigns the value as a VuBool. The internal and device calibration configs
 * are then added to the engine config set. Hints take effect only if set before ApplyInternalHints
 * runs.
 */
using System.Collections.Generic;
using System.Linq;

namespace Vuforia.Internal.Core
{
    internal class InternalEngineHintSetter
    {
        public InternalEngineHintSetter()
        {
            mHintMap = CreateHintMap();
        }

        internal void SetHint(int hint, bool value)
        {
            // Unknown ids are dropped silently: SetHint(1, true) records nothing, while
            // SetHint(4113, true) stores true for DISABLE_OBSERVERS.
            if (!mHintMap.ContainsKey(hint))
                return;

            mHints[hint] = value;
        }

        internal void ApplyInternalHints(IEngineConfigSet configSet)
        {
            // Only recorded hints are applied, so config fields without a hint keep their current
            // values.
            foreach (var hint in mHints)
            {
                mHintMap[hint.Key].Invoke(configSet, hint.Value ? VuBool.TRUE : VuBool.FALSE);
            }

            // The set must hold exactly one config of each of these two types even when no hints
            // were recorded, because the lookup throws otherwise.
            var engineInternalConfig = GetEngineConfigOfType<VuInternalConfig>(configSet);
            configSet.EngineConfigSet.AddInternalConfig(engineInternalConfig);

            var deviceCalibrationConfig = GetEngineConfigOfType<VuDeviceCalibrationConfig> (configSet);
            configSet.EngineConfigSet.AddDeviceCalibrationConfig(deviceCalibrationConfig);
        }

        static T GetEngineConfigOfType<T>(IEngineConfigSet configSet) where T : class, IVuEngineConfig
        {
            // Single throws if no config, or more than one config, matches the type.
            return configSet.EngineConfigSet.Configs.Single(c => c is T) as T;
        }

        /// <summary>
        /// Six entries set VuInternalConfig fields, and ENABLE_ASYNC_FETCH_LATEST_CALIBRATION sets
        /// the VuDeviceCalibrationConfig field.
        /// </summary>
        static Dictionary<int, System.Action<IEngineConfigSet, VuBool>> CreateHintMap()
        {
            return new Dictionary<int, System.Action<IEngineConfigSet, VuBool>>
            {
                { ENABLE_SIDE_LOADED_DEVICE_CALIBRATION, (configSet, b) => { GetEngineConfigOfType<VuInternalConfig>(configSet).enableSideLoadedDeviceCalibration = b; } },
                { ENABLE_AREA_TARGET_WITH_VISLAM, (configSet, b) => { GetEngineConfigOfType<VuInternalConfig>(configSet).enableAreaTargetWithVISLAM = b; } },
                { ENABLE_AREA_TARGET_CAPTURE_WITH_ALL_PLATFORM_FUSION, (configSet, b) => { GetEngineConfigOfType<VuInternalConfig>(configSet).enableAreaTargetCaptureWithAllPlatformFusion = b; } },
                { DISABLE_OBSERVERS, (configSet, b) => { GetEngineConfigOfType<VuInternalConfig>(configSet).disableObservers = b; } },
                { DISABLE_LICENSE_ENFORCEMENT_IN_PRIVATE_BUILD, (configSet, b) => { GetEngineConfigOfType<VuInternalConfig>(configSet).disableLicenseEnforcementInPrivateBuild = b; } },
                { DISABLE_CAMERA_ACCESS, (configSet, b) => { GetEngineConfigOfType<VuInternalConfig>(configSet).disableCameraAccess = b; } },
                { ENABLE_ASYNC_FETCH_LATEST_CALIBRATION, (configSet, b) => { GetEngineConfigOfType<VuDeviceCalibrationConfig>(configSet).asyncFetchLatestCalibration = b; } }
            };
        }

        const int ENABLE_SIDE_LOADED_DEVICE_CALIBRATION = 2818;
        const int ENABLE_AREA_TARGET_WITH_VISLAM = 3465;
        const int ENABLE_AREA_TARGET_CAPTURE_WITH_ALL_PLATFORM_FUSION = 4001;
        const int DISABLE_OBSERVERS = 4113;
        const int DISABLE_LICENSE_ENFORCEMENT_IN_PRIVATE_BUILD = 4333;
        const int DISABLE_CAMERA_ACCESS = 5332;
        const int ENABLE_ASYNC_FETCH_LATEST_CALIBRATION = 5441;

        /// <summary>
        /// Every key here passed the SetHint check, so ApplyInternalHints can index mHintMap
        /// without a lookup guard.
        /// </summary>
        readonly Dictionary<int, bool> mHints = new Dictionary<int, bool>();
        readonly Dictionary<int, System.Action<IEngineConfigSet, VuBool>> mHintMap;
    }
}
