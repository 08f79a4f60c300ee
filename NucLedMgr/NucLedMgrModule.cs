/*
 * A Prism module that keeps the container registry at registration time. At initialization it
 * resolves the region manager and event aggregator and subscribes LoadRegions to FeaturesEvent, so
 * regions are loaded when that event is published.
 */
using Infrastructure.Models;
using NucLedMgr.Models;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;

namespace NucLedMgr
{
    public partial class NucLedMgrModule : IModule
    {
        private IRegionManager _regionMgr;
        private IEventAggregator _events;
        private IContainerRegistry _containerRegistry;
        private IContainerProvider _containerProvider;


        public void OnInitialized(IContainerProvider containerProvider)
        {
            _containerProvider = containerProvider;
            _regionMgr = containerProvider.Resolve<IRegionManager>();
            _events = containerProvider.Resolve<IEventAggregator>();
            _events.GetEvent<Infrastructure.Events.FeaturesEvent>().Subscribe(LoadRegions);
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Only stores the registry; no types are registered here.
            _containerRegistry = containerRegistry;
        }
    }
}
