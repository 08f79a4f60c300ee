using OpenHardwareMonitor.Hardware;
using System;
using System.Linq;

namespace SystemMonitorLibrary.Hardware.Memory
{
    /// <summary>
    /// Represents the memory device.
    /// </summary>
    class Memory
    {
        /// <summary>
        /// Represents a memory hardware.
        /// </summary>
        private const string MEMORY_NAME = "Memory";

        /// <summary>
        /// Represents the used memory hardware.
        /// </summary>
        private const string MEMORY_USED = "Used Memory";

        /// <summary>
        /// Represents the available memory hardware.
        /// </summary>
        private const string MEMORY_AVAILABLE = "Available Memory";

        /// <summary>
        /// Represents the Computer object of ohm.
        /// </summary>
        private readonly Computer _computer;

        /// <summary>
        /// The class constructor.
        /// </summary>
        /// <param name="computer"></param>
        public Memory(Computer computer)
        {
            // The Computer should be opened with RAM sensors enabled, or no RAM hardware is
            // returned.
            _computer = computer;
        }

        /// <summary>
        /// Gets the memory information.
        /// </summary>
        /// <returns>MemoryInformationType object.</returns>
        public MemoryInformationType GetMemoryInformation()
        {
            // Fields stay null if no RAM hardware or matching sensor is found.
            MemoryInformationType memoryInformation = new MemoryInformationType();

            /// Gets only the hardware that is memory hardware.
            foreach (IHardware hardware in _computer.Hardware.Where(hardware => hardware.HardwareType == HardwareType.RAM))
            {
                // Update refreshes the values before they are read.
                hardware.Update();

                /// Gets the sensors for the memory hardware.
                foreach (ISensor sensor in hardware.Sensors)
                {
                    /// Sets the corresponding information if the sensor is a load sensor and the sensor name is a memory.
                    if (sensor.SensorType == SensorType.Load && sensor.Name == MEMORY_NAME)
                    {
                        // Casting a null Value to double throws.
                        memoryInformation.Usage = $"{Math.Round((double)sensor.Value, 2)} %";
                    }
                    /// Sets the corresponding information if the sensor is a data sensor and the sensor name is an available memory.
                    else if (sensor.SensorType == SensorType.Data && sensor.Name == MEMORY_AVAILABLE)
                    {
                        // The GB text is parsed back below, so this format must stay "number space
                        // unit".
                        memoryInformation.AvailableMemory = $"{Math.Round((double)sensor.Value, 2)} GB";
                    }
                    /// Sets the corresponding information if the sensor is a data sensor and the sensor name is a used memory.
                    else if (sensor.SensorType == SensorType.Data && sensor.Name == MEMORY_USED)
                    {
                        // The GB text is parsed back below, so this format must stay "number space
                        // unit".
                        memoryInformation.UsedMemory = $"{Math.Round((double)sensor.Value, 2)} GB";
                    }
                }
            }            
            
            /// Calculates for the total memory.
            memoryInformation.TotalMemory = $"{Math.Round(double.Parse(memoryInformation.AvailableMemory.Split(" ".ToCharArray())[0]) + double.Parse(memoryInformation.UsedMemory.Split(" ".ToCharArray())[0]), 2)} GB";

            // The total throws if either AvailableMemory or UsedMemory is still null.
            return memoryInformation;
        }
    }
}
