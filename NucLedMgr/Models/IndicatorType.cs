/*
 * Names what an indicator reports; Error is -1 and PowerState is 0.
 */
namespace NucLedMgr.Models
{
    public enum IndicatorType { Error = -1, PowerState, HddActivity, Ethernet, Wifi, Software, PowerLimit, Disable }
}
