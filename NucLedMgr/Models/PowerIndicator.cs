namespace NucLedMgr.Models
{
    /// <summary>
    /// Drive-activity behaviour, item 4: the LED turns on, or turns off, with activity.
    /// </summary>
    public enum PowerIndicator : byte
    {
        Power_Indicator_OffToOn = 0,
        Power_Indicator_OnToOff = 1,
        Power_Indicator_Index = 4
    }
}
