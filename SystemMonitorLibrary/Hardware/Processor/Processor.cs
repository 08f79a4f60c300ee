using OpenHardwareMonitor.Hardware;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace SystemMonitorLibrary.Hardware.Processor
{
    /// <summary>
    /// Represents the processor device.
    /// </summary>
    class Processor
    {
        /// <summary>
        /// Represents a cpu total hardware.
        /// </summary>
        private const string CPU_TOTAL = "CPU Total";

        /// <summary>
        /// Represents a cpu core hardware.
        /// </summary>
        private const string CPU_CORE = "CPU Core";

        /// <summary>
        /// Represents the Computer object of ohm.
        /// </summary>
        private readonly Computer _computer;

        /// <summary>
        /// The class contructor.
        /// </summary>
        /// <param name="computer"></param>
        public Processor(Computer computer)
        {
            // The Computer instance is shared with the other readers, so it should already be
            // opened with CPU sensors enabled.
            _computer = computer;
        }

        /// <summary>
        /// Gets the processor information.
        /// </summary>
        /// <returns>ProcessorInformationType object.</returns>
        public ProcessorInformationType GetProcessorInformation()
        {
            // All fields stay null if no CPU hardware and no Win32_Processor row is found.
            ProcessorInformationType processorInformation = new ProcessorInformationType();

            /// Initialize the ManagementObjectSearcher object.
            using (ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher("SELECT * FROM Win32_Processor"))
            {
                /// Loop through each management object in Win32_Processor class.
                foreach (ManagementObject managementObject in managementObjectSearcher.Get())
                {
                    // Names are concatenated with no separator, so with several sockets the names
                    // run together.
                    processorInformation.Name += managementObject["Name"]?.ToString();
                }
            }

            // With several CPU entries, each overwrites the previous one's results, so the last
            // entry wins.
            foreach (IHardware hardware in _computer.Hardware.Where(hardware => hardware.HardwareType == HardwareType.CPU))
            {
                // Update refreshes the sensor readings; without it the values could be stale or
                // null.
                hardware.Update();

                /// Initalize the collections for hardware sensors.
                List<float?> currentClockSpeedSensors = new List<float?>();
                List<float?> maxClockSpeedSensors = new List<float?>();
                // Only sensors whose name contains "CPU Core" are collected, so package and other
                // sensors are left out.
                List<float?> TemperatureSensors = new List<float?>();

                foreach (ISensor sensor in hardware.Sensors)
                {
                    /// Set the current usage if the sensor type is a load and sensor name is a cpu total.
                    if (sensor.SensorType == SensorType.Load && sensor.Name == CPU_TOTAL)
                    {
                        // A sensor with no value leaves the usage null.
                        processorInformation.CurrentUsage = sensor.Value is float usage ? $"{Math.Round(usage, 2)} %" : null;
                    }
                    /// Add to the respective lists if the sensor type is either a clock or temperature and the sensor name contains cpu core.
                    else if (sensor.SensorType == SensorType.Clock && sensor.Name.Contains(CPU_CORE))
                    {
                        // Current and maximum values are recorded per core in matching order.
                        currentClockSpeedSensors.Add(sensor.Value);
                        maxClockSpeedSensors.Add(sensor.Max);
                    }
                    else if (sensor.SensorType == SensorType.Temperature && sensor.Name.Contains(CPU_CORE))
                    {
                        // Temperatures are averaged per core; the package sensor is not included.
                        TemperatureSensors.Add(sensor.Value);
                    }
                }

                /// Calculate for the processor information using the collections generated.
                processorInformation.CurrentClockSpeed = currentClockSpeedSensors.Average() is float clockSpeed ? $"{Math.Round(clockSpeed, 2)} MHz" : null;
                // Average skips null entries but returns null when all are null or the list is
                // empty, and the field is then left null.
                processorInformation.MaxClockSpeed = maxClockSpeedSensors.Average() is float maxClockSpeed ? $"{Math.Round(maxClockSpeed, 2)} MHz" : null;
                // Core readings of 60 and 70 give "65 Celsius".
                processorInformation.CurrentTemperature = TemperatureSensors.Average() is float temperature ? $"{Math.Round(temperature, 2)} Celsius" : null;
            }

            // Fields are still null if no CPU hardware matched.
            return processorInformation;
        }
    }
}
