/*
 * Exposes five Arduino LED zones to a view and opens the chassis LED detail card. The constructor
 * looks each zone up once in the pattern manager's zone list by its zone index. After that, the
 * view sees zone changes only through property change notifications. These are raised in bulk when
 * the profiles navigation event fires, or for a single zone when a zone pattern change event names
 * it.
 */
using System.Linq;
using NucLedMgr.Arduino.Interfaces;
using NucLedMgr.Arduino.Models;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using Infrastructure.Enums;
using Infrastructure.Events;
using Infrastructure.Models;
using Infrastructure.Interfaces;

namespace NucLedMgr.ViewModels
{
	public class LedSummaryViewModel: BindableBase
	{
		private readonly IEventAggregator _events;

		private readonly IRegionManager _regionMgr;

		private readonly IPatternManager _patternMgr;

		private DelegateCommand _openDetailView;

		public ArduinoLedData PowerButton { get; set; }

		public ArduinoLedData FrontPanel { get; set; }

		public ArduinoLedData FrontConnectors { get; set; }

		public ArduinoLedData LeftSide { get; set; }

		public ArduinoLedData RightSide { get; set; }

		public DelegateCommand OpenDetailView {
			get { return _openDetailView; }
			set {
				SetProperty(ref _openDetailView, value);
			}
		}

		public LedSummaryViewModel(IEventAggregator events, IRegionManager regionMgr, IPatternManager patternMgr)
		{
			_regionMgr = regionMgr;
			_events = events;
			OpenDetailView = new DelegateCommand(NavToDetailView);

			_events.GetEvent<NavigateToProfilesView>().Subscribe(RefreshUi);
			_events.GetEvent<ZoneColorPatternChangeEvent>().Subscribe(UpdateUiPattern);
			
			_patternMgr = patternMgr;

			// FirstOrDefault yields null when no zone has the index. The later handlers only
			// re-notify these same references and never look the zones up again. PowerButton is
			// bound to the zone with index Error.
			PowerButton = _patternMgr.ArduinoZones.FirstOrDefault(x => x.Index == MonsterCoveZone.Error);
			FrontPanel = _patternMgr.ArduinoZones.FirstOrDefault(x => x.Index == MonsterCoveZone.Skull);
			FrontConnectors = _patternMgr.ArduinoZones.FirstOrDefault(x => x.Index == MonsterCoveZone.BottomFront);
			LeftSide = _patternMgr.ArduinoZones.FirstOrDefault(x => x.Index == MonsterCoveZone.BottomLeft);
			RightSide = _patternMgr.ArduinoZones.FirstOrDefault(x => x.Index == MonsterCoveZone.BottomRight);
		}

		private void RefreshUi()
		{
			RaisePropertyChanged("PowerButton");
			RaisePropertyChanged("FrontPanel");
			RaisePropertyChanged("FrontConnectors");
			RaisePropertyChanged("LeftSide");
			RaisePropertyChanged("RightSide");
		}

		/// <summary>
		/// Maps the changed zone to the property bound to it. Only Skull, BottomRight, BottomLeft
		/// and BottomFront raise a notification; Error and any other value raise none.
		/// </summary>
		private void UpdateUiPattern(MonsterCoveZone Zone)
		{
			switch (Zone)
			{
			case MonsterCoveZone.Error:
				break;
			case MonsterCoveZone.Skull:
				RaisePropertyChanged("FrontPanel");
				break;
			case MonsterCoveZone.BottomRight:
				RaisePropertyChanged("RightSide");
				break;
			case MonsterCoveZone.BottomLeft:
				RaisePropertyChanged("LeftSide");
				break;
			case MonsterCoveZone.BottomFront:
				RaisePropertyChanged("FrontConnectors");
				break;
			default:
				break;
			}
		}

		/// <summary>
		/// Navigates the main region to DetailView, passing the localized title under "CardTitle".
		/// It then navigates the detail region to ChassisLedView, in that order.
		/// </summary>
		private void NavToDetailView()
		{
			NavigationParameters param = new NavigationParameters();
			param.Add("CardTitle", ResourceDictionaryConverter.GetString("ChassisLedCardTitleString"));
			_regionMgr.Regions["MainContentRegion"].RequestNavigate("DetailView", param);
			_regionMgr.Regions["DetailContentRegion"].RequestNavigate("ChassisLedView");
		}
	}
}
