using PerformanceTuningLibrary;
using Xunit;

namespace NucSoftwareStudio.Tests
{
    // Here neither the firmware's WMI class nor the driver exists, as on a machine without them.
    public class PerformanceTuningLibraryTests
    {
        [Fact]
        public void WithoutWmiAndDriverPowerControlIsUnsupported()
        {
            Assert.False(ReadWriteControl.Start());
            Assert.False(PowerLevelControl.PowerLevelControlSupported);
            Assert.Empty(PowerLevelControl.GetSupportedPowerProfiles());
        }

        [Fact]
        public void WithoutWmiAndDriverFanControlIsUnsupportedAndNoFanSpeedIsRead()
        {
            Assert.False(FanControl.FanEcSupported);
            Assert.False(FanControl.FanProfilesSupported);
            Assert.Empty(FanControl.GetFanSpeed());
        }
    }
}
