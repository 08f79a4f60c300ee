namespace NucLedMgr.Models
{
    /// <summary>
    /// S3 power-state behaviour: item 7 holds the behaviour (solid, breathing, strobing, pulsing)
    /// and item 8 the frequency, from 1 to 10.
    /// </summary>
    public enum S3_Indicator : byte
    {
        S3_Indicator_Solid = 0,
        S3_Indicator_Breathing = 1,
        S3_Indicator_Strobing = 2,
        S3_Indicator_Pulsing = 3,
        S3_Indicator_Index = 7,
        S3_Frequency_Index = 8,
        S3_Indicator_FreqMin = 1,
        S3_Indicator_FreqMax = 10
    }
}
