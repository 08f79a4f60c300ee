using System.Collections.Generic;
using Infrastructure.Events;
using Infrastructure.Models;
using PeripheralSettingsMgr.Interfaces;
using PeripheralSettingsMgr.Models;
using PeripheralSettingsMgr.Models.HumanPresence;
using PeripheralSettingsMgr.ViewModels;
using PeripheralSettingsMgr.Views;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;

namespace PeripheralSettingsMgr
{
    public class PeripheralSettingsMgrModule : IModule
    {
        private IRegionManager _regionMgr;
        private IEventAggregator _events;
        private IContainerRegistry _containerRegistry;

        public void OnInitialized(IContainerProvider containerProvider)
        {
            _events = containerProvider.Resolve<IEventAggregator>();
            _regionMgr = containerProvider.Resolve<IRegionManager>();
            // Regions are loaded once the feature list arrives.
            _events.GetEvent<FeaturesEvent>().Subscribe(LoadRegions);
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Kept so that types are registered when the features are known.
            _containerRegistry = containerRegistry;
        }

        /// <summary>
        /// Registers the managers the view models share and the pages they navigate to, then puts
        /// each served feature's view into its region: user presence as the simple card in the
        /// button row and as the summary card elsewhere, scheduled sleep/wake as its card. Display
        /// settings have no view yet.
        /// </summary>
        private void LoadRegions(List<Feature> features)
        {
            _containerRegistry.RegisterSingleton<IUserPresenceManager, UserPresenceManager>();
            _containerRegistry.RegisterSingleton<IScheduledSettingsManager, ScheduledSettingsManager>();
            _containerRegistry.RegisterForNavigation<UserPresenceView>("UserPresenceView");
            _containerRegistry.RegisterForNavigation<ScheduledSettingsMainView, ScheduledSettingsSummaryViewModel>("ScheduledSettingsMainView");

            foreach (Feature feature in features)
            {
                string regionName = NavigationConstants.CONTENT_REGION + feature.PriorityLevel + feature.Index;
                switch (feature.Type)
                {
                    case FeatureType.UserPresence:
                        _regionMgr.RegisterViewWithRegion(regionName, feature.PriorityLevel == 0
                            ? typeof(UserPresenceSimpleSummaryView)
                            : typeof(UserPresenceSummaryView));
                        break;
                    case FeatureType.NucWakeSleepSettings:
                        _regionMgr.RegisterViewWithRegion(regionName, typeof(ScheduledSettingsSummaryView));
                        break;
                }
            }
        }
    }
}
