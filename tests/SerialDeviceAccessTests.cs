using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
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

        [Fact]
        public void PatternEightIsSentOnChannelAWhateverChannelIsAsked()
        {
            // The instance seeds the command cache that the translation compares against.
            Assert.NotNull(SerialDeviceAccess.GetSerialDeviceAccessInstance);
            MethodInfo translate = typeof(SerialDeviceAccess).GetMethod("TranslateLedPatternToMsg", BindingFlags.NonPublic | BindingFlags.Static);

            var commands = (List<byte[]>)translate.Invoke(null, new object[] { new LedPattern(0x43, 8, 2) });

            Assert.Equal(new[] { "AP8\n", "AV:2\n" }, commands.Select(c => Encoding.UTF8.GetString(c)));
        }
    }
}
