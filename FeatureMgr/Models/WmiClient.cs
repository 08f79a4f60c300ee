/*
 * Reads the platform's feature list from a WMI method and turns it into Feature objects.
 * GetSupportedFeatures calls QueryPlatformCapability, which sends command 1 through WMICall to the
 * PlatformCapabilityReport method of the CISD_WMI class in root\WMI, and ParseResults pulls the
 * raw bytes out of the nested Data.Bytes property. The reply must be long enough and have a zero
 * status byte; its 48 bytes after a 3-byte header are cut into 16 three-byte records, one for each
 * offset IndexToTypeConverter knows. A record yields a Feature only when its support bit is set.
 * Any failure along the way ends in an empty array and so an empty feature list.
 */
using Infrastructure.Models;
using FeatureMgr.Interfaces;
using Prism.Logging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Management;
using System.Text;

namespace FeatureMgr.Models
{
    public class WmiClient : IWmiClient
    {
        /// <summary>
        /// Name of the WMI method invoked, also used to look up that method's in-parameters.
        /// </summary>
        private const string PLATFORM_CAPABILITY_REPORT_NAME = "PlatformCapabilityReport";
        /// <summary>
        /// Minimum accepted reply length: 3 header bytes plus 48 record bytes, that is 16 records
        /// of 3 bytes each.
        /// </summary>
        private static readonly int PLATFORM_CAPABILITY_RESULTS_LENGTH = 51;
        /// <summary>
        /// Status codes for the first reply byte; of these only NO_ERROR is compared against in
        /// this class.
        /// </summary>
        public static byte NO_ERROR = 0x00;
        public static byte FUNCTION_NOT_SUPPORTED = 0xe1;
        public static byte UNDEFINED_DEVICE = 0xe2;
        public static byte EC_NO_RESPONSE = 0xe3;
        public static byte INVALID_PARAMETER = 0xe4;
        public static byte UNEXPECTED_ERROR = 0xef;

        private readonly ILoggerFacade _logger;

        public WmiClient(ILoggerFacade logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// When the query fails the byte array is empty, the loop never runs and an empty list
        /// comes back.
        /// </summary>
        public List<Feature> GetSupportedFeatures()
        {
            List<Feature> features = new List<Feature>();
            byte[] bytes = QueryPlatformCapability();
            // The array is either 48 bytes or empty, so i + 2 stays in range; i itself is passed
            // on as the record's offset.
            for (int i = 0; i < bytes.Length; i += 3)
            {
                Feature feature = BytesToFeatureConverter(i, bytes[i], bytes[i + 1], bytes[i + 2]);
                if (feature != null)
                {
                    features.Add(feature);
                }
            }

            return features;
        }

        /// <summary>
        /// The byte offset, not the feature's position, picks the type, so offset 6 maps to KeyboardLedIndividualKeyControl.
        /// </summary>
        private Feature BytesToFeatureConverter(int FeatureTypeIndex, byte FeatureSupported, byte Interfaces, byte DisplayPriority)
        {
            // Unsupported records give null, which the caller skips instead of adding.
            if (!SupportedBitsToBoolConverter(new BitArray(new byte[] { FeatureSupported })))
            {
                return null;
            }
            else
            {
                FeatureType Type = IndexToTypeConverter(FeatureTypeIndex);
                List<FeatureInterfaceType> InterfaceTypes = BitsToInterfacesConverter(new BitArray(new byte[] { Interfaces }));
                // The high nibble is the region and the low nibble the priority: 0x21 (33) gives
                // region 2, priority 1.
                int Region = DisplayPriority / 16;
                int Priority = DisplayPriority % 16;
                return new Feature(Type, InterfaceTypes, Region, Priority);
            }
        }

        /// <summary>
        /// A BitArray built from one byte numbers its bits from the least significant, so index 7
        /// is the 0x80 bit; any support byte of 0x80 or higher counts as supported.
        /// </summary>
        private static bool SupportedBitsToBoolConverter(BitArray SupportedBits)
        {
            if (SupportedBits.Length < 8)
            {
                return false;
            }
            return SupportedBits[7];
        }

        /// <summary>
        /// Offsets other than the sixteen multiples of 3 from 0 to 45 map to FeatureType.Error
        /// rather than throwing.
        /// </summary>
        private FeatureType IndexToTypeConverter(int Index)
        {
            switch (Index)
            {
                case 0:
                    return FeatureType.ChassisLed;
                case 3:
                    return FeatureType.KeyboardLedSingleColor;
                case 6:
                    return FeatureType.KeyboardLedIndividualKeyControl;
                case 9:
                    return FeatureType.LightbarSingleColor;
                case 12:
                    return FeatureType.LightbarMultiColor;
                case 15:
                    return FeatureType.CpuPowerMode;
                case 18:
                    return FeatureType.dGpuPowerMode;
                case 21:
                    return FeatureType.FanPowerMode;
                case 24:
                    return FeatureType.SystemMonitor;
                case 27:
                    return FeatureType.DisplaySettings;
                case 30:
                    return FeatureType.KeyWinLock;
                case 33:
                    return FeatureType.KeyFnLock;
                case 36:
                    return FeatureType.KeyNumPad;
                case 39:
                    return FeatureType.KeyOSD;
                case 42:
                    return FeatureType.NucWakeSleepSettings;
                case 45:
                    return FeatureType.UserPresence;
                default:
                    return FeatureType.Error;
            }
        }

        /// <summary>
        /// Each set bit i of the interfaces byte adds (FeatureInterfaceType)i, lowest bit first:
        /// 0x05 gives types 0 and 2, and 0x00 gives an empty list.
        /// </summary>
        private List<FeatureInterfaceType> BitsToInterfacesConverter(BitArray bits)
        {
            List<FeatureInterfaceType> retVal = new List<FeatureInterfaceType>();
            for (int i = 0; i < bits.Length; i++)
            {
                if (bits[i])
                {
                    retVal.Add((FeatureInterfaceType)i);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Sends command 1 followed by three zero bytes and returns the 48 bytes after the header,
        /// or an empty array when the reply is null, shorter than 51 bytes or carries a nonzero
        /// status byte.
        /// </summary>
        private byte[] QueryPlatformCapability()
        {
            byte CommandName = 1;
            byte[] Parameters = new byte[4] { CommandName, 0, 0, 0 };
            byte[] rawResults = WMICall(PLATFORM_CAPABILITY_REPORT_NAME, Parameters);
            if (rawResults != null && rawResults.Length >= PLATFORM_CAPABILITY_RESULTS_LENGTH
                && rawResults[0] == NO_ERROR)
            {
                byte count = rawResults[1];
                byte priority = rawResults[2];
                byte[] data = new byte[PLATFORM_CAPABILITY_RESULTS_LENGTH - 3];
                // Bytes past offset 50 in a longer reply are ignored.
                Array.Copy(rawResults, 3, data, 0, PLATFORM_CAPABILITY_RESULTS_LENGTH - 3);
                return data;
            }
            return new byte[0];
        }

        private byte[] WMICall(string CommandName, byte[] Parameters)
        {
            object[] cmdBuf = new object[1];
            ManagementClass managementClass = null;
            try
            {
                // The four parameter bytes become one UInt32 in the machine's byte order, so on
                // little-endian hardware byte 0 is the low byte and { 1, 0, 0, 0 } gives 1.
                cmdBuf[0] = BitConverter.ToUInt32(Parameters, 0);
                StringBuilder cmdLine = new StringBuilder();
                ConnectionOptions connectionRoot = new ConnectionOptions();
                ManagementScope scopeRoot = new ManagementScope(@"root\WMI", connectionRoot);
                ManagementPath pathRoot = new ManagementPath("CISD_WMI");
                managementClass = new ManagementClass(scopeRoot, pathRoot, null);
                // The in-parameter object comes from the method's definition and is filled with
                // the Cmd value before the call.
                ManagementBaseObject managementBaseObject = managementClass.Methods[CommandName].InParameters;
                managementBaseObject["Cmd"] = cmdBuf[0];

                // Only the first instance is invoked and its parsed reply returned at once; with
                // no instances control falls through to the empty array.
                foreach (ManagementObject managementObject in managementClass.GetInstances())
                {
                    ManagementBaseObject results = managementObject.InvokeMethod(CommandName, managementBaseObject, null);

                    return ParseResults(results);
                }

            }
            catch (Exception ex)
            {
                // Errors are logged, not rethrown, so callers just see an empty array.
                _logger.Log(SeltezaDebugLogger.ExceptionMessageFormatter(ex), Category.Exception, Priority.High);
            }
            finally
            {
                // Runs even when the constructor failed, so managementClass may still be null.
                managementClass?.Dispose();
            }

            return new byte[0];
        }

        /// <summary>
        /// Looks for the Data property, an embedded object, and returns its Bytes property when
        /// that holds a byte array; a missing Data, a missing Bytes or any other value type gives
        /// an empty array.
        /// </summary>
        private byte[] ParseResults(ManagementBaseObject results)
        {
            foreach (PropertyData propertyData in results.Properties)
            {
                if (propertyData.Name.Equals("Data"))
                {

                    ManagementBaseObject data = (ManagementBaseObject)propertyData.Value;
                    foreach (PropertyData innerProperty in data.Properties)
                    {
                        if (innerProperty.Name.Equals("Bytes"))
                        {
                            if (innerProperty.Value.GetType() == typeof(Byte[]))
                            {
                                return (byte[])innerProperty.Value;
                            }
                            else
                            {
                                return new byte[0];
                            }
                        }
                    }
                    return new byte[0];
                }
            }
            return new byte[0];
        }
    }
}
