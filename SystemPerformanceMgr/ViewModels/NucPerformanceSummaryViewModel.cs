/*
 * Backs the performance summary card. It asks the mode manager whether power modes are supported,
 * and only then builds the detail command, the CPU gauge and the fan list, and subscribes to fan
 * status, power mode and fan mode events. Each handler copies the newest value, from the event
 * payload or from the manager, into a bound property. Opening the card navigates the main region
 * to the detail page with the card title, then fills the detail region with the performance page.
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
    using Prism.Regions;
    using SystemPerformanceMgr.Interfaces;
    using SystemPerformanceMgr.Models;
    using SystemPerformanceMgr.Models.Events;
    using System.Collections.Generic;
    using static Infrastructure.Models.ResourceDictionaryConverter;

    public class NucPerformanceSummaryViewModel : BaseDetailViewModel
    {
        #region Constructors

        public NucPerformanceSummaryViewModel(IEventAggregator events, 
            IRegionManager regionManager, 
            INucPerformanceModeManager performanceModeManager, 
            ICustomResourceManager resourceManager) : base(resourceManager, IconType.Performance)
        {
            _events = events;
            _regionManager = regionManager;
            _performanceModeManager = performanceModeManager;
            // When this is false, nothing below runs: OpenDetailView, CpuGauge, CpuMode, FanMode
            // and Fans keep their defaults and no events are subscribed, so bindings to them see
            // null or default values.
            _supported = _performanceModeManager.PowerModesSupported;

            if (_supported)
            {
                _openDetailView = new DelegateCommand(NavToDetailView);
                _events.GetEvent<FanStatusEvent>().Subscribe(UpdateFanStatus);
                _events.GetEvent<PowerModeChangedEvent>().Subscribe(UpdatePowerMode);
                _events.GetEvent<FanModeChangedEvent>().Subscribe(UpdateFanMode);

                // Initial modes are read directly from the manager so the card shows the right
                // state before any change event arrives.
                _cpuMode = _performanceModeManager.CurrentPowerMode;
                _fanMode = _performanceModeManager.CurrentFanMode;
               
                // The gauge is given the usage event itself, so this view model never forwards CPU
                // readings.
                CpuGauge = new UsageGaugeData(SystemDataType.Cpu, _events.GetEvent<UsageDataEvent>(), 0, GetString("Cpu"));
                // Stays empty until the first FanStatusEvent replaces it.
                _fans = new List<FanData>();
            }
        }
        #endregion Constructors

            #region Properties

        private readonly IRegionManager _regionManager;
        private readonly IEventAggregator _events;
        private readonly INucPerformanceModeManager _performanceModeManager;
        private readonly bool _supported;

        public bool Supported { get => _supported; }

        private const string CPU_MODE_PROPERTY_NAME = "CpuMode";
        private PowerProfile _cpuMode;
        public PowerProfile CpuMode
        {
            get => _cpuMode;
            set => SetProperty(ref _cpuMode, value, CPU_MODE_PROPERTY_NAME);
        }

        private UsageGaugeData _cpuGauge;
        public UsageGaugeData CpuGauge
        {
            get => _cpuGauge;
            set => SetProperty(ref _cpuGauge, value);
        }

        private const string FAN_MODE_PROPERTY_NAME = "FanMode";
         
        private string _fanMode;
        public string FanMode
        {
            get => _fanMode;
            set => SetProperty(ref _fanMode, value, FAN_MODE_PROPERTY_NAME);
        }

        private const string FAN_PROPERTY_NAME = "Fans";
        public List<FanData> _fans;
        public List<FanData> Fans
        {
            get { return _fans; }
            set { SetProperty(ref _fans, value, FAN_PROPERTY_NAME); }
        }

        public bool ShowLabel { get => true; }

        private DelegateCommand _openDetailView;
        public DelegateCommand OpenDetailView
        {
            get => _openDetailView;
            set => SetProperty(ref _openDetailView, value);
        }

        #endregion Properties

        #region Methods

        //event handler to renew fan status for UI
        private void UpdateFanStatus(List<FanData> data)
        {
            // The payload replaces the list rather than being merged into it. SetProperty skips a
            // reference that is already stored, so the explicit raise still notifies bindings when
            // the same list instance is published again.
            Fans = data;
            RaisePropertyChanged(FAN_PROPERTY_NAME);
        }
       
        private void UpdatePowerMode()
        {
            // PowerModeChangedEvent carries no payload, so the current mode is read back from the
            // manager.
            CpuMode = _performanceModeManager.CurrentPowerMode;
            RaisePropertyChanged(CPU_MODE_PROPERTY_NAME);
        }

        private void UpdateFanMode()
        {
            FanMode = _performanceModeManager.CurrentFanMode;
            RaisePropertyChanged(FAN_MODE_PROPERTY_NAME);
        }

        private void NavToDetailView()
        {
            // The localized card title reaches DetailView as the "CardTitle" navigation parameter.
            NavigationParameters parameters = new NavigationParameters
            {
                { "CardTitle", ResourceDictionaryConverter.GetString("PerformanceCardTitleString") }
            };
            // The region indexer fails if no region with that name is registered; PerformanceView
            // is then requested in the inner region without parameters.
            _regionManager.Regions["MainContentRegion"].RequestNavigate("DetailView", parameters);
            _regionManager.Regions["DetailContentRegion"].RequestNavigate("PerformanceView");
        }
        #endregion Methods
    }
}
