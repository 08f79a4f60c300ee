namespace NucLedMgr.Models
{
    /// <summary>
    /// Ready-mode power-state behaviour: item 13 holds the behaviour (solid, breathing, strobing,
    /// pulsing) and item 14 the frequency, from 1 to 10.
    /// </summary>
    public enum RecoveryMediaIndicator : byte
    {
        RM_Indicator_Solid = 0,
        RM_Indicator_Breathing = 1,
        RM_Indicator_Strobing = 2,
        RM_Indicator_Pulsing = 3,
        RM_Indicator_Index = 13,
        RM_Frequency_Index = 14,
        RM_Indicator_FreqMin = 1,
        RM_Indicator_FreqMax = 10
    }
}
