/*
 * Opens an OpenHardwareMonitor Computer with GPU, CPU, RAM, drive, mainboard and fan-controller
 * groups enabled, refreshes each top-level hardware item once, and then builds one reader per
 * category; the processor, GPU and memory readers share that Computer. Each Get...Async method
 * runs its reader on a thread-pool thread, stores the result in a cache field and returns it. If
 * the reader throws, the method logs the exception and returns whatever that cache field last
 * held. Dispose closes the Computer once, and the finalizer calls Dispose as a fallback.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using OpenHardwareMonitor.Hardware;
using Prism.Logging;
using SystemMonitorLibrary.Hardware.Battery;
using SystemMonitorLibrary.Hardware.GPU;
using SystemMonitorLibrary.Hardware.Memory;
using SystemMonitorLibrary.Hardware.Network;
using SystemMonitorLibrary.Hardware.Processor;
using SystemMonitorLibrary.Hardware.Storage;
using SystemMonitorLibrary.Hardware.SystemInformation;
using Infrastructure.Models;

namespace SystemMonitorLibrary.Client
{
    public class SystemMonitorLibraryClient : ISystemMonitorLibraryClient, IDisposable
    {
        /// <summary>
        /// The readers are created once in the constructor and reused by every call, so each
        /// reading comes from the same reader instance.
        /// </summary>
        private readonly SystemInformation _system;
        
        private readonly Battery _battery;
        
        private readonly Processor _processor;
        
        private readonly GPU _gpu;
        
        private readonly Memory _memory;
        
        private readonly Storage _storage;
        
        private readonly Network _network;
        
        /// <summary>
        /// Each cache field holds the last successful result of its getter and is returned again
        /// when a later read throws. Before the first success it holds the type's default value.
        /// </summary>
        private SystemInformationType _systemInformation;
        
        private BatteryInformationType _batteryInformation;
        
        private ProcessorInformationType _processorInformation;
        
        private GpuInformationType _integratedGpuInformation;
        
        private GpuInformationType _discreteGpuInformation;
        
        private MemoryInformationType _memoryInformation;
        
        private List<StorageInformationType> _storageInformation;
        
        private List<NetworkInformationType> _networkInformation;
        
        private readonly ILoggerFacade _logger;

        /// <summary>
        /// This field is not readonly because Dispose sets it to null, and that null is what makes
        /// a repeated Dispose do nothing.
        /// </summary>
        private Computer _computer;

        #region CONSTRUCTION
        
        public SystemMonitorLibraryClient(ILoggerFacade logger)
        {
            _logger = logger;
     
            // Battery, storage and network have no flag here, and their readers are built without
            // the Computer further down.
            _computer = new Computer
            {
                GPUEnabled = true,
                CPUEnabled = true,
                RAMEnabled = true,
                HDDEnabled = true,
                MainboardEnabled = true,
                FanControllerEnabled = true
            };

            // Open has to run before the Hardware collection is walked and before the Computer is
            // handed to the readers that depend on it.
            _computer.Open();

            foreach (var hardware in _computer.Hardware)
            {
                // Only top-level hardware is refreshed here; sub-hardware items are not visited by
                // this loop.
                hardware.Update();
            }

            _system = new SystemInformation();
            
            _battery = new Battery();
            
            // Processor, GPU and Memory take the shared Computer. SystemInformation, Battery,
            // Storage and Network are built with no arguments.
            _processor = new Processor(_computer);
            
            _gpu = new GPU(_computer);
            
            _memory = new Memory(_computer);

            _storage = new Storage();
            
            _network = new Network();
        }

        #endregion

        #region PUBLIC DOMAIN
        
        /// <summary>
        /// Gets all static system information
        /// </summary>
        /// <returns>System information</returns>
        public async Task<SystemInformationType> GetSystemInformationAsync()
        {
            // Task.Run moves the reader call off the caller's thread, and awaiting it hands back
            // the lambda's return value.
            return await Task.Run(() =>
            {
                try
                {
                    _systemInformation = _system.GetSystemInformation();
                    
                    return _systemInformation;
                }
                catch (Exception exception)
                {
                    // This fallback returns the cached value. For example, if the first call
                    // returns A and the second throws, the second call logs the exception and
                    // returns A again; if the very first call throws, it returns the default
                    // value.
                    _logger.Log(SeltezaDebugLogger.ExceptionMessageFormatter(exception), Category.Exception, Priority.High);
                    
                    return _systemInformation;
                }
            });
        }

        /// <summary>
        /// Gets all battery information
        /// </summary>
        /// <returns>Battery information</returns>
        public async Task<BatteryInformationType> GetBatteryInformationAsync()
        {
            return await Task.Run(() =>
            {
                try
                {
                    // Concurrent calls all write this one field, so the cache keeps whichever
                    // result was written last.
                    _batteryInformation = _battery.GetBatteryInformation();
                    
                    return _batteryInformation;
                }
                catch (Exception exception)
                {
                    _logger.Log(SeltezaDebugLogger.ExceptionMessageFormatter(exception), Category.Exception, Priority.High);
                    
                    return _batteryInformation;
                }
            });
        }

        /// <summary>
        /// Gets all processor information.
        /// Updates are automatic hence the time between returning the same property may change.
        /// </summary>
        /// <returns>Processor information</returns>
        public async Task<ProcessorInformationType> GetProcessorInformationAsync()
        {
            return await Task.Run(() =>
            {
                try
                {
                    // The shared Computer is read here, on a thread-pool thread, through the
                    // processor reader.
                    _processorInformation = _processor.GetProcessorInformation();
                    
                    return _processorInformation;
                }
                catch (Exception exception)
                {
                    _logger.Log(SeltezaDebugLogger.ExceptionMessageFormatter(exception), Category.Exception, Priority.High);
                    
                    return _processorInformation;
                }
            });
        }

        /// <summary>
        /// Gets all integrated graphics unit information.
        /// Updates are automatic hence the time between returning the same property may change.
        /// </summary>
        /// <returns>Integrated graphics unit information</returns>
        public async Task<GpuInformationType> GetIntegratedGpuInformationAsync()
        {
            return await Task.Run(() =>
            {
                try
                {
                    // Both GPU getters use the same reader but cache into separate fields, so an
                    // integrated-GPU failure never returns discrete-GPU data.
                    _integratedGpuInformation = _gpu.GetIntegratedGpuInformation();
                    
                    return _integratedGpuInformation;
                }
                catch (Exception exception)
                {
                    _logger.Log(SeltezaDebugLogger.ExceptionMessageFormatter(exception), Category.Exception, Priority.High);
                    
                    return _integratedGpuInformation;
                }
            });
        }

        /// <summary>
        /// Gets all discrete graphics unit information.
        /// Updates are automatic hence the time between returning the same property may change.
        /// </summary>
        /// <returns>Discrete graphics unit information</returns>
        public async Task<GpuInformationType> GetDiscreteGpuInformationAsync()
        {
            return await Task.Run(() =>
            {
                try
                {
                    // A failure here falls back only to the last discrete-GPU result.
                    _discreteGpuInformation = _gpu.GetDiscreteGpuInformation();
                    
                    return _discreteGpuInformation;
                }
                catch (Exception exception)
                {
                    _logger.Log(SeltezaDebugLogger.ExceptionMessageFormatter(exception), Category.Exception, Priority.High);
                    
                    return _discreteGpuInformation;
                }
            });
        }

        /// <summary>
        /// Gets all memory information.
        /// Updates are automatic hence the time between returning the same property may change.
        /// </summary>
        /// <returns>Memory information</returns>
        public async Task<MemoryInformationType> GetMemoryInformationAsync()
        {
            return await Task.Run(() =>
            {
                try
                {
                    // The memory reader also works from the shared Computer that was opened in the
                    // constructor.
                    _memoryInformation = _memory.GetMemoryInformation();
                    
                    return _memoryInformation;
                }
                catch (Exception exception)
                {
                    _logger.Log(SeltezaDebugLogger.ExceptionMessageFormatter(exception), Category.Exception, Priority.High);
                    
                    return _memoryInformation;
                }
            });
        }

        /// <summary>
        /// Gets all storage information.
        /// Updates are automatic hence the time between returning the same property may change.
        /// </summary>
        /// <returns>Storage information</returns>
        public async Task<List<StorageInformationType>> GetStorageInformationAsync()
        {
            return await Task.Run(() =>
            {
                try
                {
                    // The caller receives the same list instance that is cached. If the caller
                    // changes that list, the change also shows up in what a later failed call
                    // returns.
                    _storageInformation = _storage.GetStorageInformation();
                    
                    return _storageInformation;
                }
                catch (Exception exception)
                {
                    _logger.Log(SeltezaDebugLogger.ExceptionMessageFormatter(exception), Category.Exception, Priority.High);
                    
                    return _storageInformation;
                }
            });
        }

        /// <summary>
        /// Gets all network information.
        /// Updates are automatic hence the time between returning the same property may change.
        /// </summary>
        /// <returns>Network information</returns>
        public async Task<List<NetworkInformationType>> GetNetworkInformationAsync() {
            return await Task.Run(() => {
                try {
                    // The network getter follows the same pattern as the others: store on success,
                    // then on failure log and return the previous list.
                    _networkInformation = _network.GetNetworkInformation();
                    
                    return _networkInformation;
                }
                catch (Exception exception) {
                    _logger.Log(SeltezaDebugLogger.ExceptionMessageFormatter(exception), Category.Exception, Priority.High);
                    
                    return _networkInformation;
                }
            });
        }

        #endregion INTERFACE

        #region IDISPOSABLE

        /// <summary>
        /// The finalizer closes the Computer if Dispose was never called explicitly.
        /// </summary>
        ~SystemMonitorLibraryClient()
        {
            Dispose();
        }
        
        public void Dispose() {
            // A null Computer means it has already been closed, so both an explicit second Dispose
            // and the finalizer's later call return here without acting.
            if (_computer == null) {
                return;
            }

            // Close releases the hardware access that Open acquired in the constructor.
            _computer.Close();
            
            // Only this field is cleared; the processor, GPU and memory readers still hold their
            // own reference to the closed Computer.
            _computer = null;
        }

        #endregion IDISPOSABLE
    }
}
