/*
 * Summarizes the WMI-controlled LEDs of the machine for a view. Each LED, the profile list and the
 * current profile are read live from the settings manager, so the view learns of changes only when
 * an event handler raises property change notifications. The constructor chooses the logo from the
 * resource manager and always subscribes to the LED error event. It subscribes to the loaded,
 * navigation, behavior change, disabled and profile events and creates the detail command only
 * when the NUC type is not Error. The On property turns every LED off or restores them through the
 * settings manager.
 */
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Infrastructure.Enums;
using Infrastructure.Events;
using NucLedMgr.Interfaces;
using NucLedMgr.Models;
using NucLedMgr.WMI.Models;
using NucLedMgr.WMI.Models.Events;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using Infrastructure.Models;
using Infrastructure.Interfaces;

namespace NucLedMgr.ViewModels
{
	internal class WmiLedSummaryViewModel: BindableBase
	{
		private readonly IEventAggregator _events;

		private readonly IRegionManager _regionMgr;
		private readonly ISettingsManager _settingsMgr;
		private readonly IColorManager _colorMgr;
		private DelegateCommand _openDetailView;

		/// <summary>
		/// The getter reads through to the settings manager, and the setter discards its value, so
		/// a two-way binding cannot replace the LED object. The six LED properties below follow the
		/// same pattern.
		/// </summary>
		public Led PowerButton {
			get { return _settingsMgr.PowerButton; }
			set {}
		}

		public Led Front1 {
			get { return _settingsMgr.Front1; }
			set {}
		}

		public Led Front2 {
			get { return _settingsMgr.Front2; }
			set {}
		}

		public Led Front3 {
			get { return _settingsMgr.Front3; }
			set {}
		}

		public Led Skull {
			get { return _settingsMgr.Skull; }
			set {}
		}

		public Led Eyes {
			get { return _settingsMgr.Eyes; }
			set {}
		}

		public Led Hdd {
			get { return _settingsMgr.Hdd; }
			set {}
		}

		/// <summary>
		/// On is the inverse of Disabled. The setter sets the Disabled flag first, then either
		/// restores the previous LED state or disables all LEDs. After that it re-notifies On and
		/// every LED property.
		/// </summary>
		public bool On
		{
			get { return !_settingsMgr.Disabled;}
			set
			{
				_settingsMgr.Disabled = !value;
				if(value)
					_settingsMgr.ApplyPrevious();
				else
					_settingsMgr.DisableAll();
				RaisePropertyChanged("On");
				RaisePropertyChanged("Leds");
				RefreshUI();
			}
		}

		public ObservableCollection<LedProfile> Profiles {
			get { return _settingsMgr.Profiles;}
		}

		/// <summary>
		/// The setter writes the profile to the settings manager and notifies. ChangeProfile uses
		/// it to follow ProfileChangedEvent.
		/// </summary>
		public LedProfile SelectedProfile {
			get { return _settingsMgr.CurrentProfile; }
			set {
				_settingsMgr.CurrentProfile = value;
				RaisePropertyChanged("SelectedProfile");
			}
		}

		public bool LedsAvailable { get; set; }

		public NucType NucType { get; set; }

		public DelegateCommand OpenDetailView {
			get { return _openDetailView; }
			set {
				SetProperty(ref _openDetailView, value);
			}
		}

		public bool ShowIntelLogo { get; private set; }

		public BitmapSource AppLogo{ get; private set; }

		public WmiLedSummaryViewModel(IEventAggregator events, IRegionManager regionMgr, ISettingsManager settingsMgr, IColorManager colorMgr, ICustomResourceManager resourceManager)
		{
			_regionMgr = regionMgr;
			_events = events;
			_settingsMgr = settingsMgr;
			_colorMgr = colorMgr;
			// These two values are snapshots taken at construction. Later changes arrive through
			// ChassisVisible and LedError.
			LedsAvailable = _settingsMgr.LedsLoaded;
			NucType = _settingsMgr.NucType;
			var appLogo = resourceManager.AppLogo();
			// None shows the Intel logo. Nuc hides it without a custom image, and Custom hides it
			// and supplies AppLogo. Any other key leaves ShowIntelLogo false and AppLogo null.
			switch (appLogo.Key)
			{
			case AppLogoType.None:
				ShowIntelLogo = true;
				break;
			case AppLogoType.Nuc:
				ShowIntelLogo = false;
				break;
			case AppLogoType.Custom:
				ShowIntelLogo = false;
				AppLogo = appLogo.Value;
				break;
			default:
				break;
			}
			// The error and loaded handlers are marshalled to the UI thread, while the other
			// subscriptions run on the publishing thread.
			_events.GetEvent<LedErrorEvent>().Subscribe(LedError, ThreadOption.UIThread);
			if (NucType != NucType.Error)
			{
				_events.GetEvent<LedsLoadedEvent>().Subscribe(ChassisVisible, ThreadOption.UIThread);
				OpenDetailView = new DelegateCommand(NavToDetailView);
				_events.GetEvent<NavigateToProfilesView>().Subscribe(RefreshUI);
				_events.GetEvent<LedColorBehaviorChangeEvent>().Subscribe(UpdateUiPattern);
				_events.GetEvent<LedsDisabledEvent>().Subscribe(ToggleOnButton);
				_events.GetEvent<ProfileChangedEvent>().Subscribe(ChangeProfile);
				
			}
			else
			{
				LedsAvailable = true;
			}
		}

		private void ChangeProfile(LedProfile newProf)
		{
			SelectedProfile = newProf;
		}

		/// <summary>
		/// Records the reported type and clears the command, so the detail button bound to it has
		/// nothing to execute.
		/// </summary>
		private void LedError(NucType nucType)
		{
			NucType = nucType;
			RaisePropertyChanged("NucType");
			OpenDetailView = null;
			RaisePropertyChanged("OpenDetailView");
		}

		/// <summary>
		/// Stores whether LEDs loaded and refreshes every LED binding.
		/// </summary>
		private void ChassisVisible(bool b)
		{
			LedsAvailable = b;
			RaisePropertyChanged("LedsAvailable");
			RefreshUI();
		}

		/// <summary>
		/// Goes through the On setter, so an event with true also calls ApplyPrevious and false
		/// calls DisableAll.
		/// </summary>
		private void ToggleOnButton(bool on)
		{
			On = on;
		}

		private void NavToDetailView()
		{
			NavigationParameters param = new NavigationParameters();
			param.Add("CardTitle", ResourceDictionaryConverter.GetString("ChassisLedCardTitleString"));
			_regionMgr.Regions["MainContentRegion"].RequestNavigate("DetailView", param);
			// Same two-step navigation as the chassis view, but the detail region shows
			// NucLedView.
			_regionMgr.Regions["DetailContentRegion"].RequestNavigate("NucLedView");
		}
		private void RefreshUI()
		{
			RaisePropertyChanged("PowerButton");
			RaisePropertyChanged("Skull");
			RaisePropertyChanged("Eyes");
			RaisePropertyChanged("Front1");
			RaisePropertyChanged("Front2");
			RaisePropertyChanged("Front3");
			RaisePropertyChanged("Hdd");
			RaisePropertyChanged("LedsAvailable");
			RaisePropertyChanged("SelectedLed");
		}

		private void UpdateUiPattern(Led led)
		{
			// Raises a notification only for the property matching the LED's type. Unknown types
			// are ignored.
			switch (led.LedType)
			{
			case NucLedMgr.Models.LedType.PowerButton:
				RaisePropertyChanged("PowerButton");
				break;
			case NucLedMgr.Models.LedType.Front1:
				RaisePropertyChanged("Front1");
				break;
			case NucLedMgr.Models.LedType.Front2:
				RaisePropertyChanged("Front2");
				break;
			case NucLedMgr.Models.LedType.Front3:
				RaisePropertyChanged("Front3");
				break;
			case NucLedMgr.Models.LedType.Skull:
				RaisePropertyChanged("Skull");
				break;
			case NucLedMgr.Models.LedType.Eyes:
				RaisePropertyChanged("Eyes");
				break;
			case NucLedMgr.Models.LedType.Hdd:
				RaisePropertyChanged("Hdd");
				break;
			default:
				break;
			}
		}
	}
}
