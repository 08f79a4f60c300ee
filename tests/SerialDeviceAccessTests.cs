/*
 * Tests the serial device access class through its static members, reaching private ones by
 * reflection. With no device connected, reads must throw. A pattern's translation into text
 * commands can still be checked. A send whose writes fail must end its write thread and mark the
 * send finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using SerialDeviceAccessLibrary;
using Xunit;

namespace NucSoftwareStudio.Tests
{
    public class SerialDeviceAccessTests
    {
        [Fact]
        public void CurrentPatternsNeedAConnectedDevice()
        {
            // Assert.Throws requires exactly Exception, not a subclass.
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

        [Fact]
        public void APatternThatCannotBeWrittenEndsItsSendAndLeavesTheProcessRunning()
        {
            Assert.NotNull(SerialDeviceAccess.GetSerialDeviceAccessInstance);

            // No port is open here, so the write thread's first write fails.
            SerialDeviceAccess.SetLEDPattern(new List<LedPattern> { new LedPattern(0x42, 2, 3) });

            var writeThread = (Thread)typeof(SerialDeviceAccess).GetField("_writeThread", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // Join waits at most five seconds; a write thread still running after that fails the
            // test.
            Assert.True(writeThread.Join(5000));
            Assert.True((bool)typeof(SerialDeviceAccess).GetField("_isSendFinished", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
        }
    }
}
