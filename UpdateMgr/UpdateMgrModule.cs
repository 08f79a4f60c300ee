using Infrastructure.Events;
using Infrastructure.Models;
using Microsoft.Win32;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;
using System.Reflection;
using UpdateMgr.Client;
using UpdateMgr.Interfaces;
using UpdateMgr.Models;
using UpdateMgr.Views;

namespace UpdateMgr
{
    public partial class UpdateMgrModule : IModule
    {
        private IRegionManager _regionMgr;
        private IEventAggregator _events;
        private IContainerRegistry _containerRegistry;
        private IContainerProvider _containerProvider;

        public void OnInitialized(IContainerProvider containerProvider)
        {
            _containerProvider = containerProvider;
            _events = containerProvider.Resolve<IEventAggregator>();
            _regionMgr = containerProvider.Resolve<IRegionManager>();
            // LoadRegions is in UpdateMgrModule.Regions.cs; the subscription is made before the settings
            // type is published, so a feature event raised in response is not missed.
            _events.GetEvent<FeaturesEvent>().Subscribe(LoadRegions);
            // Announces UpdateSettings as this module's settings type so other parts can handle it
            // as a feature profile.
            _events.GetEvent<FeatureProfileTypeEvent>().Publish(typeof(UpdateSettings));
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            _containerRegistry = containerRegistry;
            // One client for the summary card and both update screens.
            containerRegistry.RegisterSingleton<IUpdateManagerClient, UpdateManagerClient>();
            containerRegistry.RegisterForNavigation<UpdateMgrView>();
            containerRegistry.RegisterForNavigation<UpdateMgrCardView>();
        }
    }
}
