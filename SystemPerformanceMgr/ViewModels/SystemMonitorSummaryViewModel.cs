/*
 * Keeps the summary card's key/value rows and usage gauges in step with the system monitor's data.
 * At construction and on each data-change event, UpdateData walks the monitor's entries and routes
 * each one by type. Summary pairs are merged into DataSummary by key, and gauges are matched
 * against Gauges by type. New items are added through the application dispatcher, so the bound
 * collections change on the UI thread.
 */
using Infrastructure;
using Infrastructure.Enums;
using Infrastructure.Interfaces;
using Infrastructure.Models;
using Infrastructure.ViewModels;
using Prism.Events;
using Prism.Regions;
using SystemPerformanceMgr.Interfaces;
using SystemPerformanceMgr.Models;
using SystemPerformanceMgr.Models.Events;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace SystemPerformanceMgr.ViewModels
{
	public class SystemMonitorSummaryViewModel : NavBaseSummaryViewModel
	{
		private const string CARD_TITLE_STRING = "SystemMonitorTitleString";
		private const string DETAIL_CARD_NAME = "SystemMonitorCardView";
		private const IconType CARD_ICON_TYPE = IconType.SystemMonitor;

		private readonly IEventAggregator _events;
		private readonly ISystemMonitor _monitor;
		private ObservableCollection<OrderedKeyValuePair> _dataSummary;
		private ObservableCollection<UsageGaugeData> _gauges;

		public ObservableCollection<OrderedKeyValuePair> DataSummary
		{
			get => _dataSummary;
			set => SetProperty(ref _dataSummary, value);
		}
		public ObservableCollection<UsageGaugeData> Gauges
		{
			get => _gauges;
			set => SetProperty(ref _gauges, value);
		}

		public bool ShowLabel => true;

		public SystemMonitorSummaryViewModel(IRegionManager regionMgr, IEventAggregator events, ISystemMonitor monitor, ICustomResourceManager resourceManager) :
			base(regionMgr, resourceManager, CARD_TITLE_STRING, DETAIL_CARD_NAME, CARD_ICON_TYPE)
		{
			_events = events;
			_monitor = monitor;
			_events.GetEvent<SystemMonitorDataChangeEvent>().Subscribe(UpdateData);

			_dataSummary = new ObservableCollection<OrderedKeyValuePair>();

			// Four placeholder gauges at zero give the card a fixed starting set, and ShowGauge
			// later swaps in the monitor's own gauges by type. Memory and Storage show no
			// temperature.
			UsageGaugeData CPUGauge = new UsageGaugeData(SystemDataType.Cpu, _events.GetEvent<UsageDataEvent>(), 0, ResourceDictionaryConverter.GetString("Cpu"), 0);
			UsageGaugeData iGPUGauge = new UsageGaugeData(SystemDataType.iGpu, _events.GetEvent<UsageDataEvent>(), 0, ResourceDictionaryConverter.GetString("iGpu"), 0);
			UsageGaugeData MemoryGauge = new UsageGaugeData(SystemDataType.Memory, _events.GetEvent<UsageDataEvent>(), 0, ResourceDictionaryConverter.GetString("Memory"), 0) { Temp = null };
			UsageGaugeData StorageGauge = new UsageGaugeData(SystemDataType.SSD0, _events.GetEvent<UsageDataEvent>(), 0, ResourceDictionaryConverter.GetString("Storage"), 0) { Temp = null };
			_gauges = new ObservableCollection<UsageGaugeData>()
			{
				CPUGauge,
				iGPUGauge,
				MemoryGauge,
				StorageGauge
			};

			UpdateData();
		}

		/// <summary>
		/// Merges pairs by key: a key already present has its Value updated in place, and an unseen
		/// key is appended. Null or empty input is ignored. A repeated update therefore never
		/// duplicates a row, and rows keep the order in which they were first seen.
		/// </summary>
		private void AddSummaryData(ObservableCollection<OrderedKeyValuePair> SummaryData)
		{
			if (SummaryData != null && SummaryData.Count > 0)
			{
				foreach (OrderedKeyValuePair newData in SummaryData)
				{
					OrderedKeyValuePair existingPair = DataSummary.FirstOrDefault(x => x.Key == newData.Key);
					if (existingPair != null)
					{
						existingPair.Value = newData.Value;
					}
					else
					{
						// The pair is appended on the UI thread because this collection is bound
						// to the view.
						Application.Current.Dispatcher.Invoke(() => DataSummary.Add(newData));
					}
				}
			}
		}

		/// <summary>
		/// Matches gauges by Type. An unseen type, such as SSD1, which has no placeholder, is
		/// appended. A matching type with a different Label replaces the old gauge at the same
		/// index, so the gauge keeps its position on the card.
		/// </summary>
		private void ShowGauge(UsageGaugeData Gauge)
		{
			if (Gauge != null)
			{
				UsageGaugeData existingGauge = Gauges.FirstOrDefault(x => x.Type.Equals(Gauge.Type));
				if (existingGauge == null)
				{
					Application.Current.Dispatcher.Invoke(() => Gauges.Add(Gauge));
				}
				else if (existingGauge.Label != Gauge.Label)
				{
					Application.Current.Dispatcher.Invoke(() =>
					{
						int index = Gauges.IndexOf(existingGauge);
						Gauges[index] = Gauge;
					});
				}
				else
				{
					existingGauge = Gauge;
				}
			}
		}

		/// <summary>
		/// Cpu, iGpu, Memory and the SSD types feed both rows and gauges; dGpu and Network feed
		/// rows only; any other type is skipped.
		/// </summary>
		private void UpdateData()
		{
			foreach (SystemMonitorData monitorData in _monitor.Data)
			{
				switch (monitorData.Type)
				{
					case SystemDataType.iGpu:
					case SystemDataType.Memory:
					case SystemDataType.SSD0:
					case SystemDataType.SSD1:
					case SystemDataType.SSD2:
					case SystemDataType.Cpu:
						AddSummaryData(monitorData.SummaryData);
						ShowGauge(monitorData.Gauge);
						break;
					case SystemDataType.dGpu:
					case SystemDataType.Network:
						AddSummaryData(monitorData.SummaryData);
						break;
					case SystemDataType.Hardware:
						// Hardware facts are added once and skipped when their first key is
						// already present. An empty summary takes a copy of the collection; otherwise
						// its pairs are appended on the UI thread.
						if (monitorData.Data.Count > 0 && DataSummary.FirstOrDefault(x => x.Key == monitorData.Data.First().Key) == null)
						{
							if (DataSummary.Count > 0)
							{
								Application.Current.Dispatcher.Invoke(() => DataSummary.AddRange(monitorData.Data));
							}
							else
							{
								DataSummary = new ObservableCollection<OrderedKeyValuePair>(monitorData.Data);
							}
						}
						break;
				}
			}
		}
	}
}
