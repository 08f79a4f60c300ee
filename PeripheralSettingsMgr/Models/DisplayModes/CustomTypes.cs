/*
 * Holds monitor capability flags and a color temperature enumeration whose Description attributes
 * give each kelvin value as plain text.
 */
using System.Xml.Serialization;

namespace PeripheralSettingsMgr.Models.DisplayModes
{
    /// <summary>
    /// Because this is a struct, a default instance reports every capability as unsupported, since
    /// each bool field starts as false.
    /// </summary>
    public struct MonitorCapabilities
    {
        public bool BrightnessSupported;
        public bool ContrastSupported;
        public bool ColorTemperatureSupported;
        public bool GammaRampSupported;
    }
    /// <summary>
    /// Values 1 through 8 rise with kelvin, and each Description omits the K suffix; for example,
    /// 6500K is value 3 with the description "6500".
    /// </summary>
    public enum ColorTemperatureType : uint
    {
        /// <summary>
        /// Unknown is zero, so an unset value of this enum reads as Unknown.
        /// </summary>
        [System.ComponentModel.Description("Unknown")]
        MC_COLOR_TEMPERATURE_UNKNOWN = 0,
        [System.ComponentModel.Description("4000")]
        MC_COLOR_TEMPERATURE_4000K = 1,
        [System.ComponentModel.Description("5000")]
        MC_COLOR_TEMPERATURE_5000K = 2,
        [System.ComponentModel.Description("6500")]
        MC_COLOR_TEMPERATURE_6500K = 3,
        [System.ComponentModel.Description("7500")]
        MC_COLOR_TEMPERATURE_7500K = 4,
        [System.ComponentModel.Description("8200")]
        MC_COLOR_TEMPERATURE_8200K = 5,
        [System.ComponentModel.Description("9300")]
        MC_COLOR_TEMPERATURE_9300K = 6,
        [System.ComponentModel.Description("10000")]
        MC_COLOR_TEMPERATURE_10000K = 7,
        [System.ComponentModel.Description("11500")]
        MC_COLOR_TEMPERATURE_11500K = 8,
    }
}
