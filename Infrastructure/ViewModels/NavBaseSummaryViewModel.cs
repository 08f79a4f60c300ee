/*
 * Summary-card base whose OpenDetailView command moves to a detail card. It sends
 * MainContentRegion to DetailView with the card title as a parameter, then loads the subclass's
 * named view into DetailContentRegion.
 */
using Infrastructure.Enums;
using Infrastructure.Interfaces;
using Infrastructure.Models;
using Prism.Commands;
using Prism.Regions;

namespace Infrastructure.ViewModels
{
    public abstract class NavBaseSummaryViewModel : BaseSummaryViewModel
    {
        /// <summary>
        /// Protected so subclasses can drive further navigation with the same manager.
        /// </summary>
        protected readonly IRegionManager _regionMgr;
        private readonly string _cardTitleString;
        private readonly string _detailCardViewName;

        protected DelegateCommand _openDetailView;

        public DelegateCommand OpenDetailView
        {
            get => _openDetailView;
            set => SetProperty(ref _openDetailView, value);
        }

        public NavBaseSummaryViewModel(IRegionManager regionMgr, ICustomResourceManager resourceManager, string cardTitleString, string detailCardViewName, IconType iconType) : base(resourceManager, iconType)
        {
            _regionMgr = regionMgr;
            _cardTitleString = cardTitleString;
            _detailCardViewName = detailCardViewName;

            // Subscribe to Generic View Model Navigation Commands
            _openDetailView = new DelegateCommand(NavToDetailView);
        }

        ///////////
        // Nav To Detail View
        private void NavToDetailView()
        {
            NavigationParameters navParams = new NavigationParameters();
            // The stored title is a resource key and is looked up again on each navigation.
            navParams.Add("CardTitle", ResourceDictionaryConverter.GetString(_cardTitleString));

            // The Regions indexer throws when no region of that name is registered, so both
            // regions must exist when the command runs.
            _regionMgr.Regions["MainContentRegion"].RequestNavigate("DetailView", navParams);
            _regionMgr.Regions["DetailContentRegion"].RequestNavigate(_detailCardViewName);
        }
    }
}
