/*
 * Byte constants giving field offsets within each indicator's settings block, plus brightness and
 * frequency limits. The power-state fields run on consecutively in six-field blocks, one block per
 * state. Every other indicator's group restarts at 0, so many members share a numeric value.
 * Formatting such a value by name can therefore yield any of the names that share it.
 */
namespace NucLedMgr.Models
{
    public enum ConstBytes : byte
    {
        /// <summary>
        /// Each state block is brightness, behavior, frequency, red, green, blue, so
        /// S3_BRIGHTNESS_INDEX is 6 and S5_BLUE_INDEX is 23.
        /// </summary>
        S0_BRIGHTNESS_INDEX,

        S0_BEHAVIOR_INDEX,

        S0_FREQUENCY_INDEX,

        S0_COLOR_RED_INDEX,

        S0_GREEN_INDEX,

        S0_BLUE_INDEX,

        S3_BRIGHTNESS_INDEX,

        S3_BEHAVIOR_INDEX,

        S3_FREQUENCY_INDEX,

        S3_COLOR_RED_INDEX,

        S3_GREEN_INDEX,

        S3_BLUE_INDEX,

        READY_MODE_BRIGHTNESS_INDEX,

        READY_MODE_BEHAVIOR_INDEX,

        READY_MODE_FREQUENCY_INDEX,

        READY_MODE_COLOR_RED_INDEX,

        READY_MODE_GREEN_INDEX,

        READY_MODE_BLUE_INDEX,

        S5_BRIGHTNESS_INDEX,

        S5_BEHAVIOR_INDEX,

        S5_FREQUENCY_INDEX,

        S5_COLOR_RED_INDEX,

        S5_GREEN_INDEX,

        S5_BLUE_INDEX,

        /// <summary>
        /// Restarts at 0, so WIFI_BLUE_INDEX is 3, the same number as S0_COLOR_RED_INDEX.
        /// </summary>
        WIFI_BRIGHTNESS_INDEX = 0,

        WIFI_COLOR_RED_INDEX,

        WIFI_GREEN_INDEX,

        WIFI_BLUE_INDEX,

        SOFTWARE_BRIGHTNESS_INDEX = 0,

        SOFTWARE_BEHAVIOR_INDEX,

        SOFTWARE_FREQUENCY_INDEX,

        SOFTWARE_COLOR_RED_INDEX,

        SOFTWARE_GREEN_INDEX,

        SOFTWARE_BLUE_INDEX,

        /// <summary>
        /// Unlike the other groups, the power-limit block starts with an indication field, which
        /// pushes brightness to 1.
        /// </summary>
        POWERLIMIT_INDICATION_INDEX = 0,

        POWERLIMIT_BRIGHTNESS_INDEX,

        POWERLIMIT_COLOR_RED_INDEX,

        POWERLIMIT_GREEN_INDEX,

        POWERLIMIT_BLUE_INDEX,

        HDD_BRIGHTNESS_INDEX = 0,

        HDD_COLOR_RED_INDEX,

        HDD_GREEN_INDEX,

        HDD_BLUE_INDEX,

        HDD_BEHAVIOR_INDEX,

        /// <summary>
        /// The LAN block likewise starts with a type field, so LAN_BLUE_INDEX is 4.
        /// </summary>
        LAN_TYPE_INDEX = 0,

        LAN_BRIGHTNESS_INDEX,

        LAN_COLOR_RED_INDEX,

        LAN_GREEN_INDEX,

        LAN_BLUE_INDEX,

        /// <summary>
        /// From here on the members are value limits and steps rather than offsets. BRIGHTNESS_MAX
        /// is 100, which fits the byte backing type.
        /// </summary>
        BRIGHTNESS_MIN = 0,

        BRIGHTNESS_MAX = 100,

        BRIGHTNESS_INCR = 1,

        FREQUENCY_MIN = 1,

        FREQUENCY_MAX = 10,

        FREQUENCY_INCR = 1
    }
}
