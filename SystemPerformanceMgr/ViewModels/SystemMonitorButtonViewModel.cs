/*
 * Holds one command that opens the system monitor page. It puts DetailView in the main content
 * region, then SystemMonitorView in the detail content region, passing no navigation parameters to
 * either.
 */
namespace SystemPerformanceMgr.ViewModels
{
    using Infrastructure.Interfaces;
    using Infrastructure.Models;
    using Prism.Commands;
    using Prism.Events;
    using Prism.Mvvm;
    using Prism.Regions;
    using SystemMonitorLibrary;

    public class SystemMonitorButtonViewModel : BindableBase
    {
        #region Properties

        private readonly IRegionManager _regionMgr;
        private DelegateCommand _launchSystemMonitor;
        public DelegateCommand LaunchSystemMonitor
        {
            get => _launchSystemMonitor;
            set => SetProperty(ref _launchSystemMonitor, value);
        }

        #endregion Properties

        #region Constructors

        public SystemMonitorButtonViewModel(IRegionManager regionMgr)
        {
            _regionMgr = regionMgr;
            // The command is created once with no canExecute delegate, so it can always run.
            _launchSystemMonitor = new DelegateCommand(ShowSystemMonitor);
        }

        #endregion Constructors

        #region Methods

        private void ShowSystemMonitor()
        {
            // Unlike the performance card, no "CardTitle" parameter is passed to DetailView here.
            _regionMgr.Regions["MainContentRegion"].RequestNavigate("DetailView");
            _regionMgr.Regions["DetailContentRegion"].RequestNavigate("SystemMonitorView");
        }

        #endregion Methods
    }
}
