/*
 * Detail view-model base that takes part in Prism region navigation and does nothing when
 * navigated to or away from.
 */
using Infrastructure.Enums;
using Infrastructure.Interfaces;
using Prism.Mvvm;
using Prism.Regions;

namespace Infrastructure.ViewModels
{
    public abstract class NavAwareBaseDetailViewModel : BaseDetailViewModel, INavigationAware
    {
        public NavAwareBaseDetailViewModel(ICustomResourceManager resourceManager, IconType iconType) : base(resourceManager, iconType)
        {

        }

        /// <summary>
        /// Returning true makes Prism reuse an existing instance of this view for any navigation
        /// request instead of creating a new one.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // Do Nothing
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Do Nothing
        }
    }
}
