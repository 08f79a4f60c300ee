namespace NucLedMgr.Models
{
    /// <summary>
    /// Ethernet behaviour, item 0: which ports the LED follows.
    /// </summary>
    public enum EthernetIndicator : byte
    {
        Ethernet_Indicator_Index = 0,
        Ethernet_Indicator_LAN1 = 0,
        Ethernet_Indicator_LAN2 = 1,
        Ethernet_Indicator_LAN1and2 = 2
    }
}
