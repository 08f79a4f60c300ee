// Stand-in for the driver wrapper of PerformanceTuningLibrary: embedded-controller and CPU
// power-limit register access through a kernel driver. Compiled into PerformanceTuningLibrary,
// whose FanDuty and FanProfileWmi its calls take. There is no driver here: InitializeDriver
// reports false, and every other call fails the same way.
namespace PerformanceTuningLibrary
{
    /// <summary>Selects the embedded-controller layout a fan call uses.</summary>
    public enum NucEcSection : byte
    {
        UseEcSection21,
        UseEcSection22,
        UseEcSectionBC
    }

    /// <summary>Fan speed records as the embedded controller holds them: type, speed high, speed low.</summary>
    public struct FanSpeedStruct
    {
        public byte[] Data;
    }

    /// <summary>A fan profile in the embedded controller's own layout.</summary>
    public struct FanProfileEC
    {
        public byte[] Data;
    }

    public class DriverControl
    {
        public bool InitializeDriver()
        {
            return false;
        }

        public bool UninitializeDriver()
        {
            return false;
        }

        public bool ReadDriverStatusFun()
        {
            return false;
        }

        public bool GetFanSpeed(out FanSpeedStruct fanSpeed, byte ecSection)
        {
            fanSpeed = new FanSpeedStruct();
            return false;
        }

        public bool SetFanSpeed(FanDuty fanDuty)
        {
            return false;
        }

        public bool ReadPowerLimit(out ulong powerLimit)
        {
            powerLimit = 0;
            return false;
        }

        public bool WritePowerLimit(ulong powerLimit)
        {
            return false;
        }

        public bool ReadFanProfile(out FanProfileEC fanProfile)
        {
            fanProfile = new FanProfileEC();
            return false;
        }

        public bool WriteFanProfileNUC21(FanProfileWmi fanProfile)
        {
            return false;
        }

        public bool WriteFanProfileNUC22(FanProfileWmi fanProfile)
        {
            return false;
        }
    }
}
