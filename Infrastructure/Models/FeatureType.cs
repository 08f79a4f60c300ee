/*
 * Kinds of feature; Error is -1, so Updates is 0 and UserPresence is 16, and an unset FeatureType
 * field holds 0, which is Updates rather than Error.
 */
namespace Infrastructure.Models
{
    public enum FeatureType
    {
        Error = -1,
        Updates,
        ChassisLed,
        KeyboardLedSingleColor,
        KeyboardLedIndividualKeyControl,
        LightbarSingleColor,
        LightbarMultiColor,
        CpuPowerMode,
        dGpuPowerMode,
        FanPowerMode,
        SystemMonitor,
        DisplaySettings,
        KeyWinLock,
        KeyFnLock,
        KeyNumPad,
        KeyOSD,
        NucWakeSleepSettings,
        UserPresence
    }
}
