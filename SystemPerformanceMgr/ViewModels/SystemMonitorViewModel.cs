/*
 * Backs the system monitor detail page: the per-device entries in Data, the hardware entry in
 * DataHw, the fan readings and the battery level. Each is refreshed by its own aggregator event
 * for data change, fan status or battery status. The handlers raise property changes so that
 * bindings pick up the new values. ReturnToMainView navigates the main content region back to the
 * profiles view.
 */
using Infrastructure;
using Infrastructure.Enums;
using Infrastructure.Interfaces;
using Infrastructure.Models;
using Infrastructure.ViewModels;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using SystemPerformanceMgr.Interfaces;
using SystemPerformanceMgr.Models;
using SystemPerformanceMgr.Models.Events;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SystemPerformanceMgr.ViewModels
{
	public class SystemMonitorViewModel : BaseDetailViewModel
	{
        private const IconType ICON_TYPE = IconType.SystemMonitor;
        private const string MAIN_CONTENT_REGION = "MainContentRegion";
		private const string PROFILES_VIEW = "ProfilesView";
		private const string PERCENT_SYMBOL_KEY = "PercentSymbol";
		private const string BATTERY_PERCENT_STRING_PROPERTY_NAME = "BatteryPercentString";
		private const string DATA_HW_PROPERTY_NAME = "DataHw";
		private const string DATA_PROPERTY_NAME = "Data";
		private const string FAN_PROPERTY_NAME = "Fans";

		private readonly IRegionManager _regionMgr;
		private readonly IEventAggregator _events;
		private readonly ISystemMonitor _monitor;
		private ObservableCollection<SystemMonitorData> _data;
		public List<FanData> _fans;
		private SystemMonitorData _dataHw;
		/// <summary>
		/// A value of -1 means there is no battery reading yet, so BatteryPercentString stays empty
		/// until the first BatteryStatusEvent arrives.
		/// </summary>
		private int _batteryPercent = -1;
		private readonly string _localizedPercentString;
		private DelegateCommand _returnToMainView;

		public ObservableCollection<SystemMonitorData> Data
		{
			get => _data;
			set => SetProperty(ref _data, value, DATA_PROPERTY_NAME);
		}

		public List<FanData> Fans
		{
			get => _fans;
			set => SetProperty(ref _fans, value, FAN_PROPERTY_NAME);
		}
		public bool ShowLabel => true;

		public SystemMonitorData DataHw
		{
			get => _dataHw;
			set => SetProperty(ref _dataHw, value, DATA_HW_PROPERTY_NAME);
		}

		public int BatteryPercent 
		{ 
			get => _batteryPercent;
			set => SetProperty(ref _batteryPercent, value);
		}
		/// <summary>
		/// This property is derived and has no setter, so UpdateBattery raises its change itself.
		/// For example, 57 with a localized symbol of % gives "57%".
		/// </summary>
		public string BatteryPercentString => _batteryPercent == -1 ? "" : _batteryPercent.ToString() + _localizedPercentString;
		public DelegateCommand ReturnToMainView
		{
			get => _returnToMainView;
			set => SetProperty(ref _returnToMainView, value);
		}

		public SystemMonitorViewModel(IRegionManager regionMgr, IEventAggregator events, ISystemMonitor monitor, ICustomResourceManager resourceManager) :
			base(resourceManager, ICON_TYPE)
		{
			_events = events;
			_regionMgr = regionMgr;
			_monitor = monitor;
			_returnToMainView = new DelegateCommand(NavBack);
			_data = new ObservableCollection<SystemMonitorData>();
			_dataHw = null;
			_fans = new List<FanData>();
			_localizedPercentString = ResourceDictionaryConverter.GetString(PERCENT_SYMBOL_KEY);
            // Fills Data and DataHw from the monitor's current entries before the events are
            // subscribed, so the page starts out populated.
            UpdateData();
			_events.GetEvent<BatteryStatusEvent>().Subscribe(UpdateBattery);
			_events.GetEvent<SystemMonitorDataChangeEvent>().Subscribe(UpdateData);
			_events.GetEvent<FanStatusEvent>().Subscribe(UpdateFans);
		}

		/// <summary>
		/// Fans is raised again after the assignment because SetProperty stays silent when the same
		/// list instance is passed back.
		/// </summary>
		private void UpdateFans(List<FanData> fanUpdate)
		{
			Fans = fanUpdate;
			RaisePropertyChanged(FAN_PROPERTY_NAME);
		}

		/// <summary>
		/// Rebuilds Data from scratch on every change and keeps only the entries that have at least
		/// one data pair, in the monitor's order. DataHw is replaced only by a non-empty Hardware
		/// entry, so an empty one leaves the previous value showing.
		/// </summary>
		private void UpdateData()
		{
			Data = new ObservableCollection<SystemMonitorData>();
			foreach (SystemMonitorData monitorData in _monitor.Data)
			{
				switch (monitorData.Type)
				{
					case SystemDataType.Cpu:
					case SystemDataType.iGpu:
					case SystemDataType.Memory:
					case SystemDataType.SSD0:
					case SystemDataType.SSD1:
					case SystemDataType.SSD2:
					case SystemDataType.dGpu:
					case SystemDataType.Network:
						if (monitorData.Data.Count > 0)
						{
							Data.Add(monitorData);
						}
						break;
					case SystemDataType.Hardware:
						if (monitorData.Data.Count > 0)
						{
							DataHw = monitorData;
						}
						break;
				}
			}
			// These are raised explicitly so the view refreshes even when DataHw is still the same
			// instance.
			RaisePropertyChanged(DATA_PROPERTY_NAME);
			RaisePropertyChanged(DATA_HW_PROPERTY_NAME);
		}

		private void UpdateBattery(int batteryPercent)
		{
			BatteryPercent = batteryPercent;
			RaisePropertyChanged(BATTERY_PERCENT_STRING_PROPERTY_NAME);
		}

		private void NavBack() => _regionMgr.Regions[MAIN_CONTENT_REGION].RequestNavigate(PROFILES_VIEW);
	}
}
