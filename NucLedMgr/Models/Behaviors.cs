/*
 * Predefined ControlItem instances for every behavior choice. Each one pairs the byte of an
 * indicator enum's index member with the byte of one of its value members, and flags the pair as
 * supported. The S0, S3, recovery-media and S5 groups each offer four pattern values on their
 * indicator index, plus a minimum and a maximum on their frequency index. The power, Ethernet and
 * power-limit groups offer two, three and two values on a single index each. The fields are static
 * and writable, so every caller reads, and can change, the same shared objects.
 */
using NucLedMgr.Models.Indicators;

namespace NucLedMgr.Models
{
    /// <summary>
    /// Behaviors define how the LED indicators respond over time
    /// </summary>
    public class Behaviors
    {
        // S0 Behaviors
        public static ControlItem S0Solid =         new ControlItem((byte)S0_Indicator.S0_Indicator_Index, (byte)S0_Indicator.S0_Indicator_Solid, true);
        /// <summary>
        /// Breathing, Strobing and Pulsing reuse S0Solid's index byte and differ only in the value
        /// byte, so the four are alternative values for one slot.
        /// </summary>
        public static ControlItem S0Breathing =     new ControlItem((byte)S0_Indicator.S0_Indicator_Index, (byte)S0_Indicator.S0_Indicator_Breathing, true);
        public static ControlItem S0Strobing =      new ControlItem((byte)S0_Indicator.S0_Indicator_Index, (byte)S0_Indicator.S0_Indicator_Strobing, true);
        public static ControlItem S0Pulsing =       new ControlItem((byte)S0_Indicator.S0_Indicator_Index, (byte)S0_Indicator.S0_Indicator_Pulsing, true);

        /// <summary>
        /// Uses the frequency index member instead of the indicator index, so min and max are the
        /// two values offered for that second slot.
        /// </summary>
        public static ControlItem S0FreqMin =       new ControlItem((byte)S0_Indicator.S0_Frequency_Index, (byte)S0_Indicator.S0_Indicator_FreqMin, true);
        /// <summary>
        /// Built exactly like S0FreqMin; only the value member changes.
        /// </summary>
        public static ControlItem S0FreqMax =       new ControlItem((byte)S0_Indicator.S0_Frequency_Index, (byte)S0_Indicator.S0_Indicator_FreqMax, true);

        // S3 Behaviors
        public static ControlItem S3Solid =         new ControlItem((byte)S3_Indicator.S3_Indicator_Index, (byte)S3_Indicator.S3_Indicator_Solid, true);
        /// <summary>
        /// Same layout as the S0 group, with every byte taken from S3_Indicator.
        /// </summary>
        public static ControlItem S3Breathing =     new ControlItem((byte)S3_Indicator.S3_Indicator_Index, (byte)S3_Indicator.S3_Indicator_Breathing, true);
        public static ControlItem S3Strobing =      new ControlItem((byte)S3_Indicator.S3_Indicator_Index, (byte)S3_Indicator.S3_Indicator_Strobing, true);
        public static ControlItem S3Pulsing =       new ControlItem((byte)S3_Indicator.S3_Indicator_Index, (byte)S3_Indicator.S3_Indicator_Pulsing, true);

        /// <summary>
        /// S3's frequency pair, again on its own index member.
        /// </summary>
        public static ControlItem S3FreqMin =       new ControlItem((byte)S3_Indicator.S3_Frequency_Index, (byte)S3_Indicator.S3_Indicator_FreqMin, true);
        public static ControlItem S3FreqMax =       new ControlItem((byte)S3_Indicator.S3_Frequency_Index, (byte)S3_Indicator.S3_Indicator_FreqMax, true);

        // RM Behaviors
        public static ControlItem RMSolid =         new ControlItem((byte)RecoveryMediaIndicator.RM_Indicator_Index, (byte)RecoveryMediaIndicator.RM_Indicator_Solid, true);
        /// <summary>
        /// Recovery-media pattern values, read from RecoveryMediaIndicator rather than from an
        /// S-numbered enum.
        /// </summary>
        public static ControlItem RMBreathing =     new ControlItem((byte)RecoveryMediaIndicator.RM_Indicator_Index, (byte)RecoveryMediaIndicator.RM_Indicator_Breathing, true);
        public static ControlItem RMStrobing =      new ControlItem((byte)RecoveryMediaIndicator.RM_Indicator_Index, (byte)RecoveryMediaIndicator.RM_Indicator_Strobing, true);
        public static ControlItem RMPulsing =       new ControlItem((byte)RecoveryMediaIndicator.RM_Indicator_Index, (byte)RecoveryMediaIndicator.RM_Indicator_Pulsing, true);

        /// <summary>
        /// Recovery-media frequency pair on RM_Frequency_Index.
        /// </summary>
        public static ControlItem RMFreqMin =       new ControlItem((byte)RecoveryMediaIndicator.RM_Frequency_Index, (byte)RecoveryMediaIndicator.RM_Indicator_FreqMin, true);
        public static ControlItem RMFreqMax =       new ControlItem((byte)RecoveryMediaIndicator.RM_Frequency_Index, (byte)RecoveryMediaIndicator.RM_Indicator_FreqMax, true);

        // S5 Behaviors
        public static ControlItem S5Solid =         new ControlItem((byte)S5_Indicator.S5_Indicator_Index, (byte)S5_Indicator.S5_Indicator_Solid, true);
        /// <summary>
        /// S5 pattern values, laid out like the S0 group.
        /// </summary>
        public static ControlItem S5Breathing =     new ControlItem((byte)S5_Indicator.S5_Indicator_Index, (byte)S5_Indicator.S5_Indicator_Breathing, true);
        public static ControlItem S5Strobing =      new ControlItem((byte)S5_Indicator.S5_Indicator_Index, (byte)S5_Indicator.S5_Indicator_Strobing, true);
        public static ControlItem S5Pulsing =       new ControlItem((byte)S5_Indicator.S5_Indicator_Index, (byte)S5_Indicator.S5_Indicator_Pulsing, true);

        /// <summary>
        /// S5 frequency pair on S5_Frequency_Index.
        /// </summary>
        public static ControlItem S5FreqMin =       new ControlItem((byte)S5_Indicator.S5_Frequency_Index, (byte)S5_Indicator.S5_Indicator_FreqMin, true);
        public static ControlItem S5FreqMax =       new ControlItem((byte)S5_Indicator.S5_Frequency_Index, (byte)S5_Indicator.S5_Indicator_FreqMax, true);

        // Power LED Behaviors
        public static ControlItem OffToOn =         new ControlItem((byte)PowerIndicator.Power_Indicator_Index, (byte)PowerIndicator.Power_Indicator_OffToOn, true);
        /// <summary>
        /// The power group has only these two values on Power_Indicator_Index and no frequency
        /// items.
        /// </summary>
        public static ControlItem OnToOff =         new ControlItem((byte)PowerIndicator.Power_Indicator_Index, (byte)PowerIndicator.Power_Indicator_OnToOff, true);

        // Ethernet LED Behaviors
        public static ControlItem LAN1 =            new ControlItem((byte)EthernetIndicator.Ethernet_Indicator_Index, (byte)EthernetIndicator.Ethernet_Indicator_LAN1, true);
        /// <summary>
        /// LAN2 and LAN1and2 share LAN1's index, so the three Ethernet items are alternative values
        /// for one slot.
        /// </summary>
        public static ControlItem LAN2 =            new ControlItem((byte)EthernetIndicator.Ethernet_Indicator_Index, (byte)EthernetIndicator.Ethernet_Indicator_LAN2, true);
        public static ControlItem LAN1and2 =        new ControlItem((byte)EthernetIndicator.Ethernet_Indicator_Index, (byte)EthernetIndicator.Ethernet_Indicator_LAN1and2, true);

        // Power Limit Indicator Behaviors
        // PowerLimitGreenToRed functions the same as PowerLimitCustom with Red=255 and Blue/Green=0
        public static ControlItem PowerLimitGreenToRed =  new ControlItem((byte)PowerLimitIndicator.PowerLimit_Indicator_Index, (byte)PowerLimitIndicator.PowerLimit_Indicator_GreenToRed, true);
        // PowerLimitCustom is a custom color of Red, Green and Blue
        public static ControlItem PowerLimitCustom =      new ControlItem((byte)PowerLimitIndicator.PowerLimit_Indicator_Index, (byte)PowerLimitIndicator.PowerLimit_Indicator_Custom, true);
    }
}
