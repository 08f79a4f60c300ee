/*
 * Exposes one command that opens the update manager by navigating two Prism regions.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;

namespace UpdateMgr.ViewModels
{
    class UpdateMgrButtonViewModel : BindableBase
    {
        private readonly IRegionManager _regionMgr;
        private DelegateCommand _launchUpdateMgr;

        public DelegateCommand LaunchUpdateMgr
        {
            get { return _launchUpdateMgr; }
            set { SetProperty(ref _launchUpdateMgr, value); }
        }

        public UpdateMgrButtonViewModel(IRegionManager regionMgr)
        {
            _regionMgr = regionMgr;
            _launchUpdateMgr = new DelegateCommand(ShowUpdateMgr);
        }

        /// <summary>
        /// Main content goes to DetailView first, then the detail region goes to UpdateMgrView; the
        /// second step needs DetailContentRegion to be present in the region manager by then.
        /// </summary>
        private void ShowUpdateMgr()
        {
            _regionMgr.Regions["MainContentRegion"].RequestNavigate("DetailView");
            _regionMgr.Regions["DetailContentRegion"].RequestNavigate("UpdateMgrView");
        }
    }
}
