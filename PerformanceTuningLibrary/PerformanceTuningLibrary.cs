/*
 * Reads and changes a platform's fan behaviour and CPU power limits through two channels: WMI
 * method calls that return byte arrays, and a driver wrapper that reads and writes
 * embedded-controller data and a 64-bit power-limit register. FanControl probes the platform
 * lazily the first time one of its nullable support flags is read. That probe caches the fan
 * count, a mode bitmask, a 90-byte profile per mode and the EC version in static fields, and later
 * calls route to the driver method matching that version. PowerLevelControl reads up to three
 * named profiles over WMI once. It applies a profile or caller values by reading the register,
 * replacing the PL1, PL2 and Tau fields, and writing it back. ReadWriteControl starts the driver
 * on demand, and WMIWrapper turns any failure into an empty array, so callers test length and
 * status byte rather than catching exceptions.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Infrastructure.Models;

#endregion

namespace PerformanceTuningLibrary
{
    /// <summary>
    /// Static fan facade whose support flags are tri-state. Null means not yet probed, and reading
    /// either flag runs one probe that fills FanCount, the mode bitmask, the profile list and the
    /// EC version together.
    /// </summary>
    public static class FanControl
    {
        /// <summary>
        /// Status codes for byte 0 of a WMI reply; every reply in this class counts as successful
        /// only when that byte equals NO_ERROR.
        /// </summary>
        public static byte NO_ERROR = 0;
        public static byte FUNCTION_NOT_SUPPORTED = 0xE1;
        public static byte UNDEFINED_DEVICE = 0xE2;
        public static byte EC_NO_RESPONSE = 0xE3;
        public static byte INVALID_PARAMETER = 0xE4;
        public static byte UNEXPECTED_ERROR = 0xEF;
        /// <summary>
        /// The same WMI method serves the capability query and the per-mode profile query; the
        /// first request bytes choose which reply comes back.
        /// </summary>
        public static string FAN_PROFILE_REPORT = "PlatformConfigurationAccessV1";
        public static string PLATFORM_CAPABILITY_REPORT = "PlatformCapabilityReport";
        private const byte FAN_PROFILE_QUERY = 2;
        private const byte PLATFORM_CAPABILITY_QUERY = 1;
        /// <summary>
        /// SetFixFanSpeed rejects a duty of 100 or more, so 0 to 99 get past it, and ControlFanDuty
        /// then also rejects 0.
        /// </summary>
        private const byte MAX_FAN_DUTY = 100;
        /// <summary>
        /// A capability reply needs at least six bytes because byte 3 is the fan count, byte 4 the
        /// mode bitmask and byte 5 the current mode.
        /// </summary>
        private const uint RETURN_BYTE_NUM_SUPPORT = 6;
        private const uint FAN_MAX_NUMBER = 6;
        /// <summary>
        /// Bit n set means the FanMode with value n is supported; for example 0x05 sets bits 0 and
        /// 2, which are Quiet and Cool.
        /// </summary>
        private static byte _fanModeSupport;
        /// <summary>
        /// Reserve means both "not read yet" and "query failed", so a failed probe looks the same
        /// as an unprobed one to code that reads only this field.
        /// </summary>
        private static ECVersion _currentECVersion = ECVersion.Reserve;
        /// <summary>
        /// Null until GetSupportedFanFeatures runs; then false when the EC version query failed.
        /// </summary>
        private static bool? _fanEcSupported;
        /// <summary>
        /// Null until probed; set to false later by GetCurrentBiosFanModeName when a capability
        /// reply fails.
        /// </summary>
        private static bool? _fanProfilesSupported;
        /// <summary>
        /// Holds names only for bits 0 to 2, so Custom never appears here even when its bit is set.
        /// </summary>
        private static List<string> _supportedFanModes = new List<string>();
        /// <summary>
        /// One entry per set bit among bits 0 to 3, Custom included; entries are appended by each
        /// run of GetSupportedFanModes, and SetFanMode looks them up by name.
        /// </summary>
        private static readonly List<FanProfile> _fanProfileList = new List<FanProfile>();
        /// <summary>
        /// Set from capability reply byte 5, set to Fixed when the EC profile shows a fixed duty,
        /// and set by SetFanMode before its write, so it changes even if that write fails.
        /// </summary>
        public static FanMode CurrentMode { get; private set; } = FanMode.Reserve;

        /// <summary>
        /// Only GetCurrentFanSettings sets this, and only when the EC reports fixed-duty mode;
        /// otherwise the last value stays.
        /// </summary>
        public static uint CurrentFanDuty { get; private set; } = 0;

        /// <summary>
        /// Reading FanProfilesSupported runs the full probe when needed, and that probe fills
        /// _supportedFanModes, so callers get the cached list after the first read.
        /// </summary>
        public static List<string> SupportedFanModes
        {
            get
            {
                if (FanProfilesSupported == null && _supportedFanModes.Count() == 0)
                {
                    _supportedFanModes = GetSupportedFanModes();
                    _fanProfilesSupported = _supportedFanModes.Count() == 0 ? false : true;
                }
                return _supportedFanModes;
            }
        }

        /// <summary>
        /// Reading FanEcSupported triggers the probe that stores the version, so later reads return
        /// the cached value without another WMI call.
        /// </summary>
        public static ECVersion CurrentEcVersion
        {
            get
            {
                if (FanEcSupported == null && _currentECVersion == ECVersion.Reserve)
                {
                    _currentECVersion = GetCurrentECVersion();
                    _fanEcSupported = _currentECVersion == ECVersion.Reserve ? false : true;
                }
                return _currentECVersion;
            }
        }

        public static bool? FanEcSupported
        {
            get
            {
                if (_fanEcSupported == null)
                {
                    GetSupportedFanFeatures();
                }
                return _fanEcSupported;
            }
        }

        public static bool? FanProfilesSupported
        {
            get
            {
                if (_fanProfilesSupported == null)
                {
                    GetSupportedFanFeatures();
                }
                return _fanProfilesSupported;
            }
        }

        /// <summary>
        /// Capability reply byte 3; it stays 0 until a probe succeeds, and then every per-fan loop
        /// in this class runs zero times.
        /// </summary>
        public static uint FanCount { get; private set; }

        /// <summary>
        /// Sends the capability query again and names the mode in byte 5; a value with no FanMode
        /// member comes back as its number, because enum ToString does that.
        /// </summary>
        public static string GetCurrentBiosFanModeName()
        {
            if (FanProfilesSupported == false)
            {
                return null;
            }
            var fanCapabilityParameter = GetFanCapabilityParameter();
            var result = WMIWrapper.WMICall(FAN_PROFILE_REPORT, fanCapabilityParameter);

            if (result.Length >= RETURN_BYTE_NUM_SUPPORT && result[0] == NO_ERROR)
            {
                CurrentMode = (FanMode) result[5];
            }
            else
            {
                // A failed reply turns profile support off for the rest of the process, so this
                // method, GetCurrentFanSettings and SetFanCustom all return early afterwards.
                _fanProfilesSupported = false;
                return null;
            }

            return CurrentMode.ToString();
        }

        /// <summary>
        /// Returns a default AllFanSettings, whose fanSettings array is null, when profiles are
        /// unsupported; otherwise it reads the EC profile, detects fixed-duty mode, and decodes one
        /// record per fan.
        /// </summary>
        public static AllFanSettings GetCurrentFanSettings()
        {
            if (FanProfilesSupported == false)
            {
                return new AllFanSettings();
            }
            // The support check above has already run the probe, so FanCount and the EC version
            // are known before the data is decoded.
            var ecData = ECReadProfile();
            switch (CurrentEcVersion)
            {
                case ECVersion.ECNUC21:
                    // For ECNUC21, byte 12 equal to 1 marks fixed-duty mode, and byte 13 then
                    // holds the duty.
                    if (ecData[12] == 1)
                    {
                        CurrentFanDuty = ecData[13];
                        CurrentMode = FanMode.Fixed;
                    }
                    break;
                case ECVersion.ECNUC22:
                    // For ECNUC22, the high bit of byte 12 marks fixed mode and the low seven bits
                    // carry the duty; 0xB2 gives fixed mode with duty 0x32 = 50.
                    if ((ecData[12] & 0x80) == 0x80)
                    {
                        CurrentFanDuty = (uint) (ecData[12] & 0x7F);
                        CurrentMode = FanMode.Fixed;
                    }
                    break;
            }
            return FillFanSetting(ecData);
        }

        /// <summary>
        /// Matches the name against FanMode names exactly and case-sensitively; when no name
        /// matches, fanMode stays Reserve, so an unknown name is refused just like Reserve and
        /// Fixed.
        /// </summary>
        public static bool SetFanMode(string fanModeName)
        {
            var fanMode = FanMode.Reserve;
            var fanModes = Enum.GetValues(typeof(FanMode));
            foreach (FanMode temp in fanModes)
            {
                if (temp.ToString() == fanModeName)
                {
                    fanMode = temp;
                }
            }
            if (fanMode == FanMode.Reserve || fanMode == FanMode.Fixed)
            {
                return false;
            }
            // Reading SupportedFanModes also makes sure the probe ran, so _fanModeSupport and
            // _fanProfileList are filled before the bit test below.
            if (SupportedFanModes.Count() == 0) return false;
            bool found = false;
            // Tests the mode's own bit: Cool is 2, so the mask is 1 << 2 = 4. Fanless can pass
            // this test but has no stored profile, because only bits 0 to 3 are fetched.
            if ((_fanModeSupport & (1 << (int) fanMode)) != 0)
            {
                if (CurrentEcVersion == ECVersion.ECNUC21)
                {
                    // If the list holds several entries with the same name, the loop below keeps
                    // the last one.
                    var queryData = from profile in _fanProfileList
                                            where profile.name == fanModeName
                                            select profile;
                    byte[] data = new byte[90];
                    foreach (var item in queryData)
                    {
                        data = item.profile;
                        found = true;
                    }
                    if (!found)
                    {
                        return false;
                    }

                    // The stored profile must be a full 90-byte reply starting with NO_ERROR;
                    // CurrentMode changes before the write, so it reflects the request even if the
                    // driver call fails.
                    if (data.Length >= 90 && data[0] == NO_ERROR)
                    {
                        var parameters = new FanProfileWmi {Data = data};
                        CurrentMode = fanMode;
                        return ReadWriteControl.WriteFanProfile21(parameters);
                    }
                }
                else if (CurrentEcVersion == ECVersion.ECNUC22)
                {
                    var queryData = from profile in _fanProfileList
                                            where profile.name == fanModeName
                                            select profile;
                    byte[] data = new byte[90];
                    foreach (var item in queryData)
                    {
                        data = item.profile;
                        found = true;
                    }
                    if (!found)
                    {
                        return false;
                    }

                    if (data.Length >= 90 && data[0] == NO_ERROR)
                    {
                        var parameters = new FanProfileWmi {Data = data};
                        CurrentMode = fanMode;
                        // Only ECNUC21 and ECNUC22 have a profile writer here; any other EC
                        // version falls through to false.
                        return ReadWriteControl.WriteFanProfile22(parameters);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Packs each fan's twelve settings into a 14-byte record at offset 3 + i * 14, with the
        /// last two bytes zero. Fan 1's record therefore covers bytes 17 to 30, and bytes 0 to 2
        /// stay zero.
        /// </summary>
        public static bool SetFanCustom(AllFanSettings FanSettings)
        {
            // Reading the flag probes mode support first, which sets FanCount; without it no fan
            // is known and nothing is written.
            if (FanProfilesSupported == false)
            {
                return false;
            }
            var data = new byte[90];
            // fanSettings must hold at least FanCount entries; Configuration1 and Configuration2
            // are not copied.
            for (var i = 0; i < FanCount; i++)
            {
                data[3 + i * 14] = (byte) FanSettings.fanSettings[i].primaryInputSourceConfiguration;
                data[3 + i * 14 + 1] = FanSettings.fanSettings[i].PrimaryMaximumTemperature;
                data[3 + i * 14 + 2] = FanSettings.fanSettings[i].PrimaryMinimumTemperature;
                data[3 + i * 14 + 3] = FanSettings.fanSettings[i].PrimaryMinimumDuty;
                data[3 + i * 14 + 4] = FanSettings.fanSettings[i].PrimaryDutyIncrement;
                data[3 + i * 14 + 5] = FanSettings.fanSettings[i].PrimaryFanOffTemperature;
                data[3 + i * 14 + 6] = (byte) FanSettings.fanSettings[i].secondaryInputSourceConfiguration;
                data[3 + i * 14 + 7] = FanSettings.fanSettings[i].SecondaryMaximumTemperature;
                data[3 + i * 14 + 8] = FanSettings.fanSettings[i].SecondaryMinimumTemperature;
                data[3 + i * 14 + 9] = FanSettings.fanSettings[i].SecondaryMinimumDuty;
                data[3 + i * 14 + 10] = FanSettings.fanSettings[i].SecondaryDutyIncrement;
                data[3 + i * 14 + 11] = FanSettings.fanSettings[i].SecondaryFanOffTemperature;
                data[3 + i * 14 + 12] = 0;
                data[3 + i * 14 + 13] = 0;
            }

            var parameters = new FanProfileWmi {Data = data};
            switch (CurrentEcVersion)
            {
                case ECVersion.ECNUC21:
                    return ReadWriteControl.WriteFanProfile21(parameters);
                case ECVersion.ECNUC22:
                    return ReadWriteControl.WriteFanProfile22(parameters);
                default:
                    return false;
            }
        }

        /// <summary>
        /// fanNumber is zero-based: with FanCount 2, only fans 0 and 1 pass the range check.
        /// </summary>
        public static bool SetFixFanSpeed(uint fanNumber, uint duty)
        {
            if (duty >= MAX_FAN_DUTY)
                return false;
            // Reading the flag probes the fan features first, which sets FanCount.
            if (FanEcSupported == false)
                return false;
            if (fanNumber >= FanCount)
                return false;
            switch (CurrentEcVersion)
            {
                case ECVersion.ECNUC21:
                    return ReadWriteControl.ControlFanDuty((byte) fanNumber, (byte) duty, NucEcSection.UseEcSection21);
                case ECVersion.ECNUC22:
                    return ReadWriteControl.ControlFanDuty((byte) fanNumber, (byte) duty, NucEcSection.UseEcSection22);
                default:
                    return false;
            }
        }
        
        /// <summary>
        /// Sends the capability query and, on success, stores the fan count and bitmask. It names
        /// modes for bits 0 to 2 and fetches a profile for each set bit 0 to 3. With bitmask 0x0B
        /// the names are Quiet and Balanced, and profiles are fetched for Quiet, Balanced and
        /// Custom.
        /// </summary>
        private static List<string> GetSupportedFanModes()
        {
            var fanCapabilityParameter = GetFanCapabilityParameter();
            var result = WMIWrapper.WMICall(FAN_PROFILE_REPORT, fanCapabilityParameter);
            if (result.Length >= RETURN_BYTE_NUM_SUPPORT && result[0] == NO_ERROR)
            {
                FanCount = result[3];
                _fanModeSupport = result[4];
                for (var i = 0; i < 3; ++i)
                {
                    if ((_fanModeSupport & (1 << i)) != 0)
                        _supportedFanModes.Add(((FanMode) i).ToString());
                }
            }
            else
            {
                // A failed query returns a new empty list and leaves FanCount, the bitmask and
                // both lists as they were.
                return new List<string>();
            }

            for (var i = 0; i < 4; ++i)
            {
                if ((_fanModeSupport & (1 << i)) != 0)
                {
                    var fanProfilesParameter = GetModeProfile((FanMode) i);
                    var fanProfile = new FanProfile
                    {
                        name = ((FanMode) i).ToString(), profile = new byte[90]
                    };

                    // Only the first 90 bytes are copied; a shorter or failed reply leaves the
                    // profile all zero, but it is still listed under the mode name.
                    if (fanProfilesParameter.Length >= 90 && fanProfilesParameter[0] == NO_ERROR)
                    {
                        for (var j = 0; j < 90; ++j)
                        {
                            fanProfile.profile[j] = fanProfilesParameter[j];
                        }
                    }
                    _fanProfileList.Add(fanProfile);
                }
            }
            // Returns the field's own list, so a caller that assigns it back to _supportedFanModes
            // keeps the same object.
            return _supportedFanModes;
        }

        /// <summary>
        /// Runs the whole probe and sets both flags to non-null, so each flag getter calls it at
        /// most once. Mode discovery comes first because it also fills FanCount.
        /// </summary>
        private static void GetSupportedFanFeatures()
        {
            var fanNames = GetSupportedFanModes();
            _fanProfilesSupported = fanNames != null && fanNames.Count != 0;
            _currentECVersion = GetCurrentECVersion();
            _fanEcSupported = _currentECVersion == ECVersion.Reserve ? false : true;
        }

        /// <summary>
        /// Reading CurrentEcVersion may run the probe; ECElement and Reserve have no fan-speed path
        /// and return an empty list.
        /// </summary>
        public static List<FanSpeed> GetFanSpeed()
        {
            switch (CurrentEcVersion)
            {
                case ECVersion.ECNUC21:
                    return ReadWriteControl.ReadFanSpeed(NucEcSection.UseEcSection21);
                case ECVersion.ECNUC22:
                    return ReadWriteControl.ReadFanSpeed(NucEcSection.UseEcSection22);
                case ECVersion.ECBC:
                    // ReadFanSpeed reads ECBC data through section 21 and then shifts it by one
                    // byte.
                    return ReadWriteControl.ReadFanSpeed(NucEcSection.UseEcSectionBC);
                default:
                    return new List<FanSpeed>();
            }
        }

        /// <summary>
        /// Brings every layout to 14 bytes per fan before decoding. ECNUC22 data is used as it
        /// comes, and unknown versions decode a zero buffer.
        /// </summary>
        private static AllFanSettings FillFanSetting(byte[] EcData)
        {
            var fanSettings = new FanSetting[FanCount];
            var result = new AllFanSettings {fanSettings = fanSettings};
            byte[] dataBuffer;
            if (CurrentEcVersion == ECVersion.ECNUC21)
            {
                // The ECNUC21 layout has three extra bytes after fan 0's record, so bytes 14 to 16
                // are dropped and raw byte 17 becomes buffer byte 14.
                var temp1 = EcData.Take(14).ToArray();
                var temp2 = EcData.Skip(17).ToArray();
                dataBuffer = temp1.Concat(temp2).ToArray();
            }
            else if (CurrentEcVersion == ECVersion.ECNUC22)
            {
                dataBuffer = EcData;
            }
            else
            {
                dataBuffer = new byte[FanCount * 14];
            }
            for (var i = 0; i < FanCount; i++)
            {
                // fanSettings holds structs, so indexing assigns straight into the array element
                // rather than into a copy.
                result.fanSettings[i].primaryInputSourceConfiguration = (PrimaryInputSourceConfiguration)
                    dataBuffer[14 * i];
                result.fanSettings[i].PrimaryMaximumTemperature = dataBuffer[14 * i + 1];
                result.fanSettings[i].PrimaryMinimumTemperature = dataBuffer[14 * i + 2];
                result.fanSettings[i].PrimaryMinimumDuty = dataBuffer[14 * i + 3];
                result.fanSettings[i].PrimaryDutyIncrement = dataBuffer[14 * i + 4];
                result.fanSettings[i].PrimaryFanOffTemperature = dataBuffer[14 * i + 5];

                result.fanSettings[i].secondaryInputSourceConfiguration = (SecondaryInputSourceConfiguration)
                    dataBuffer[14 * i + 6];
                result.fanSettings[i].SecondaryMaximumTemperature = dataBuffer[14 * i + 7];
                result.fanSettings[i].SecondaryMinimumTemperature = dataBuffer[14 * i + 8];
                result.fanSettings[i].SecondaryMinimumDuty = dataBuffer[14 * i + 9];
                result.fanSettings[i].SecondaryDutyIncrement = dataBuffer[14 * i + 10];
                result.fanSettings[i].SecondaryFanOffTemperature = dataBuffer[14 * i + 11];
                if (_currentECVersion == ECVersion.ECNUC21)
                {
                    // ECNUC21 folds bytes 12 and 13 into one byte: byte 12 shifted left 7, ORed
                    // with byte 13, and truncated. Bytes 1 and 0x20 give 0xA0.
                    result.fanSettings[i].Configuration1 =
                        (byte) ((dataBuffer[14 * i + 12] << 7) | (dataBuffer[14 * i + 13]));
                    result.fanSettings[i].Configuration2 = 0;
                }
                else
                {
                    result.fanSettings[i].Configuration1 = dataBuffer[14 * i + 12];
                    result.fanSettings[i].Configuration2 = dataBuffer[14 * i + 13];
                }
            }
            return result;
        }

        private static byte[] ECReadProfile()
        {
            // Whatever the driver writes to its out argument is returned, also when its read
            // reported failure.
            return ReadWriteControl.ReadFanProfile().Data;
        }

        /// <summary>
        /// Takes the low three bits of capability byte 1, so the value is always 0 to 7. Byte 0x0B
        /// gives bits 011, which is 3 = ECBC, while 4 to 7 have no named member.
        /// </summary>
        private static ECVersion GetCurrentECVersion()
        {
            var platformCapabilityReport = GetPlatformCapabilityReport();
            var result = WMIWrapper.WMICall(PLATFORM_CAPABILITY_REPORT, platformCapabilityReport);

            if (result.Length >= 54 && result[0] == NO_ERROR)
            {
                // The BitArray round trip yields the same value as result[1] & 7.
                var ecVersion = new BitArray(new[] {result[1]});
                var ecVersionBits = new BitArray(new[] {ecVersion[0], ecVersion[1], ecVersion[2]});
                var returnVal = new byte[1];
                ecVersionBits.CopyTo(returnVal, 0);
                return (ECVersion) returnVal[0];
            }
            return ECVersion.Reserve;
        }

        private static byte[] GetModeProfile(FanMode fanMode)
        {
            var fanProfileQueryParameters = GetFanReportParameter(fanMode);
            var result = WMIWrapper.WMICall(FAN_PROFILE_REPORT, fanProfileQueryParameters);

            // A profile reply is accepted from 82 bytes; GetSupportedFanModes still copies a
            // profile only when the reply has at least 90.
            if (result.Length >= 82 && result[0] == NO_ERROR)
            {
                return result;
            }
            return new byte[0];
        }

        /// <summary>
        /// The four bytes become the WMI command word in WMIWrapper; for Cool, {2, 2, 2, 0} is
        /// 0x00020202 on a little-endian machine.
        /// </summary>
        private static byte[] GetFanReportParameter(FanMode fanMode)
        {
            return new byte[] { FAN_PROFILE_QUERY, FAN_PROFILE_QUERY, (byte) fanMode, 0 };
        }

        private static byte[] GetFanCapabilityParameter()
        {
            // {2, 1, 0, 0}, which the same packing turns into 0x102.
            return new byte[] { FAN_PROFILE_QUERY, PLATFORM_CAPABILITY_QUERY, 0, 0 };
        }

        private static byte[] GetPlatformCapabilityReport()
        {
            return new byte[] { PLATFORM_CAPABILITY_QUERY, 0, 0, 0 };
        }

        private enum SubFunctionNumber : byte
        {
            QueryFanControlCapability = 1,
            FanProfileReport
        }

        /// <summary>
        /// The MarshalAs size applies only when the struct is marshalled; the managed array is
        /// created with FanCount elements.
        /// </summary>
        public struct AllFanSettings
        {
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray,
                SizeConst = 6)]
            public FanSetting[] fanSettings;
        }

    }

    /// <summary>
    /// One mode's name and its 90-byte WMI profile reply, which SetFanMode writes back unchanged.
    /// </summary>
    public struct FanProfile
    {
        public string name;
        public byte[] profile;
    }

    /// <summary>
    /// Members 0 to 3 match the three-bit field that GetCurrentECVersion reads; Reserve lies
    /// outside that range and marks an unknown version.
    /// </summary>
    public enum ECVersion : byte
    {
        ECNUC21 = 0,
        ECNUC22,
        ECElement,
        ECBC,
        Reserve = 0xFF
    }

    /// <summary>
    /// Power-limit facade. Profiles are read once over WMI and cached, and every apply reads the
    /// register, replaces the PL1, PL2 and Tau fields, and writes the whole value back.
    /// </summary>
    public static class PowerLevelControl
    {
        public static byte NO_ERROR = 0;
        public static byte FUNCTION_NOT_SUPPORTED = 0xE1;
        public static byte UNDEFINED_DEVICE = 0xE2;
        public static byte EC_NO_RESPONSE = 0xE3;
        public static byte INVALID_PARAMETER = 0xE4;
        public static byte UNEXPECTED_ERROR = 0xEF;
        public static readonly string TURBO_BOOST_PROFILE = "PlatformConfigurationAccessV1";
        private const byte TURBO_BOOST_PROFILE_READ = 1;
        /// <summary>
        /// The reply holds 35-byte profile records from offset 4. Each record has a 31-byte name,
        /// then PL1 at 32, PL2 at 33 and Tau at 34; byte 31 is not read.
        /// </summary>
        private const int STRING_START_INDEX = 4;
        private const int PROFILE_LENGTH = 35;
        private const int TOTAL_PROFILE_LENGTH = 256;
        private const int PROFILE_NAME_LENGTH = 31;
        private const int PROFILE_NUMBER_INDEX = 3;
        private const int PROFILE_OFFSET_INDEX = 4;
        private const int PL1_OFFSET_INDEX = 32;
        private const int PL2_OFFSET_INDEX = 33;
        private const int TAU_OFFSET_INDEX = 34;
        private const int CURRENT_BIOS_SETTING = 0;

        /// <summary>
        /// PL1 is written shifted left by 3, so profile value 15 becomes 120 in bits 0 to 13.
        /// </summary>
        private static readonly ulong _pl1BitMask = 0x3FFF; //14 bits
        /// <summary>
        /// Bits 32 to 45; PL2 is written shifted left 35, which is the value times 8 placed at bit
        /// 32.
        /// </summary>
        private static readonly ulong _pl2BitMask = 0x3FFF00000000; //14 bits

        /// <summary>
        /// Bits 17 to 23, seven bits, holding the register code from _tauTable; code 14 becomes 14
        /// &lt;&lt; 17 = 0x1C0000.
        /// </summary>
        private static readonly ulong _tauBitMask = 0xFE0000;

        /// <summary>
        /// Both tables have boxed int keys, so every lookup must pass an int; a boxed byte key
        /// would never match.
        /// </summary>
        private static readonly Hashtable _tauTable = BuildTauTable();
        private static readonly Hashtable _tauTableInv = BuildTauTableInverse();

        /// <summary>
        /// Name of the profile whose first byte was 128; it stays null when no profile carried that
        /// marker.
        /// </summary>
        private static string _currentBiosPowerLevel;
        private static PowerProfile _currentPowerProfile;
        /// <summary>
        /// True once a parse finishes without an exception, including a reply that was too short to
        /// parse.
        /// </summary>
        private static bool _gotTurboProfile = false;
        /// <summary>
        /// Appended to on each parse run and returned directly by GetSupportedPowerProfiles.
        /// </summary>
        private static readonly List<PowerProfile> _powerProfile = new List<PowerProfile>();
        /// <summary>
        /// "none" until a profile or custom setting is applied.
        /// </summary>
        public static string CurrentLevel { get; private set; } = "none";
        private static int _profileNum = 0;
        private static bool? _powerLevelControlSupported;

        public static bool? PowerLevelControlSupported
        {
            get
            {
                if (_powerLevelControlSupported == null)
                {
                    GetTurboBoostProfile();
                }
                return _powerLevelControlSupported;
            }
        }

        /// <summary>
        /// Finds the profile by exact name, with the last match winning, and rewrites the three
        /// register fields from its bytes. It returns false if the profile is unknown or the driver
        /// read or write fails.
        /// </summary>
        public static bool ApplyBiosPowerProfile(string PowerProfileName)
        {
            if (PowerLevelControlSupported == false)
            {
                return false;
            }
            // The support check usually runs the parse already; this only re-runs it after a parse
            // that threw.
            if (!_gotTurboProfile)
            {
                GetTurboBoostProfile();
            }

            ulong PL1 = 0;
            ulong PL2 = 0;
            ulong Tau = 0;
            bool found = false;
            var queryData = from profile in _powerProfile
                                    where profile.Name == PowerProfileName
                                    select profile;
            foreach (var item in queryData)
            {
                PL1 = item.PL1;
                PL2 = item.PL2;
                Tau = item.Tau;
                found = true;
            }
            if (!found)
            {
                return false;
            }
            // CurrentLevel is set before the register is read and written, so it changes even
            // when either fails.
            CurrentLevel = PowerProfileName;
            // A register that could not be read is not written back: its other fields would be
            // cleared.
            if (!ReadWriteControl.ReadPowerLimit(out var currentPowerLimit))
            {
                return false;
            }
            // & binds tighter than |, so the old field is cleared before the new value is ORed in.
            // PL1 is a byte, so PL1 << 3 is at most 2040 and stays inside the field; 28 becomes
            // 0xE0.
            currentPowerLimit = currentPowerLimit & ~_pl1BitMask | (PL1 << 3);
            // A byte shifted left 35 lands in bits 35 to 42, inside the PL2 mask.
            currentPowerLimit = currentPowerLimit & ~_pl2BitMask | (PL2 << 35);
            object temp;
            // Tau is a byte, so it is cast to int to match the table's boxed int keys.
            if (_tauTable.ContainsKey((int) Tau))
            {
                //convert our reported table value to register value
                temp = _tauTable[(int) Tau];
            }
            else
            {
                //if we didn't find in our table, go to default
                temp = 14;
            }
            var tauInt = Convert.ToInt32(temp);
            // The largest table code is 111, and 111 << 17 is 0xDE0000, which stays inside the Tau
            // mask.
            currentPowerLimit = currentPowerLimit & ~_tauBitMask | (uint) (tauInt << 17);
            return ReadWriteControl.WritePowerLimit(currentPowerLimit);
        }

        /// <summary>
        /// Same read-modify-write as ApplyBiosPowerProfile, using caller values in profile units:
        /// PL1 and PL2 are multiplied by 8, and Tau must be a table key. CurrentLevel becomes
        /// "Custom" before the register is read.
        /// </summary>
        public static bool SetCustomPowerSetting(PowerSetting powerSetting)
        {
            if (PowerLevelControlSupported == false)
            {
                return false;
            }
            ulong PL1 = powerSetting.PL1;
            ulong PL2 = powerSetting.PL2;
            var Tau = powerSetting.Tau;
            CurrentLevel = "Custom";
            if (!ReadWriteControl.ReadPowerLimit(out var currentPowerLimit))
            {
                return false;
            }
            currentPowerLimit = currentPowerLimit & ~_pl1BitMask | (PL1 << 3);
            currentPowerLimit = currentPowerLimit & ~_pl2BitMask | (PL2 << 35);
            object temp;
            if (_tauTable.ContainsKey(Tau))
            {
                //convert our reported table value to register value
                temp = _tauTable[Tau];
            }
            else
            {
                //if we didn't find it in our table, go to a default
                temp = 14;
            }
            var tauInt = Convert.ToInt32(temp);
            currentPowerLimit = currentPowerLimit & ~_tauBitMask | (uint) (tauInt << 17);

            return ReadWriteControl.WritePowerLimit(currentPowerLimit);
        }

        /// <summary>
        /// Returns an empty string when control is unsupported and null when no profile was marked
        /// as current.
        /// </summary>
        public static string GetCurrentBiosModeName()
        {
            if (PowerLevelControlSupported == false)
            {
                return "";
            }
            if (!_gotTurboProfile)
            {
                GetTurboBoostProfile();
            }
            return _currentBiosPowerLevel;
        }

        /// <summary>
        /// Decodes the register even without a support check: it masks each field, undoes the
        /// shift, and maps the Tau code back through the inverse table.
        /// </summary>
        public static PowerSetting GetCurrentPowerSettings()
        {
            var powerSetting = new PowerSetting();
            if (!_gotTurboProfile)
            {
                GetTurboBoostProfile();
            }
            // The limits are decoded from what the driver gives back, also when its read failed.
            ReadWriteControl.ReadPowerLimit(out var rawPowerLimit);
            // Bits 0 to 13 shifted right 3 turn a field value of 0xE0 back into 28.
            powerSetting.PL1 = (uint) (rawPowerLimit & _pl1BitMask) >> 3;
            //Bios reports PL in .125w increments, so when passing to OS for custom mode must *8
            powerSetting.PL2 = (uint) ((rawPowerLimit & _pl2BitMask) >> PL1_OFFSET_INDEX) >> 3;
            // The seven Tau bits give the register code; code 14 maps back to 16, and a code
            // missing from the table gives 0.
            var tauVal = (uint) ((rawPowerLimit & _tauBitMask) >> 17);
            if (_tauTableInv.ContainsKey((int) tauVal))
            {
                powerSetting.Tau = (int) _tauTableInv[(int) tauVal];
            }
            else
            {
                //if we didn't find it in our table, go to a default
                powerSetting.Tau = 0;
            }

            return powerSetting;
        }

        /// <summary>
        /// Returns the cached list itself, so a caller that changes it changes what later lookups
        /// see.
        /// </summary>
        public static List<PowerProfile> GetSupportedPowerProfiles()
        {
            if (PowerLevelControlSupported == false)
            {
                return new List<PowerProfile>();
            }
            if (!_gotTurboProfile)
            {
                GetTurboBoostProfile();
            }
            return _powerProfile;
        }

        /// <summary>
        /// The read command packs to the WMI command word 1.
        /// </summary>
        private static byte[] GetTurboBoostProfileParameter()
        {
            return new byte[] { TURBO_BOOST_PROFILE_READ, 0, 0, 0 };
        }

        /// <summary>
        /// Parses three fixed profile slots: i takes 4, 39 and 74, because the loop stops below 3 *
        /// 35 + 4 - 1 = 108. An empty reply marks control unsupported, while any non-empty reply
        /// marks it supported, even when it is short or reports an error.
        /// </summary>
        private static void GetTurboBoostProfile()
        {
            var turboBoostProfileParameter = GetTurboBoostProfileParameter();
            var result = WMIWrapper.WMICall(TURBO_BOOST_PROFILE, turboBoostProfileParameter);
            if (result.Count() == 0)
            {
                _powerLevelControlSupported = false;
                return;
            }
            _powerLevelControlSupported = true;
            _profileNum = 3;
            try
            {
                if (result.Length >= TOTAL_PROFILE_LENGTH && result[0] == NO_ERROR)
                {
                    for (var i = STRING_START_INDEX;
                        i < ((_profileNum * PROFILE_LENGTH) + STRING_START_INDEX)-1;
                        i += PROFILE_LENGTH)
                    {
                        var profileName =
                            System.Text.Encoding.ASCII.GetString(
                                result.Skip(i).Take(PROFILE_NAME_LENGTH).ToArray());
                        // ASCII decoding turns bytes above 127 into '?', so removing '?' also
                        // drops a marker byte 128 from the start of a name.
                        profileName = profileName.Replace("\0", "");
                        profileName = profileName.Replace("?", "");
                        if (profileName != "")
                        {
                            var profile = new PowerProfile
                            {
                                Name = profileName, PL1 = result[PL1_OFFSET_INDEX + i],
                                PL2 = result[PL2_OFFSET_INDEX + i], Tau = result[TAU_OFFSET_INDEX + i]
                            };
                            // A Tau with no table entry takes the default register value 14 that
                            // ApplyBiosPowerProfile writes for it, so the profile is still kept.
                            profile.TauHt = Convert.ToInt32(_tauTable[(int) profile.Tau] ?? 14);
                            _powerProfile.Add(profile);
                            // A first record byte of 128 marks the profile the firmware currently
                            // uses.
                            if (result[i] == 128)
                            {
                                _currentBiosPowerLevel = profileName;
                                _currentPowerProfile = profile;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                return;
            }
            _gotTurboProfile = true;
        }

        /// <summary>
        /// Maps a reported Tau value to the seven-bit code written at bit 17; every code is at most
        /// 111, so it fits the mask.
        /// </summary>
        private static Hashtable BuildTauTable()
        {
            return new Hashtable
            {
                {1, 10},
                {2, 11},
                {3, 75},
                {4, 12},
                {5, 44},
                {6, 76},
                {7, 108},
                {8, 13},
                {10, 45},
                {12, 77},
                {14, 109},
                {16, 14},
                {20, 46},
                {24, 78},
                {28, 110},
                {32, 15},
                {40, 47},
                {48, 79},
                {56, 111},
                {64, 16}
            };
        }
        
        /// <summary>
        /// Mirrors BuildTauTable pair for pair, so a change to one table needs the same change in
        /// the other.
        /// </summary>
        private static Hashtable BuildTauTableInverse()
        {
            return new Hashtable
            {
                {10, 1},
                {11, 2},
                {75, 3},
                {12, 4},
                {44, 5},
                {76, 6},
                {108, 7},
                {13, 8},
                {45, 10},
                {77, 12},
                {109, 14},
                {14, 16},
                {46, 20},
                {78, 24},
                {110, 28},
                {15, 32},
                {47, 40},
                {79, 48},
                {111, 56},
                {16, 64}
            };
        }
    }

    /// <summary>
    /// PL1, PL2 and Tau are raw reply bytes; TauHt is the register code looked up for Tau, or 14
    /// when Tau is missing from the table.
    /// </summary>
    public struct PowerProfile
    {
        public string Name { get; set; }
        public byte PL1 { get; set; }
        public byte PL2 { get; set; }
        public byte Tau { get; set; }
        public int TauHt { get; set; }
    }

    /// <summary>
    /// The same units as PowerProfile: PL1 and PL2 are multiplied by 8 when written, and Tau is a
    /// key of the Tau table.
    /// </summary>
    public struct PowerSetting
    {
        public uint PL1 { get; set; }
        public uint PL2 { get; set; }
        public int Tau { get; set; }
    }

    /// <summary>
    /// Static wrapper around one DriverControl instance; most calls create and start it on first
    /// use, while Dispose and GetDriverStatus expect Start to have run.
    /// </summary>
    public static class ReadWriteControl
    {
        private const uint COMMAND_PORT = 102;
        private const uint DATA_PORT = 98;
        private const uint EC_OUTPUT_BUF_FULL = 1;
        private const uint EC_INPUT_BUF_FULL = 2;
        private const byte EC_READ = 128;
        private const byte EC_WRITE = 129;
        private const byte FAN_SPEED_HIGH_ADDR = 27;
        private const byte FAN_SPEED_LOW_ADDR = 28;
        /// <summary>
        /// ReadFanSpeed reads six three-byte records, so the driver data must hold at least 18
        /// bytes.
        /// </summary>
        private const int MAX_FAN_COUNT = 6;


        private static DriverControl driverControl;

        public static bool Start()
        {
            // Each call replaces the instance held in the field.
            driverControl = new DriverControl();
            return driverControl.InitializeDriver();
        }

        public static bool Dispose()
        {
            return driverControl.UninitializeDriver();
        }

        public static bool GetDriverStatus()
        {
            return driverControl.ReadDriverStatusFun();
        }

        public static List<FanSpeed> ReadFanSpeed(NucEcSection ecSection)
        {
            byte selectEcSection;
            if (ecSection == NucEcSection.UseEcSectionBC)
            {
                // ECBC data is read through section 21, and the Data array is then moved one byte
                // left below.
                selectEcSection = (byte) NucEcSection.UseEcSection21;
            }
            else
            {
                selectEcSection = (byte) ecSection;
            }
            if (driverControl == null)
                Start();
            FanSpeedStruct profileData = new FanSpeedStruct();
            if (driverControl.GetFanSpeed(out profileData, selectEcSection))
            {
                if (ecSection == NucEcSection.UseEcSectionBC)
                {
                    // Drops the first byte and appends a zero, so the records start one byte later
                    // than in section 21 data while the length stays the same.
                    profileData.Data = profileData.Data.Skip(1).Concat(new List<byte>() {0}).ToArray();
                }   
                List<FanSpeed> fanspeed= new List<FanSpeed>();
                // Each fan uses three bytes: type, speed high byte, speed low byte. For example,
                // 0x12 and 0x34 give 0x1234 = 4660. Fans of type NotConnected are dropped.
                for (int i = 0; i < MAX_FAN_COUNT; i++)
                {
                    FanSpeed fan = new FanSpeed()
                    {
                        name = "Fan" + (i + 1).ToString(),
                        type = ((FanType)profileData.Data[i * 3]),
                        speed = ((uint)(profileData.Data[i * 3 + 2] + profileData.Data[i * 3 + 1] * Math.Pow(2, 8)))
                    };
                    if (fan.type!=FanType.NotConnected)
                    {
                        fanspeed.Add(fan);
                    }
                }
                return fanspeed;
            }
            return new List<FanSpeed>();
        }

        public static bool ControlFanDuty(byte fanNumber, byte duty, NucEcSection ecSection)
        {
            if (driverControl == null)
                Start();
            // Together with the caller's check, only duties 1 to 99 reach the driver.
            if (duty >= 100 || duty <= 0)
                return false;
            FanDuty profileData = new FanDuty
            {
                fanDuty = duty,
                fanNumber = fanNumber,
                nucEcSection = (byte) ecSection
            };
            return driverControl.SetFanSpeed(profileData);
        }

        /// <summary>
        /// The 64-bit register image that PowerLevelControl reads, edits field by field and writes
        /// back.
        /// </summary>
        public static bool ReadPowerLimit(out ulong PowerLimit)
        {
            if (driverControl == null)
                Start();
            // False when the driver could not read the register.
            return driverControl.ReadPowerLimit(out PowerLimit);
        }

        public static bool WritePowerLimit(ulong data)
        {
            if (driverControl == null)
                Start();
            return driverControl.WritePowerLimit(data);
        }

        public static FanProfileEC ReadFanProfile()
        {
            if (driverControl == null)
                Start();
            // The out argument below replaces this 94-byte buffer, and the driver's success result
            // is not checked.
            var profileData = new FanProfileEC { Data = new byte[94] };
            driverControl.ReadFanProfile(out profileData);
            return profileData;
        }

        public static bool WriteFanProfile21(FanProfileWmi fanProfile)
        {
            if (driverControl == null)
                Start();
            // Expects the 90-byte layout with one 14-byte record per fan from offset 3.
            return driverControl.WriteFanProfileNUC21(fanProfile);
        }

        public static bool WriteFanProfile22(FanProfileWmi fanProfile)
        {
            if (driverControl == null)
                Start();
            return driverControl.WriteFanProfileNUC22(fanProfile);
        }
    }


    internal static class WMIWrapper
    {
        /// <summary>
        /// Reads the first four request bytes as a uint in the machine's byte order, so {2, 1, 0,
        /// 0} becomes 258 on little-endian hardware. Any exception, including a request shorter
        /// than four bytes, ends in an empty array.
        /// </summary>
        public static byte[] WMICall(string CommandName, byte[] Parameters)
        {
            var @params = new object[1];
            System.Management.ManagementClass indicationClass = null;
            try
            {
                @params[0] = BitConverter.ToUInt32(Parameters, 0);

                var connection = new System.Management.ConnectionOptions();
                var scope = new System.Management.ManagementScope(@"root\WMI", connection);
                var path = new System.Management.ManagementPath("CISD_WMI");
                indicationClass = new System.Management.ManagementClass(scope, path, null);
                var inParms = indicationClass.Methods[CommandName].InParameters;
                inParms["Cmd"] = @params[0];
                // Invokes the method on the first instance only; with no instances the loop never
                // runs, and an empty array is returned.
                foreach (System.Management.ManagementObject mo in indicationClass.GetInstances())
                {
                    return ParseResult(mo.InvokeMethod(CommandName, inParms, null));
                }
            }
            catch (Exception) { }
            finally
            {
                indicationClass?.Dispose();
            }

            return new byte[0];
        }

        /// <summary>
        /// Looks for the output property "Data", which must be an embedded object, and returns its
        /// "Bytes" value when that is a byte array. A null in either place throws inside WMICall's
        /// try block and also ends as an empty array.
        /// </summary>
        private static byte[] ParseResult(System.Management.ManagementBaseObject result)
        {
            foreach (System.Management.PropertyData Object in result.Properties)
            {
                if (Object.Name.Equals("Data"))
                {
                    foreach (System.Management.PropertyData objProperty in
                        (Object.Value as System.Management.ManagementBaseObject).Properties)
                    {
                        if (objProperty.Name.Equals("Bytes"))
                        {
                            return (objProperty.Value.GetType() == typeof(byte[]))
                                ? (byte[]) (objProperty.Value)
                                : new byte[0];
                        }
                    }
                    return new byte[0];
                }
            }
            return new byte[0];
        }
    }

    /// <summary>
    /// Each member's numeric value doubles as its bit position in the capability bitmask and as
    /// request byte 2 of a profile query; Quiet is 0 and Fanless is 5.
    /// </summary>
    public enum FanMode : uint
    {
        Quiet,
        Balanced,
        Cool,
        Custom,
        Fixed,
        Fanless,
        Reserve = 7
    }

    /// <summary>
    /// Passed to the driver as is, so the field order defines the layout; nucEcSection holds the
    /// NucEcSection value as one byte.
    /// </summary>
    public struct FanDuty
    {
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] public byte nucEcSection;
        public byte fanNumber;
        public byte fanDuty;
    }

    public struct FanSpeed
    {
        public string name;
        public FanType type;
        /// <summary>
        /// Built from a high and a low byte, so it ranges from 0 to 65535.
        /// </summary>
        public uint speed;
    }

    /// <summary>
    /// One fan's 14-byte record: the primary and secondary input source, each with its
    /// temperature range, minimum duty, duty increment and fan-off temperature, then two
    /// configuration bytes.
    /// </summary>
    public struct FanSetting
    {
        public PrimaryInputSourceConfiguration primaryInputSourceConfiguration;
        public byte PrimaryMaximumTemperature;
        public byte PrimaryMinimumTemperature;
        public byte PrimaryMinimumDuty;
        public byte PrimaryDutyIncrement;
        public byte PrimaryFanOffTemperature;
        public SecondaryInputSourceConfiguration secondaryInputSourceConfiguration;
        public byte SecondaryMaximumTemperature;
        public byte SecondaryMinimumTemperature;
        public byte SecondaryMinimumDuty;
        public byte SecondaryDutyIncrement;
        public byte SecondaryFanOffTemperature;
        /// <summary>
        /// For ECNUC21, FillFanSetting packs bytes 12 and 13 into this field and sets
        /// Configuration2 to 0.
        /// </summary>
        public byte Configuration1;
        public byte Configuration2;
    }

    /// <summary>
    /// The input source byte of a fan record, kept as the firmware gives it.
    /// </summary>
    public enum PrimaryInputSourceConfiguration : byte
    {
    }

    /// <summary>
    /// Also has no named members, so any record byte casts in and ToString shows the number.
    /// </summary>
    public enum SecondaryInputSourceConfiguration : byte
    {
    }

    /// <summary>
    /// A fan profile in the 90-byte layout the WMI profile query returns: [0] status, then one
    /// 14-byte record per fan from offset 3.
    /// </summary>
    public struct FanProfileWmi
    {
        /// <summary>
        /// SetFanCustom builds this with bytes 0 to 2 zero, while SetFanMode passes the stored
        /// reply, whose byte 0 is its status.
        /// </summary>
        public byte[] Data;
    }
}
