namespace SystemPerformanceMgr
{
    using Infrastructure;
    using Infrastructure.Events;
    using Infrastructure.Models;
    using Prism.Events;
    using Prism.Ioc;
    using Prism.Modularity;
    using Prism.Regions;
    using SystemPerformanceMgr.Interfaces;
    using SystemPerformanceMgr.Models.Events;
    using SystemPerformanceMgr.ViewModels;
    using SystemPerformanceMgr.Views;

    public partial class SystemPerformanceMgrModule : IModule
    {
        #region Methods

        private IRegionManager _regionMgr;
        private IEventAggregator _events;
        private IContainerRegistry _containerRegistry;
        private IContainerProvider _containerProvider;

        public void OnInitialized(IContainerProvider containerProvider)
        {
            // The container provider is kept so later region loading can resolve views after
            // initialization.
            this._containerProvider = containerProvider;
            _events = containerProvider.Resolve<IEventAggregator>();
            // Regions are loaded only once a FeaturesEvent arrives, so nothing is placed into
            // regions until that event is published.
            _events.GetEvent<FeaturesEvent>().Subscribe(LoadRegions);  
            _regionMgr = containerProvider.Resolve<IRegionManager>();
        }


        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            this._containerRegistry = containerRegistry;
        }

        #endregion Methods
    }
}
