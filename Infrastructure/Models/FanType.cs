/*
 * Byte-sized fan kinds: NotConnected is 0, rising by one up to Reserved2 at 7.
 */
namespace Infrastructure.Models
{
    public enum FanType : byte
    {
        NotConnected,
        CPUFan,
        dGPUFan,
        SystemFan1,
        SystemFan2,
        LiquidCoolerFanPump,
        Reserved1,
        Reserved2,
    }
}
