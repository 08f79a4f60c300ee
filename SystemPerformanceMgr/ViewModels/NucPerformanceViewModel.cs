/*
 * Backs the performance detail page. If the mode manager reports power modes supported, it creates
 * CPU and discrete GPU gauges and reads the BIOS power setting. It then fills the CPU and fan mode
 * lists and selects the modes currently active. Choosing a mode in the UI asks the manager first,
 * and the bound selection changes only if the manager reports success. Fan readings arrive through
 * FanStatusEvent and replace the Fans list.
 */
namespace SystemPerformanceMgr.ViewModels
{
    using Infrastructure.Enums;
    using Infrastructure.Interfaces;
    using Infrastructure.Models;
    using Infrastructure.ViewModels;
    using PerformanceTuningLibrary;
    using Prism.Commands;
    using Prism.Events;
    using SystemPerformanceMgr.Interfaces;
    using SystemPerformanceMgr.Models;
    using SystemPerformanceMgr.Models.Events;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using static Infrastructure.Models.ResourceDictionaryConverter;

    public class NucPerformanceViewModel : BaseDetailViewModel
    {
        #region Constructors

        public NucPerformanceViewModel(IEventAggregator events, 
            INucPerformanceModeManager performanceModeManager,
            ICustomResourceManager resourceManager) : base(resourceManager, IconType.Performance)
        {
            _events = events;
            _performanceModeManager = performanceModeManager;          
            // Supported is set only here. When it is false, the gauges, lists, selections and BIOS
            // setting stay null or default, and no event is subscribed.
            Supported = _performanceModeManager.PowerModesSupported;
            if (Supported)
            {
                _events.GetEvent<FanStatusEvent>().Subscribe(UpdateFanStatus);
                CpuGauge = new UsageGaugeData(SystemDataType.Cpu, _events.GetEvent<UsageDataEvent>(), 0, GetString("Cpu"));
                // Both gauges listen to the same UsageDataEvent and differ only by data type and
                // label.
                dGpuGauge = new UsageGaugeData(SystemDataType.dGpu, _events.GetEvent<UsageDataEvent>(), 0, GetString("dGpu"));
                _fans = new List<FanData>();
                // Read once at construction; nothing in this view model refreshes it afterwards.
                _currentBiosSetting = _performanceModeManager.CurrentBiosPowerSetting;
                _cpuPowerModes = new ObservableCollection<PowerProfile>(_performanceModeManager.SupportedCpuModes);
                // The field is written directly, not through the property, so building the page
                // does not call SetPowerMode. If the current mode matches no supported entry, the
                // selection stays at its default.
                _selectedCpuPowerMode = _cpuPowerModes.FirstOrDefault(x => x.Equals(_performanceModeManager.CurrentPowerMode));
                _fanModes = new ObservableCollection<string>(_performanceModeManager.SupportedFanModes);
                // Same lookup for fan modes using string Equals, which is ordinal and
                // case-sensitive, so "Quiet" would not match "quiet".
                _selectedFanMode = _fanModes.FirstOrDefault(x => x.Equals(_performanceModeManager.CurrentFanMode));
            }         
        }

        #endregion Constructors

        #region Properties

        private readonly IEventAggregator _events;
        private readonly INucPerformanceModeManager _performanceModeManager;
    
        public bool ShowLabel { get => true; }
        public bool Supported { get; }
        private UsageGaugeData _cpuGauge;
        public UsageGaugeData CpuGauge
        {
            get => _cpuGauge;
            set => SetProperty(ref _cpuGauge, value);
        }

        private UsageGaugeData _dgpuGauge;
        public UsageGaugeData dGpuGauge
        {
            get => _dgpuGauge;
            set => SetProperty(ref _dgpuGauge, value);
        }

        // backing field for fans
        private const string FAN_PROPERTY_NAME = "Fans";
        public List<FanData> _fans;
        public List<FanData> Fans
        {
            get { return _fans; }
            set { SetProperty(ref _fans, value, FAN_PROPERTY_NAME); }
        }

        private PowerSetting _currentBiosSetting;
        public PowerSetting CurrentBiosSetting
        {
            get => _currentBiosSetting;
            set => SetProperty(ref _currentBiosSetting, value);
        }

        private ObservableCollection<PowerProfile> _cpuPowerModes;
        public ObservableCollection<PowerProfile> CpuPowerModes
        {
            get => _cpuPowerModes;
            set => SetProperty(ref _cpuPowerModes, value);
        }

        private PowerProfile _selectedCpuPowerMode;
        public PowerProfile SelectedCpuPowerMode
        {
            get => _selectedCpuPowerMode;
            set
            {
                // The manager is asked before the field changes, and a false result leaves the
                // field and notifications untouched. Selecting the mode that is already chosen
                // still calls SetPowerMode, because this check runs before SetProperty's equality
                // test.
                if (_performanceModeManager.SetPowerMode(value))
                    SetProperty(ref _selectedCpuPowerMode, value);
            }
        }

        private string _selectedFanMode;
        public string SelectedFanMode
        {
            get => _selectedFanMode;
            set
            {
                // Same rule for fan modes: SetFanMode runs on every set, and only a true result
                // stores and announces the new name.
                if (_performanceModeManager.SetFanMode(value))
                    SetProperty(ref _selectedFanMode, value);
            }
        }

        private ObservableCollection<string> _fanModes;
        public ObservableCollection<string> FanModes
        {
            get => _fanModes;
            set => SetProperty(ref _fanModes, value);
        }

        #endregion Properties

        #region Methods

        //event handler to renew fan status for UI
        private void UpdateFanStatus(List<FanData> data)
        {           
            // The explicit raise makes bindings re-read even when the publisher sends the same
            // list instance a second time.
            Fans = data;
            RaisePropertyChanged(FAN_PROPERTY_NAME);
        }

        #endregion Methods
    }
}
