/*
 * Backs the scheduled settings summary card. It shows the manager's scheduled settings collection
 * and offers a command that opens the scheduled settings detail page.
 */
using System.Collections.ObjectModel;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using PeripheralSettingsMgr.Interfaces;
using PeripheralSettingsMgr.Models;

namespace PeripheralSettingsMgr.ViewModels
{
    internal class ScheduledSettingsSummaryViewModel : BindableBase
    {
        //
        //Locals
        //
        private readonly IRegionManager _regionMgr;
        private readonly IEventAggregator _events;
        private readonly IScheduledSettingsManager _settings;
        private DelegateCommand _openDetailView;


        //
        //Properties
        //
        public ObservableCollection<ScheduledSettingsData> ScheduledSettings { get; private set; }
        public DelegateCommand OpenDetailView { get { return _openDetailView; } set { SetProperty(ref _openDetailView, value); } }


        //
        //Constructors
        //
        public ScheduledSettingsSummaryViewModel(IEventAggregator events, IRegionManager regionMgr, IScheduledSettingsManager settingsMgr)
        {
            _regionMgr = regionMgr;
            _events = events;
            _settings = settingsMgr;
            // The card shares the manager's collection object rather than copying it, so items the
            // manager adds or removes appear on the card; the property is assigned only here.
            ScheduledSettings = _settings.ScheduledSettings;

            _openDetailView = new DelegateCommand(NavToDetailView);
        }

        //
        //Functions
        //
        private void NavToDetailView()
        {
            var parameters = new NavigationParameters();
            // The detail view receives its localized title as the "CardTitle" navigation
            // parameter.
            parameters.Add("CardTitle", Infrastructure.Models.ResourceDictionaryConverter.GetString("NucScheduledSleepTitleString"));

            // Order matters: the main region first switches to the generic DetailView, then
            // DetailContentRegion is navigated to ScheduledSettingsMainView. Both region names are
            // looked up by string.
            _regionMgr.Regions["MainContentRegion"].RequestNavigate("DetailView", parameters);
            _regionMgr.Regions["DetailContentRegion"].RequestNavigate("ScheduledSettingsMainView");
            
        }
    }
}
