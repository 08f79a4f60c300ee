namespace NucLedMgr.Models
{
    /// <summary>
    /// Power-limit behaviour, item 0: green to red, or the custom colour.
    /// </summary>
    public enum PowerLimitIndicator : byte
    {
        PowerLimit_Indicator_Index = 0,
        PowerLimit_Indicator_GreenToRed = 0,
        PowerLimit_Indicator_Custom = 1
    }
}
