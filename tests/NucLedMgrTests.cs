/*
 * Tests the zone-to-channel mapping, the serial client and device mocks, and the WMI wrapper for
 * LED queries. Mock tests check the reported status right after each call, so the mocks must
 * deliver synchronously. WMI tests replace the WMI call with a delegate that records each function
 * name and argument array and returns a reply set beforehand. This checks the bytes sent and the
 * parsing of the reply without firmware.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Infrastructure.Models;
using NucLedMgr.Arduino.Models;
using NucLedMgr.Models;
using Prism.Events;
using Prism.Logging;
using SerialDeviceAccessLibrary;
using Xunit;

namespace NucSoftwareStudio.Tests
{
    public class NucLedMgrTests
    {
        private class RecordingLogger : ILoggerFacade
        {
            public List<string> Messages { get; } = new List<string>();

            public void Log(string message, Category category, Priority priority)
            {
                Messages.Add(message);
            }
        }

        [Fact]
        public void EveryZoneHasItsOwnChannelAndBack()
        {
            var zones = new[] { MonsterCoveZone.Skull, MonsterCoveZone.BottomLeft, MonsterCoveZone.BottomRight, MonsterCoveZone.BottomFront };
            foreach (MonsterCoveZone zone in zones)
            {
                // Each zone must survive a trip to its channel byte and back, so no two of these
                // zones share a channel.
                Assert.Equal(zone, SerialDeviceClient.ConvertChannelToZone(SerialDeviceClient.ConvertZoneToChannel(zone)));
            }
            Assert.Equal(MonsterCoveZone.Error, SerialDeviceClient.ConvertChannelToZone((byte)'E'));
        }

        [Fact]
        public void ZonePatternReachesTheDeviceAndComesBackWithTheCurrentPatterns()
        {
            var events = new EventAggregator();
            var logger = new RecordingLogger();
            LedStatus reported = null;
            events.GetEvent<CurrentArduinoPatternsEvent>().Subscribe(status => reported = status);
            var client = new SerialDeviceClientMock(events, logger);
            byte channel = SerialDeviceClient.ConvertZoneToChannel(MonsterCoveZone.BottomRight);

            // The arguments come back as pattern index 2, palette {40}, maximum brightness 3 and
            // speed 4; the fifth argument is not checked.
            client.SetLedPattern(new List<LedPattern> { new LedPattern(channel, 2, 40, 3, 0, 4) }, false);

            LedPattern zone = reported.LedPatternList.Single(p => p.channel == channel);
            Assert.Equal(2, zone.patternIndex);
            Assert.Equal(new List<byte> { 40 }, zone.palette);
            Assert.Equal(3, zone.maxBrightness);
            Assert.Equal(4, zone.speed);
            Assert.Empty(logger.Messages);
        }

        [Fact]
        public void DeviceMockTakesCommandsWithNoStatusListener()
        {
            // A fresh instance rather than the shared one, so no listener is attached when the
            // commands run, and they must not fail for want of one.
            var device = new SerialDeviceAccessMock();
            byte channel = SerialDeviceClient.ConvertZoneToChannel(MonsterCoveZone.BottomLeft);

            device.SetLEDPattern(new List<LedPattern> { new LedPattern(channel, 2, 40, 3, 0, 4) });
            Assert.True(device.DisableAll());

            LedStatus reported = null;
            device.CurrentStatusChanged += status => reported = status;
            // Only this call reports, since the listener was attached after the commands. The
            // pattern set earlier must outlive DisableAll, whose effect shows as the button Off.
            device.GetCurrentPatterns();
            Assert.Equal(2, reported.LedPatternList.Single(p => p.channel == channel).patternIndex);
            Assert.Equal(BntStatus.Off, reported.ButtonStatus);
        }

        [Fact]
        public void SharedDeviceMockKeepsItsListeners()
        {
            LedStatus reported = null;
            // The shared instance is static, so this listener stays attached for the rest of the
            // run and also sees later calls made by other tests.
            SerialDeviceAccessMock.GetSerialDeviceAccessInstance.CurrentStatusChanged += status => reported = status;

            SerialDeviceAccessMock.GetSerialDeviceAccessInstance.EnableAll();

            Assert.Equal(BntStatus.On, reported.ButtonStatus);
        }

        [Fact]
        public void LedQueriesSendTheirCommandAndReadTheReply()
        {
            var calls = new List<Tuple<string, byte[]>>();
            byte[] reply = null;
            // The lambda captures reply, so setting it before each call chooses what that call
            // receives.
            WMIFunctions.WMICallDelegate wmi = (name, arguments, logger) =>
            {
                calls.Add(Tuple.Create(name, arguments));
                return reply;
            };

            // The first reply byte is a status and is dropped: {0x00, 0x05, 0x00, 0x80} gives
            // {0x05, 0x00, 0x80}.
            reply = new byte[] { 0x00, 0x05, 0x00, 0x80 };
            Assert.Equal(new byte[] { 0x05, 0x00, 0x80 }, WmiWrapper.GetLEDTypes(wmi));
            reply = new byte[] { 0x00, (byte)ColorType.SingleColor };
            Assert.Equal((byte)ColorType.SingleColor, WmiWrapper.QueryLEDColorType((byte)LedType.Eyes, wmi));
            reply = new byte[] { 0x00 };
            Assert.True(WmiWrapper.SetIndicatorOption((byte)LedType.Front2, (byte)IndicatorType.Ethernet, wmi));

            Assert.Equal(new[] { "QueryLed", "QueryLed", "SetIndicatorOptionLedType" }, calls.Select(c => c.Item1));
            // Each call here sends four bytes with unused positions zero; the colour type query
            // puts 1 first and the LED type second.
            Assert.Equal(new byte[] { 0, 0, 0, 0 }, calls[0].Item2);
            Assert.Equal(new byte[] { 1, (byte)LedType.Eyes, 0, 0 }, calls[1].Item2);
            Assert.Equal(new byte[] { (byte)LedType.Front2, (byte)IndicatorType.Ethernet, 0, 0 }, calls[2].Item2);
        }

        [Fact]
        public void FailedOrShortLedRepliesGiveNoResult()
        {
            byte[] reply = null;
            WMIFunctions.WMICallDelegate wmi = (name, arguments, logger) => reply;

            // A non-zero first byte is a failure status, so the types come back empty even though
            // data follows it.
            reply = new byte[] { WmiWrapper.FUNCTION_NOT_SUPPORTED, 0x05, 0x00, 0x80 };
            Assert.Empty(WmiWrapper.GetLEDTypes(wmi));
            // A success status with no second byte gives null rather than an index error.
            reply = new byte[] { 0x00 };
            Assert.Null(WmiWrapper.QueryLEDColorType((byte)LedType.Eyes, wmi));
            reply = new byte[] { WmiWrapper.INVALID_PARAMETER };
            Assert.False(WmiWrapper.SetIndicatorOption((byte)LedType.Front2, (byte)IndicatorType.Ethernet, wmi));
        }
    }
}
