// Stand-in for OpenHardwareMonitor.Hardware, the sensor library that reads processor, memory and
// graphics sensors through a kernel driver. There is no driver here: Open finds no hardware.
namespace OpenHardwareMonitor.Hardware
{
    public enum HardwareType { CPU, RAM, GpuNvidia, GpuAti }

    public enum SensorType { Load, Temperature, Clock, Data, SmallData }

    public interface ISensor
    {
        SensorType SensorType { get; }
        string Name { get; }
        float? Value { get; }
        float? Max { get; }
    }

    public interface IHardware
    {
        HardwareType HardwareType { get; }
        string Name { get; }
        ISensor[] Sensors { get; }
        void Update();
    }

    /// <summary>The machine's sensor groups; Hardware lists what Open found.</summary>
    public class Computer
    {
        public bool CPUEnabled { get; set; }
        public bool RAMEnabled { get; set; }
        public bool GPUEnabled { get; set; }
        public bool HDDEnabled { get; set; }
        public bool MainboardEnabled { get; set; }
        public bool FanControllerEnabled { get; set; }

        public IHardware[] Hardware { get; private set; } = new IHardware[0];

        public void Open()
        {
        }

        public void Close()
        {
            Hardware = new IHardware[0];
        }
    }
}
