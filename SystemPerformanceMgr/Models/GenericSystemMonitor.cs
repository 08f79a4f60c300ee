/*
 * Keeps ten hardware entries filled with readings from a monitoring client and sends derived
 * values out as Prism events. The entries cover system, battery, processor, two GPUs, memory,
 * three storage slots and network. The constructor builds the entries, starts one fetch on a
 * worker thread and starts a five-second UI timer. Each tick starts a new fetch only when the
 * previous one has finished. A fetch requests every client query, handles each result as it
 * arrives, rebuilds the matching entry's rows and publishes usage and battery events; fetches
 * started by a tick then also publish a data-changed event and fan speeds.
 */
using Infrastructure.Models;
using PerformanceTuningLibrary;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using SystemMonitorLibrary.Client;

namespace SystemPerformanceMgr.Models {
    /// <summary>
    /// The ten entries in Data are created once and are never added or removed. Later fetches only
    /// replace the rows inside them, so anything holding Data or an entry keeps the same ten
    /// objects.
    /// </summary>
    public class GenericSystemMonitor : BindableBase, SystemPerformanceMgr.Interfaces.ISystemMonitor {

        private readonly IEventAggregator _events;
        private readonly ISystemMonitorLibraryClient _client;
        private System.Windows.Forms.Timer _monitorTimer;
        /// <summary>
        /// Holds the most recent fetch. The tick handler reads IsCompleted on it, so it must be
        /// assigned before the timer starts.
        /// </summary>
        private Task _fetchTask;

        /// <summary>
        /// Each entry is tied to one SystemDataType. The Populate methods rewrite its Data and
        /// SummaryData and set its gauge label through these fields.
        /// </summary>
        private readonly SystemMonitorData _system;
        private readonly SystemMonitorData _battery;
        private readonly SystemMonitorData _processor;
        private readonly SystemMonitorData _integratedGpu;
        private readonly SystemMonitorData _discreteGpu;
        private readonly SystemMonitorData _memory;
        private readonly SystemMonitorData _storage0;
        private readonly SystemMonitorData _storage1;
        private readonly SystemMonitorData _storage2;
        private readonly SystemMonitorData _network;

        /// <summary>
        /// Although the setter is public, this class assigns Data only in the constructor. The
        /// Populate methods reach the entries through the private fields, not through Data.
        /// </summary>
        public ObservableCollection<SystemMonitorData> Data { get; set; }

        public GenericSystemMonitor(IEventAggregator eventAggregator, ISystemMonitorLibraryClient systemMonitorLibraryClient) {

            _events = eventAggregator;
            _client = systemMonitorLibraryClient;

            // Every entry is given the UsageDataEvent from the aggregator, the same event type the
            // Populate methods publish usage samples on.
            _system = new SystemMonitorData(SystemDataType.Hardware, _events.GetEvent<SystemPerformanceMgr.Models.Events.UsageDataEvent>());
            _battery = new SystemMonitorData(SystemDataType.Battery, _events.GetEvent<SystemPerformanceMgr.Models.Events.UsageDataEvent>());
            _processor = new SystemMonitorData(SystemDataType.Cpu, _events.GetEvent<SystemPerformanceMgr.Models.Events.UsageDataEvent>());
            _integratedGpu = new SystemMonitorData(SystemDataType.iGpu, _events.GetEvent<SystemPerformanceMgr.Models.Events.UsageDataEvent>());
            _discreteGpu = new SystemMonitorData(SystemDataType.dGpu, _events.GetEvent<SystemPerformanceMgr.Models.Events.UsageDataEvent>());
            _memory = new SystemMonitorData(SystemDataType.Memory, _events.GetEvent<SystemPerformanceMgr.Models.Events.UsageDataEvent>());
            _storage0 = new SystemMonitorData(SystemDataType.SSD0, _events.GetEvent<SystemPerformanceMgr.Models.Events.UsageDataEvent>());
            _storage1 = new SystemMonitorData(SystemDataType.SSD1, _events.GetEvent<SystemPerformanceMgr.Models.Events.UsageDataEvent>());
            _storage2 = new SystemMonitorData(SystemDataType.SSD2, _events.GetEvent<SystemPerformanceMgr.Models.Events.UsageDataEvent>());
            _network = new SystemMonitorData(SystemDataType.Network, _events.GetEvent<SystemPerformanceMgr.Models.Events.UsageDataEvent>());
            // The order listed here is the order of the entries in Data; nothing else in this
            // class reorders it.
            Data = new ObservableCollection<SystemMonitorData>() {
                _system,
                _battery,
                _processor,
                _integratedGpu,
                _discreteGpu,
                _memory,
                _storage0,
                _storage1,
                _storage2,
                _network
            };

            // The first fetch runs on a worker thread without being awaited, so the constructor
            // returns before any entry is filled and the timer may start before this fetch
            // finishes; a tick that comes before it finishes is skipped.
            _fetchTask = Task.Run(async () => await GetDataAsync());

            // This call comes after _fetchTask is assigned, so the first tick never finds it null.
            SetTimer();
        }

        /// <summary>
        /// Initializes and sets the monitoring timer
        /// </summary>
        private void SetTimer() {
            // Interval is in milliseconds, so the data refreshes every 5 seconds. A tick that comes
            // while the previous fetch still runs is skipped, so two fetches never overlap.
            _monitorTimer = new System.Windows.Forms.Timer() {
                Interval = 5000
            };

            // A Windows Forms timer raises Tick on the thread that created it, so the handler runs
            // there and hands each fetch to the thread pool.
            _monitorTimer.Tick += new EventHandler(MonitorTimer_Tick);
            _monitorTimer.Start();
        }

        /// <summary>
        /// Starts a fetch plus its follow-up events on the thread pool, or does nothing while the
        /// last fetch still runs.
        /// </summary>
        private void MonitorTimer_Tick(object sender, EventArgs e) {
            if (!_fetchTask.IsCompleted) {
                return;
            }
            // The whole closure runs on the thread pool, so the Populate methods rewrite entry
            // collections and publish their events off the thread that owns the timer.
            _fetchTask = Task.Run(async () => {
                await GetDataAsync();
                // The data-changed event goes out only after the fetch has handled every query, so
                // listeners see this round's entries together. The constructor's first fetch does
                // not publish it.
                _events.GetEvent<SystemPerformanceMgr.Models.Events.SystemMonitorDataChangeEvent>().Publish();
                // Fan speeds are read after the monitor data, on the same worker thread.
                PublishFanData();
            });
        }

        /// <summary>
        /// Reads the current fan speeds and publishes them as one list, with one FanData per fan in
        /// the order the library returns them.
        /// </summary>
        private void PublishFanData() {
            List<FanSpeed> fans = PerformanceTuningLibrary.FanControl.GetFanSpeed();
            List<FanData> fanDataList = new List<FanData>();

            foreach (FanSpeed fanSpeed in fans) {
                fanDataList.Add(new FanData(fanSpeed.type, (int)fanSpeed.speed));
            }

            // This is published on every tick's fetch, even when the list is empty.
            _events.GetEvent<SystemPerformanceMgr.Models.Events.FanStatusEvent>().Publish(fanDataList);
        }

        /// <summary>
        /// Gathers every reading for one round. The entries in Data are updated as side effects,
        /// and the same collection is returned.
        /// </summary>
        private async Task<ObservableCollection<SystemMonitorData>> GetDataAsync() {
            // All eight queries are requested before any is awaited, so they can be in flight
            // together instead of one after another.
            Task<SystemMonitorLibrary.Hardware.SystemInformation.SystemInformationType> systemInformationTask = _client.GetSystemInformationAsync();
            Task<SystemMonitorLibrary.Hardware.Battery.BatteryInformationType> batteryInformationTask = _client.GetBatteryInformationAsync();
            Task<SystemMonitorLibrary.Hardware.Processor.ProcessorInformationType> processorInformationTask = _client.GetProcessorInformationAsync();
            Task<SystemMonitorLibrary.Hardware.GPU.GpuInformationType> integratedGpuInformationTask = _client.GetIntegratedGpuInformationAsync();
            Task<SystemMonitorLibrary.Hardware.GPU.GpuInformationType> discreteGpuInformationTask = _client.GetDiscreteGpuInformationAsync();
            Task<SystemMonitorLibrary.Hardware.Memory.MemoryInformationType> memoryInformationTask = _client.GetMemoryInformationAsync();
            Task<List<SystemMonitorLibrary.Hardware.Storage.StorageInformationType>> storageInformationTask = _client.GetStorageInformationAsync();
            Task<List<SystemMonitorLibrary.Hardware.Network.NetworkInformationType>> networkInformationTask = _client.GetNetworkInformationAsync();
            List<Task> tasks = new List<Task>() {
                systemInformationTask,
                batteryInformationTask,
                processorInformationTask,
                integratedGpuInformationTask,
                discreteGpuInformationTask,
                memoryInformationTask,
                storageInformationTask,
                networkInformationTask,
            };

            // Each pass waits for whichever remaining query finishes first, applies its result and
            // removes it, so with eight queries the loop runs eight times. Reading Result on a
            // faulted task rethrows, which ends the loop and leaves later results unapplied.
            while (tasks.Count > 0) {
                Task TaskDone = await Task.WhenAny(tasks);

                if (TaskDone == systemInformationTask) {
                    // A null result skips the update, so the entry keeps the rows from the
                    // previous round.
                    if (systemInformationTask.Result != null) {
                        PopulateSystemData(systemInformationTask.Result);
                    }
                }
                else if (TaskDone == batteryInformationTask) {
                    if (batteryInformationTask.Result != null) {
                        PopulateBatteryData(batteryInformationTask.Result);
                    }
                }
                else if (TaskDone == processorInformationTask) {
                    if (processorInformationTask.Result != null) {
                        PopulateProcessorData(processorInformationTask.Result);
                    }
                }
                else if (TaskDone == integratedGpuInformationTask) {
                    if (integratedGpuInformationTask.Result != null) {
                        PopulateIntegratedGpuData(integratedGpuInformationTask.Result);
                    }
                }
                else if (TaskDone == discreteGpuInformationTask) {
                    if (discreteGpuInformationTask.Result != null) {
                        PopulateDiscreteGpuData(discreteGpuInformationTask.Result);
                    }
                }
                else if (TaskDone == memoryInformationTask) {
                    if (memoryInformationTask.Result != null) {
                        PopulateMemoryData(memoryInformationTask.Result);
                    }
                }
                else if (TaskDone == storageInformationTask) {
                    if (storageInformationTask.Result != null) {
                        if (storageInformationTask.Result != null) {
                            // The whole list is passed on; PopulateStorageData maps its first
                            // three items to the three storage slots.
                            PopulateStorageData(storageInformationTask.Result);
                        }
                    }
                }
                else if (TaskDone == networkInformationTask) {
                    if (networkInformationTask.Result != null) {
                        if (networkInformationTask.Result != null) {
                            PopulateNetworkData(networkInformationTask.Result.FirstOrDefault());
                        }
                    }
                }

                tasks.Remove(TaskDone);
            }

            // Returns the same Data instance the constructor created.
            return Data;
        }

        /// <summary>
        /// Rebuilds the system rows. A null or empty field is skipped, but each row keeps its fixed
        /// order number. For example, with no BIOS version the rows carry orders 0, 1, 3, 4 and 5.
        /// </summary>
        private void PopulateSystemData(SystemMonitorLibrary.Hardware.SystemInformation.SystemInformationType systemInformation) {
            if (systemInformation == null) {
                return;
            }
            // A fresh collection replaces the old one, so rows from the previous round never mix
            // with new ones.
            _system.Data = new ObservableCollection<OrderedKeyValuePair>();
            if (!string.IsNullOrEmpty(systemInformation.ProductName)) {
                // The label is looked up by resource key, and the value is shown exactly as the
                // client returned it.
                _system.Data.Add(new OrderedKeyValuePair(0, ResourceDictionaryConverter.GetString("SystemModel"), systemInformation.ProductName));
            }
            if (!string.IsNullOrEmpty(systemInformation.Manufacturer)) {
                _system.Data.Add(new OrderedKeyValuePair(1, ResourceDictionaryConverter.GetString("SystemManufacturer"), systemInformation.Manufacturer));
            }
            if (!string.IsNullOrEmpty(systemInformation.BiosVersion)) {
                _system.Data.Add(new OrderedKeyValuePair(2, ResourceDictionaryConverter.GetString("BiosVersion"), systemInformation.BiosVersion));
            }
            if (!string.IsNullOrEmpty(systemInformation.SystemSKU)) {
                _system.Data.Add(new OrderedKeyValuePair(3, ResourceDictionaryConverter.GetString("SystemSku"), systemInformation.SystemSKU));
            }
            if (!string.IsNullOrEmpty(systemInformation.ECFirmwareVersion)) {
                _system.Data.Add(new OrderedKeyValuePair(4, ResourceDictionaryConverter.GetString("EcVersion"), systemInformation.ECFirmwareVersion));
            }
            if (!string.IsNullOrEmpty(systemInformation.SystemVersion)) {
                _system.Data.Add(new OrderedKeyValuePair(5, ResourceDictionaryConverter.GetString("BaseBoardVersion"), systemInformation.SystemVersion));
            }
        }

        /// <summary>
        /// Publishes the remaining charge on BatteryStatusEvent. The battery entry is reset to an
        /// empty row list and gets no usage sample or gauge label.
        /// </summary>
        private void PopulateBatteryData(SystemMonitorLibrary.Hardware.Battery.BatteryInformationType batteryInformation) {
            if (batteryInformation == null) {
                return;
            }
            _battery.Data = new ObservableCollection<OrderedKeyValuePair>();
            // int.Parse needs plain integer text such as 80. Unlike GenerateUsageData, nothing
            // here strips a unit suffix.
            _events.GetEvent<SystemPerformanceMgr.Models.Events.BatteryStatusEvent>().Publish(int.Parse(batteryInformation.EstimatedChargeRemaining));
        }

        /// <summary>
        /// Rebuilds the processor rows and its one-row summary, then publishes a usage sample built
        /// from the current temperature and usage.
        /// </summary>
        private void PopulateProcessorData(SystemMonitorLibrary.Hardware.Processor.ProcessorInformationType processorInformation) {
            if (processorInformation == null) {
                return;
            }
            _processor.Data = new ObservableCollection<OrderedKeyValuePair>();
            if (!string.IsNullOrEmpty(processorInformation.Name)) {
                _processor.Data.Add(new OrderedKeyValuePair(0, ResourceDictionaryConverter.GetString("Name"), processorInformation.Name));
            }
            if (!string.IsNullOrEmpty(processorInformation.CurrentClockSpeed)) {
                _processor.Data.Add(new OrderedKeyValuePair(1, ResourceDictionaryConverter.GetString("CurrentClock"), processorInformation.CurrentClockSpeed));
            }
            if (!string.IsNullOrEmpty(processorInformation.MaxClockSpeed)) {
                _processor.Data.Add(new OrderedKeyValuePair(2, ResourceDictionaryConverter.GetString("MaxClock"), processorInformation.MaxClockSpeed));
            }

            // The summary holds only the processor name. Its order 10 keeps it apart from the GPU
            // summary rows, which use 11 and 12.
            _processor.SummaryData = new ObservableCollection<OrderedKeyValuePair>();
            if (!string.IsNullOrEmpty(processorInformation.Name)) {
                _processor.SummaryData.Add(new OrderedKeyValuePair(10, ResourceDictionaryConverter.GetString("Cpu"), processorInformation.Name));
            }

            // Usage is published only when at least one detail row was built. A reading with no
            // name and no clock speeds yields no sample, even if it carries temperature and usage.
            if (_processor.Data.Count > 0) {
                UsageData usageData = GenerateUsageData(_processor.Type, processorInformation.CurrentTemperature, processorInformation.CurrentUsage);

                // A null result means the usage text did not parse. In that case nothing is
                // published and the gauge label is left alone.
                if (usageData != null) {
                    _events.GetEvent<SystemPerformanceMgr.Models.Events.UsageDataEvent>().Publish(usageData);
                    // The label is set once, and later rounds find it filled and keep it. The
                    // resource key is the enum name, so SystemDataType.Cpu looks up "Cpu".
                    if (string.IsNullOrEmpty(_processor.Gauge.Label)) {
                        _processor.Gauge.Label = ResourceDictionaryConverter.GetString(_processor.Type.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same steps as the processor method, using GPU fields and four detail rows;
        /// the summary row has order 11.
        /// </summary>
        private void PopulateIntegratedGpuData(SystemMonitorLibrary.Hardware.GPU.GpuInformationType integratedGpuInformation) {
            if (integratedGpuInformation == null) {
                return;
            }
            _integratedGpu.Data = new ObservableCollection<OrderedKeyValuePair>();
            if (!string.IsNullOrEmpty(integratedGpuInformation.Name)) {
                _integratedGpu.Data.Add(new OrderedKeyValuePair(0, ResourceDictionaryConverter.GetString("Name"), integratedGpuInformation.Name));
            }
            if (!string.IsNullOrEmpty(integratedGpuInformation.CoreClockSpeed)) {
                _integratedGpu.Data.Add(new OrderedKeyValuePair(1, ResourceDictionaryConverter.GetString("CoreClockSpeed"), integratedGpuInformation.CoreClockSpeed));
            }
            if (!string.IsNullOrEmpty(integratedGpuInformation.MemoryClockSpeed)) {
                _integratedGpu.Data.Add(new OrderedKeyValuePair(2, ResourceDictionaryConverter.GetString("MemoryClockSpeed"), integratedGpuInformation.MemoryClockSpeed));
            }
            if (!string.IsNullOrEmpty(integratedGpuInformation.Memory)) {
                _integratedGpu.Data.Add(new OrderedKeyValuePair(3, ResourceDictionaryConverter.GetString("Memory"), integratedGpuInformation.Memory));
            }

            _integratedGpu.SummaryData = new ObservableCollection<OrderedKeyValuePair>();
            if (!string.IsNullOrEmpty(integratedGpuInformation.Name)) {
                _integratedGpu.SummaryData.Add(new OrderedKeyValuePair(11, ResourceDictionaryConverter.GetString("iGpu"), integratedGpuInformation.Name));
            }

            if (_integratedGpu.Data.Count > 0) {
                UsageData usageData = GenerateUsageData(_integratedGpu.Type, integratedGpuInformation.Temperature, integratedGpuInformation.Usage);

                if (usageData != null) {
                    _events.GetEvent<SystemPerformanceMgr.Models.Events.UsageDataEvent>().Publish(usageData);
                    if (string.IsNullOrEmpty(_integratedGpu.Gauge.Label)) {
                        _integratedGpu.Gauge.Label = ResourceDictionaryConverter.GetString(_integratedGpu.Type.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// The discrete GPU counterpart of PopulateIntegratedGpuData, with summary order 12 and its
        /// own gauge label.
        /// </summary>
        private void PopulateDiscreteGpuData(SystemMonitorLibrary.Hardware.GPU.GpuInformationType discreteGpuInformation) {
            if (discreteGpuInformation == null) {
                return;
            }
            _discreteGpu.Data = new ObservableCollection<OrderedKeyValuePair>();
            if (!string.IsNullOrEmpty(discreteGpuInformation.Name)) {
                _discreteGpu.Data.Add(new OrderedKeyValuePair(0, ResourceDictionaryConverter.GetString("Name"), discreteGpuInformation.Name));
            }
            if (!string.IsNullOrEmpty(discreteGpuInformation.CoreClockSpeed)) {
                _discreteGpu.Data.Add(new OrderedKeyValuePair(1, ResourceDictionaryConverter.GetString("CoreClockSpeed"), discreteGpuInformation.CoreClockSpeed));
            }
            if (!string.IsNullOrEmpty(discreteGpuInformation.MemoryClockSpeed)) {
                _discreteGpu.Data.Add(new OrderedKeyValuePair(2, ResourceDictionaryConverter.GetString("MemoryClockSpeed"), discreteGpuInformation.MemoryClockSpeed));
            }
            if (!string.IsNullOrEmpty(discreteGpuInformation.Memory)) {
                _discreteGpu.Data.Add(new OrderedKeyValuePair(3, ResourceDictionaryConverter.GetString("Memory"), discreteGpuInformation.Memory));
            }

            _discreteGpu.SummaryData = new ObservableCollection<OrderedKeyValuePair>();
            if (!string.IsNullOrEmpty(discreteGpuInformation.Name)) {
                _discreteGpu.SummaryData.Add(new OrderedKeyValuePair(12, ResourceDictionaryConverter.GetString("dGpu"), discreteGpuInformation.Name));
            }

            if (_discreteGpu.Data.Count > 0) {
                UsageData usageData = GenerateUsageData(_discreteGpu.Type, discreteGpuInformation.Temperature, discreteGpuInformation.Usage);

                if (usageData != null) {
                    _events.GetEvent<SystemPerformanceMgr.Models.Events.UsageDataEvent>().Publish(usageData);
                    if (string.IsNullOrEmpty(_discreteGpu.Gauge.Label)) {
                        _discreteGpu.Gauge.Label = ResourceDictionaryConverter.GetString(_discreteGpu.Type.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Builds the available and total memory rows; memory gets no summary row.
        /// </summary>
        private void PopulateMemoryData(SystemMonitorLibrary.Hardware.Memory.MemoryInformationType memoryInformation) {
            if (memoryInformation == null) {
                return;
            }
            _memory.Data = new ObservableCollection<OrderedKeyValuePair>();
            if (!string.IsNullOrEmpty(memoryInformation.AvailableMemory)) {
                _memory.Data.Add(new OrderedKeyValuePair(0, ResourceDictionaryConverter.GetString("AvailableMemory"), memoryInformation.AvailableMemory));
            }
            if (!string.IsNullOrEmpty(memoryInformation.TotalMemory)) {
                _memory.Data.Add(new OrderedKeyValuePair(1, ResourceDictionaryConverter.GetString("TotalMemory"), memoryInformation.TotalMemory));
            }

            if (_memory.Data.Count > 0) {
                // Memory has no temperature, so null is passed, and the sample carries no
                // temperature rather than 0 or -1.
                UsageData usageData = GenerateUsageData(_memory.Type, null, memoryInformation.Usage);

                if (usageData != null) {
                    _events.GetEvent<SystemPerformanceMgr.Models.Events.UsageDataEvent>().Publish(usageData);
                    if (string.IsNullOrEmpty(_memory.Gauge.Label)) {
                        _memory.Gauge.Label = ResourceDictionaryConverter.GetString(_memory.Type.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Maps list positions to slots: items 0, 1 and 2 go to _storage0, _storage1 and _storage2,
        /// and any later items are ignored. With a two-item list, _storage2 is not touched and
        /// keeps its earlier rows.
        /// </summary>
        private void PopulateStorageData(List<SystemMonitorLibrary.Hardware.Storage.StorageInformationType> storageInformationList) {
            if (storageInformationList == null) {
                return;
            }

            for (int i = 0; i < storageInformationList.Count; i++) {
                switch (i) {
                    case 0:
                        PopulateStorageEntry(storageInformationList[i], _storage0);
                        break;
                    case 1:
                        PopulateStorageEntry(storageInformationList[i], _storage1);
                        break;
                    case 2:
                        PopulateStorageEntry(storageInformationList[i], _storage2);
                        break;
                }
            }
        }

        /// <summary>
        /// Fills one storage slot from one item of the client's list. It publishes the slot's usage
        /// sample under that slot's own SystemDataType.
        /// </summary>
        private void PopulateStorageEntry(SystemMonitorLibrary.Hardware.Storage.StorageInformationType storageInformation, SystemMonitorData storageData) {
            storageData.Data = new ObservableCollection<OrderedKeyValuePair>();
            if (!string.IsNullOrEmpty(storageInformation.Name)) {
                storageData.Data.Add(new OrderedKeyValuePair(0, ResourceDictionaryConverter.GetString("Name"), storageInformation.Name));
            }
            if (!string.IsNullOrEmpty(storageInformation.FreeSpace)) {
                storageData.Data.Add(new OrderedKeyValuePair(1, ResourceDictionaryConverter.GetString("FreeSpace"), storageInformation.FreeSpace));
            }
            if (!string.IsNullOrEmpty(storageInformation.TotalSize)) {
                storageData.Data.Add(new OrderedKeyValuePair(2, ResourceDictionaryConverter.GetString("TotalSize"), storageInformation.TotalSize));
            }
            if (!string.IsNullOrEmpty(storageInformation.InterfaceType)) {
                storageData.Data.Add(new OrderedKeyValuePair(3, ResourceDictionaryConverter.GetString("Interface"), storageInformation.InterfaceType));
            }
            if (!string.IsNullOrEmpty(storageInformation.PowerOnCount)) {
                storageData.Data.Add(new OrderedKeyValuePair(4, ResourceDictionaryConverter.GetString("PowerOnCount"), storageInformation.PowerOnCount));
            }
            if (!string.IsNullOrEmpty(storageInformation.PowerOnHours)) {
                storageData.Data.Add(new OrderedKeyValuePair(5, ResourceDictionaryConverter.GetString("PowerOnHours"), storageInformation.PowerOnHours));
            }

            // As with the other parts, a slot with no detail row publishes no usage sample.
            if (storageData.Data.Count > 0) {
                UsageData usageData = GenerateUsageData(storageData.Type, storageInformation.Temperature, storageInformation.Usage);

                if (usageData != null) {
                    _events.GetEvent<SystemPerformanceMgr.Models.Events.UsageDataEvent>().Publish(usageData);
                    // The label puts the "Storage" resource text and the logical disk name on two
                    // lines. Without a disk name the label stays empty and is tried again next
                    // round.
                    if (string.IsNullOrEmpty(storageData.Gauge.Label) && !string.IsNullOrEmpty(storageInformation.LogicalDiskName)) {
                        storageData.Gauge.Label = ResourceDictionaryConverter.GetString("Storage") + "\n" + storageInformation.LogicalDiskName;
                    }
                }
            }
        }

        /// <summary>
        /// Only the first adapter is passed in, null when there is none. This method publishes no
        /// usage event.
        /// </summary>
        private void PopulateNetworkData(SystemMonitorLibrary.Hardware.Network.NetworkInformationType networkInformation) {
            if (networkInformation == null) {
                return;
            }
            // Network rows are rebuilt like the others, but nothing here sets a gauge label.
            _network.Data = new ObservableCollection<OrderedKeyValuePair>();
            if (!string.IsNullOrEmpty(networkInformation.Name)) {
                _network.Data.Add(new OrderedKeyValuePair(0, ResourceDictionaryConverter.GetString("Name"), networkInformation.Name));
            }
            if (!string.IsNullOrEmpty(networkInformation.UploadSpeed)) {
                _network.Data.Add(new OrderedKeyValuePair(1, ResourceDictionaryConverter.GetString("UploadSpeed"), networkInformation.UploadSpeed));
            }
            if (!string.IsNullOrEmpty(networkInformation.DownloadSpeed)) {
                _network.Data.Add(new OrderedKeyValuePair(2, ResourceDictionaryConverter.GetString("DownloadSpeed"), networkInformation.DownloadSpeed));
            }
        }

        /// <summary>
        /// Parses temperature and usage data and generates UsageData for charting
        /// </summary>
        /// <param name="type">type of data</param>
        /// <param name="tempString">temperature data string</param>
        /// <param name="usageString">usage data stirng</param>
        /// <returns>generated usage data</returns>
        private UsageData GenerateUsageData(SystemDataType type, string tempString, string usageString) {
            // Both values start at 0, so a null usage string yields usage 0, and a null
            // temperature string takes the null-temperature branch below.
            float temp = 0;
            float usage = 0;

            // Separate unit
            if (tempString != null) {
                // Only the text before the first space is parsed, so "37.6 %" becomes "37.6". A
                // space at index 0 fails the > 0 test, and then the whole string is parsed.
                int tempIndex = tempString.IndexOf(" ");
                // An unparsable temperature becomes -1 instead of dropping the sample; for
                // example, "n/a" gives -1.
                temp = float.TryParse(tempIndex > 0 ? tempString.Substring(0, tempIndex) : tempString, out temp) ? temp : -1;
            }
            if (usageString != null) {
                int usageIndex = usageString.IndexOf(" ");
                // Unlike temperature, an unparsable usage rejects the whole sample by returning
                // null. float.TryParse reads the number using the current culture's format.
                if (!float.TryParse(usageIndex > 0 ? usageString.Substring(0, usageIndex) : usageString, out usage)) {
                    return null;
                }
            }

            if (tempString == null) {
                // Math.Round rounds halves to even here, so 37.6 gives 38 and 2.5 gives 2.
                return new UsageData(type, null, (int)Math.Round(usage));
            }

            // A temperature of "71.5 C" parses to 71.5 and rounds to 72, the even neighbour.
            return new UsageData(type, ((int)Math.Round(temp)), (int)Math.Round(usage));
        }
    }
}
