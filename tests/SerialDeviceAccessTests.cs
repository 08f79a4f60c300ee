using System;
using SerialDeviceAccessLibrary;
using Xunit;

namespace NucSoftwareStudio.Tests
{
    public class SerialDeviceAccessTests
    {
        [Fact]
        public void CurrentPatternsNeedAConnectedDevice()
        {
            var error = Assert.Throws<Exception>(() => SerialDeviceAccess.GetCurrentPatterns());
            Assert.Equal("[Error] please connect device first.", error.Message);
        }
    }
}
