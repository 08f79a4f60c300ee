/*
 * Card variant of the detail view model with no added members; it inherits the update check that
 * UpdateMgrViewModel runs when it is constructed.
 */
using Infrastructure.Interfaces;
using Prism.Events;
using Prism.Regions;
using UpdateMgr.Interfaces;

namespace UpdateMgr.ViewModels
{
    public class UpdateMgrCardViewModel : UpdateMgrViewModel
    {
        public UpdateMgrCardViewModel(IRegionManager regionMgr, IEventAggregator events, IUpdateManagerClient client, ICustomResourceManager resourceManager) : base(regionMgr, events, client, resourceManager) { }
    }
}
