/*
 * Declares a set of engine configs that grows through typed Add methods, each returning bool, and
 * exposes its count and its contents as a list.
 */
using System.Collections.Generic;

namespace Vuforia
{
    internal interface IVuEngineConfigSet
    {
        int Size { get; }
        IList<IVuEngineConfig> Configs { get; }

        bool AddErrorHandlerConfig(VuErrorHandlerConfig config);
        bool AddInternalConfig(VuInternalConfig config);
        bool AddDeviceCalibrationConfig(VuDeviceCalibrationConfig config);
    }
}
