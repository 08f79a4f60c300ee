/*
 * Contract for reading and switching CPU power profiles and named fan modes, each feature paired
 * with a flag that says whether the hardware supports it.
 */
using PerformanceTuningLibrary;
using System.Collections.Generic;

namespace SystemPerformanceMgr.Interfaces
{
    public interface INucPerformanceModeManager
    {
        bool PowerModesSupported { get; }
        PowerProfile CurrentPowerMode { get; }
        List<PowerProfile> SupportedCpuModes { get; }
        PowerSetting CurrentBiosPowerSetting { get; }
        bool SetPowerMode(PowerProfile NewMode);
        bool FanModesSupported { get; }
        string CurrentFanMode { get; }
        List<string> SupportedFanModes { get; }
        bool SetFanMode(string NewMode);
    }
}
