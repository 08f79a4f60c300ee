/*
 * Kinds of system data; Unknown is -1, Hardware 0 (the default), up to HDD1 at 14.
 */
namespace Infrastructure.Models
{
    public enum SystemDataType
    {
        Unknown = -1,
        Hardware,
        Battery,
        Cpu,
        Fan,
        dGpu,
        iGpu,
        HwFuelGauge,
        Memory,
        Network,
        SSD0,
        SSD1,
        SSD2,
        SSD3,
        HDD0,
        HDD1
    }
}
