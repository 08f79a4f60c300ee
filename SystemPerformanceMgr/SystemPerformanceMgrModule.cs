/*
 * Prism module that sets up the performance feature. RegisterTypes registers one shared hardware
 * client, monitor and mode manager, plus the views that navigation can target. OnInitialized,
 * which Prism calls after registration, stores the container provider and resolves the event
 * aggregator and region manager. It also subscribes LoadRegions to FeaturesEvent and resolves the
 * monitor once so it exists before any view model asks for it.
 */
namespace SystemPerformanceMgr
{
    using Infrastructure;
    using Infrastructure.Events;
    using Infrastructure.Models;
    using Prism.Events;
    using Prism.Ioc;
    using Prism.Modularity;
    using Prism.Mvvm;
    using Prism.Regions;
    using SystemMonitorLibrary.Client;
    using SystemPerformanceMgr.Interfaces;
    using SystemPerformanceMgr.Models;
    using SystemPerformanceMgr.Models.Events;
    using SystemPerformanceMgr.ViewModels;
    using SystemPerformanceMgr.Views;

    public partial class SystemPerformanceMgrModule : IModule
    {
        #region Methods

        private IRegionManager _regionMgr;
        private IEventAggregator _events;
        /// <summary>
        /// The registry is stored during RegisterTypes; the provider is stored later, when
        /// OnInitialized runs.
        /// </summary>
        private IContainerRegistry _containerRegistry;
        private IContainerProvider _containerProvider;

        public void OnInitialized(IContainerProvider containerProvider)
        {
            this._containerProvider = containerProvider;
            _events = containerProvider.Resolve<IEventAggregator>();
            // LoadRegions runs each time FeaturesEvent is published, so region content depends on
            // that event rather than on module start-up.
            _events.GetEvent<FeaturesEvent>().Subscribe(LoadRegions);  
            _regionMgr = containerProvider.Resolve<IRegionManager>();
            // The monitor publishes the usage and fan readings that the performance cards show
            // too, so it is started here, on the UI thread that its timer needs.
            containerProvider.Resolve<ISystemMonitor>();
        }


        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            this._containerRegistry = containerRegistry;
            // One hardware reader, one monitor and one mode manager for every card and page.
            containerRegistry.RegisterSingleton<ISystemMonitorLibraryClient, SystemMonitorLibraryClient>();
            // Because these are singletons, the summary card and the detail page receive the same
            // mode manager instance, so a mode set on one is seen by the other.
            containerRegistry.RegisterSingleton<ISystemMonitor, GenericSystemMonitor>();
            containerRegistry.RegisterSingleton<INucPerformanceModeManager, SeltezaPerformanceModeManager>();
            // These views are registered under their type names, which are the strings that the
            // view models pass to RequestNavigate.
            containerRegistry.RegisterForNavigation<SystemMonitorView>();
            containerRegistry.RegisterForNavigation<SystemMonitorCardView>();
            // PerformanceView is paired with NucPerformanceViewModel here, so navigating to it
            // builds that view model from the container.
            containerRegistry.RegisterForNavigation<PerformanceView, NucPerformanceViewModel>();
            // PerformanceSummaryView is not a navigation target; this mapping only chooses the
            // view model that the locator supplies for it.
            ViewModelLocationProvider.Register<PerformanceSummaryView, NucPerformanceSummaryViewModel>();
        }

        #endregion Methods
    }
}
