using System.Collections.Generic;
using System.Threading.Tasks;
using SystemMonitorLibrary.Hardware.Battery;
using SystemMonitorLibrary.Hardware.GPU;
using SystemMonitorLibrary.Hardware.SystemInformation;
using SystemMonitorLibrary.Hardware.Memory;
using SystemMonitorLibrary.Hardware.Network;
using SystemMonitorLibrary.Hardware.Processor;
using SystemMonitorLibrary.Hardware.Storage;

namespace SystemMonitorLibrary.Client
{
    /// <summary>
    /// Async read contract for each hardware area. Implementations in this library never throw from
    /// these calls; on a read failure they return the last good value, which may be null.
    /// </summary>
    public interface ISystemMonitorLibraryClient
    {
        #region CONTRACT
        
        /// <summary>
        /// Gets all static system information
        /// </summary>
        /// <returns>System information</returns>
        Task<SystemInformationType> GetSystemInformationAsync();

        /// <summary>
        /// Gets all battery information
        /// </summary>
        /// <returns>Battery information</returns>
        Task<BatteryInformationType> GetBatteryInformationAsync();

        /// <summary>
        /// Gets all processor information.
        /// Updates are automatic hence the time between returning the same property may change.
        /// </summary>
        /// <returns>Processor information</returns>
        Task<ProcessorInformationType> GetProcessorInformationAsync();

        /// <summary>
        /// Gets all integrated graphics unit information
        /// </summary>
        /// <returns>Integrated graphics unit information</returns>
        Task<GpuInformationType> GetIntegratedGpuInformationAsync();
        
        /// <summary>
        /// Gets all external graphics unit information
        /// </summary>
        /// <returns>Discrete graphics unit information</returns>
        Task<GpuInformationType> GetDiscreteGpuInformationAsync();

        /// <summary>
        /// Gets all memory information.
        /// Updates are automatic hence the time between returning the same property may change.
        /// </summary>
        /// <returns>Memory information</returns>
        Task<MemoryInformationType> GetMemoryInformationAsync();

        /// <summary>
        /// Gets all storage information.
        /// Updates are automatic hence the time between returning the same property may change.
        /// </summary>
        /// <returns>Storage information</returns>
        Task<List<StorageInformationType>> GetStorageInformationAsync();

        /// <summary>
        /// Gets all network information.
        /// Updates are automatic hence the time between returning the same property may change.
        /// </summary>
        /// <returns>Network information</returns>
        Task<List<NetworkInformationType>> GetNetworkInformationAsync();

        #endregion INTERFACE
    }
}
