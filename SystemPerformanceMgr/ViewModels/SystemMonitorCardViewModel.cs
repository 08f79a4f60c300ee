/*
 * Card variant of the system monitor detail view model; it adds no members and passes every
 * dependency straight to the base.
 */
using SystemPerformanceMgr.Interfaces;
using Prism.Events;
using Prism.Regions;
using Infrastructure.Interfaces;

namespace SystemPerformanceMgr.ViewModels
{
	public class SystemMonitorCardViewModel : SystemMonitorViewModel
	{
		public SystemMonitorCardViewModel(IRegionManager regionMgr, IEventAggregator events, ISystemMonitor monitor, ICustomResourceManager resourceManager) :
			base(regionMgr, events, monitor, resourceManager)
		{
		}
	}
}
