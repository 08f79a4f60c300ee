using OpenHardwareMonitor.Hardware;
using System;
using System.Management;
using System.Linq;
using System.Collections.Generic;

namespace SystemMonitorLibrary.Hardware.GPU
{
    /// <summary>
    /// Represents the gpu device.
    /// </summary>
    class GPU
    {
        /// <summary>
        /// Represents the gpu hardware.
        /// </summary>
        private const string GPU_CORE = "GPU Core";

        /// <summary>
        /// Represents the gpu hardware memory.
        /// </summary>
        private const string GPU_MEMORY = "GPU Memory";

        /// <summary>
        /// Represents the gpu memory hardware total.
        /// </summary>
        private const string GPU_MEMORY_TOTAL = "GPU Memory Total";

        /// <summary>
        /// Represents the engtype_3D for perfmon of wmi.
        /// </summary>
        private const string PERF_MON_ENG_3D = "engtype_3D";

        /// <summary>
        /// Represents the gpu id index of the perfmon of wmi.
        /// </summary>
        private const int PERF_MON_GPU_ID_INDEX = 7;

        /// <summary>
        /// Represents the utilization percentage of the perfmon of wmi.
        /// </summary>
        private const string PERF_MON_UTILIZATION_PERCENTAGE = "UtilizationPercentage";

        /// <summary>
        /// Represents the cpu package hardware.
        /// </summary>
        private const string CPU_PACKAGE = "CPU Package";

        /// <summary>
        /// Represents the Computer object of ohm.
        /// </summary>
        private readonly Computer _computer;

        /// <summary>
        /// The class contructor.
        /// </summary>
        /// <param name="computer">Computer object of the ohm.</param>
        public GPU(Computer computer)
        {
            // The Computer should be opened with CPU and GPU sensors enabled.
            _computer = computer;
        }

        /// <summary>
        /// Gets the integrated gpu information.
        /// </summary>
        /// <returns>GpuInformationType object.</returns>
        public GpuInformationType GetIntegratedGpuInformation()
        {
            // Fields stay null if no video controller name matches.
            GpuInformationType gpuInformation = new GpuInformationType();
            
            /// Initialize the ManagementObjectSearcher object.
            using (ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher("SELECT * FROM Win32_VideoController"))
            {
                /// Loop through each management object in Win32_VideoController class.
                foreach (ManagementObject managementObject in managementObjectSearcher.Get())
                {
                    // Only names containing both "Intel(R)" and "Graphics" count as integrated.
                    string name = managementObject["Name"].ToString();
                                        
                    /// If the management object name key contains Intel(R) and Graphics,
                    /// then it is integrated gpu.
                    if (name.Contains("Intel(R)") && name.Contains("Graphics"))
                    {
                        gpuInformation.Name = name;
                        // AdapterRAM is in bytes; integer division truncates, so 1073741824 gives
                        // "1 GB" and anything under 1 GiB gives "0 GB".
                        gpuInformation.Memory = $"{((uint)managementObject["AdapterRAM"] / 1024 / 1024 / 1024).ToString()} GB";
                    }
                }
            }
            
            /// Initialize the ManagementObjectSearcher object.
            using (ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher("SELECT * FROM Win32_PerfFormattedData_GPUPerformanceCounters_GPUEngine"))
            {
                // Utilization is read from the 3D engine rows only.
                var managementObjectCollection = managementObjectSearcher.Get();

                /// Initialize the HashSet and List objects.
                HashSet<string> LuIds = new HashSet<string>();
                List<ManagementObject> managementObjectList = new List<ManagementObject>();

                /// Store the management objects that the Path.RelativePath contains engtype_3D.
                foreach (ManagementObject managementObject in managementObjectCollection.OfType<ManagementObject>().Where(x => x.Path.RelativePath.Contains(PERF_MON_ENG_3D)))
                {
                    managementObjectList.Add(managementObject);

                    /// Split the management object Path.RelativePath per underscore and store the 
                    /// index 7 that represents the gpu id in a hashset.
                    LuIds.Add(managementObject.Path.RelativePath.Split('_')[PERF_MON_GPU_ID_INDEX]);
                }

                /// Get the gpu id minimum value.
                string iGpuId = LuIds.Min();

                /// Accumulate each integrated gpu load sensor value.
                List<ulong> gpuLoadSensors = new List<ulong>();
                // This is a substring match, so an ID that occurs inside another path also
                // matches.
                foreach (ManagementObject managementObject in managementObjectList.Where(x => x.Path.RelativePath.Contains(iGpuId)))
                {
                    // The cast assumes the property is boxed as UInt64.
                    gpuLoadSensors.Add((ulong)managementObject.Properties[PERF_MON_UTILIZATION_PERCENTAGE].Value);
                }

                /// Calculate for the integrated gpu usage by adding all its load sensor value.
                // The sum starts at 0, so a machine with no 3D engine rows reads 0 % and the other
                // fields are still returned.
                ulong iGpuLoad = gpuLoadSensors.Aggregate(0UL, (a, b) => a + b);

                /// Truncate the value to before 100 if the value is greater than 100.
                if (iGpuLoad > 100)
                {
                    // Several 3D engines can each report up to 100, so the sum is capped; for
                    // example 60 + 70 becomes 100.
                    iGpuLoad = 100;
                }
                
                gpuInformation.Usage = $"{iGpuLoad.ToString()} %";
            }

            /// Loop through each OpenHardwareMonitorLib.Hardware object.
            foreach (IHardware hardware in _computer.Hardware.Where(hardware => hardware.HardwareType == HardwareType.CPU))
            {
                // The integrated GPU temperature comes from the CPU package sensor, because it
                // shares the package.
                hardware.Update();

                /// Get the sensor that is the temperature and its name is CPU Package.
                foreach (ISensor sensor in hardware.Sensors)
                {
                    if (sensor.SensorType == SensorType.Temperature && sensor.Name == CPU_PACKAGE)
                    {
                        // The last matching package sensor wins; one with no value leaves the
                        // temperature null.
                        gpuInformation.Temperature = sensor.Value is float temperature ? $"{Math.Round(temperature, 2)} Celsius" : null;
                    }
                }
            }

            // Memory and usage come from WMI, while temperature comes from the CPU.
            return gpuInformation;
        }

        /// <summary>
        /// Gets the discrete gpu information.
        /// </summary>
        /// <returns>GpuInformationType object.</returns>
        public GpuInformationType GetDiscreteGpuInformation()
        {
            // Fields stay null when no NVIDIA or AMD hardware is present.
            GpuInformationType gpuInformation = new GpuInformationType();

            /// Loop through each OpenHardwareMonitorLib.Hardware object.
            foreach(IHardware hardware in _computer.Hardware.Where(hardware => hardware.HardwareType == HardwareType.GpuNvidia || hardware.HardwareType == HardwareType.GpuAti))
            {
                // With several discrete GPUs, the last one overwrites the earlier values.
                hardware.Update();
                // Holds the name as reported by the sensor library.
                gpuInformation.Name = hardware.Name;

                /// Get the information through the sensor objects.
                foreach (ISensor sensor in hardware.Sensors)
                {
                    // Sensors are matched by type and exact name, so renamed sensors are skipped.
                    if (sensor.SensorType == SensorType.Load && sensor.Name == GPU_CORE)
                    {
                        gpuInformation.Usage = $"{Math.Round((double)sensor.Value, 2)} %";
                    }
                    else if(sensor.SensorType == SensorType.Temperature && sensor.Name == GPU_CORE)
                    {
                        gpuInformation.Temperature = $"{Math.Round((double)sensor.Value, 2)} Celsius";
                    }
                    else if(sensor.SensorType == SensorType.Clock && sensor.Name == GPU_CORE)
                    {
                        gpuInformation.CoreClockSpeed = $"{Math.Round((double)sensor.Value, 2)} MHz";
                    }
                    else if(sensor.SensorType == SensorType.Clock && sensor.Name == GPU_MEMORY)
                    {
                        gpuInformation.MemoryClockSpeed = $"{Math.Round((double)sensor.Value, 2)} MHz";
                    }
                    else if(sensor.SensorType == SensorType.SmallData && sensor.Name == GPU_MEMORY_TOTAL)
                    {
                        // The SmallData value is in MB, so 8192 gives "8 GB"; the float division
                        // keeps fractions, and a null value gives " GB".
                        gpuInformation.Memory = $"{(sensor.Value / 1024).ToString()} GB";
                    }
                }
            }

            // Clock and memory fields stay null for the integrated path.
            return gpuInformation;
        }
    }
}
