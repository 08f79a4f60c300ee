/*
 * Backs the detail view: shows a card title passed in as a navigation parameter and offers a
 * command that returns the main content region to the profiles view.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;

namespace FeatureMgr.ViewModels
{
    public class DetailViewModel : BindableBase, INavigationAware
    {
        private readonly IRegionManager _regionMgr;
        private DelegateCommand _navHome;
        private string _cardTitle;
        
        public DelegateCommand NavHome
        {
            get { return _navHome; }
            set { SetProperty(ref _navHome, value); }
        }
        
        public string CardTitle
        {
            get { return _cardTitle; }
            set { SetProperty(ref _cardTitle, value); }
        }
        
        public DetailViewModel(IRegionManager regionMgr)
        {
            _regionMgr = regionMgr;
            _navHome = new DelegateCommand(NavigateHome);
        }
        
        private void NavigateHome()
        {
            _regionMgr.Regions["MainContentRegion"].RequestNavigate("ProfilesView");
        }

        #region INavigationAware implementation
        /// <summary>
        /// When any parameter is present, CardTitle is read from the parameters, and a value that
        /// is not a string gives null; with no parameters, the title is empty.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            if (navigationContext.Parameters.Count > 0)
            {
                CardTitle = navigationContext.Parameters["CardTitle"] as string;
            }
            else
            {
                CardTitle = string.Empty;
            }
        }

        /// <summary>
        /// Returning true lets the region reuse this instance on every navigation, so the title is
        /// set again in OnNavigatedTo each time.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // This view model always returns true.
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }
        #endregion
    }
}
