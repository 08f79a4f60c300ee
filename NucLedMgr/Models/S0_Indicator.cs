namespace NucLedMgr.Models
{
    /// <summary>
    /// S0 power-state behaviour: item 1 holds the behaviour (solid, breathing, strobing, pulsing)
    /// and item 2 the frequency, from 1 to 10.
    /// </summary>
    public enum S0_Indicator : byte
    {
        S0_Indicator_Solid = 0,
        S0_Indicator_Breathing = 1,
        S0_Indicator_Strobing = 2,
        S0_Indicator_Pulsing = 3,
        S0_Indicator_Index = 1,
        S0_Frequency_Index = 2,
        S0_Indicator_FreqMin = 1,
        S0_Indicator_FreqMax = 10
    }
}
