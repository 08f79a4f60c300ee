namespace NucLedMgr.Models
{
    /// <summary>
    /// S5 power-state behaviour: item 19 holds the behaviour (solid, breathing, strobing, pulsing)
    /// and item 20 the frequency, from 1 to 10.
    /// </summary>
    public enum S5_Indicator : byte
    {
        S5_Indicator_Solid = 0,
        S5_Indicator_Breathing = 1,
        S5_Indicator_Strobing = 2,
        S5_Indicator_Pulsing = 3,
        S5_Indicator_Index = 19,
        S5_Frequency_Index = 20,
        S5_Indicator_FreqMin = 1,
        S5_Indicator_FreqMax = 10
    }
}
