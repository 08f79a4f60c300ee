/*
 * Prism module that registers no types and, once initialized, publishes the FeatureSettings type
 * on FeatureProfileTypeEvent through the event aggregator.
 */
using Infrastructure.Events;
using Infrastructure.Models;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;

namespace Infrastructure
{
    public class InfrastructureModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
            // Publish Event from the Infrastructure Module
            var eventAggregator = containerProvider.Resolve<IEventAggregator>();
            // Only subscribers already attached when OnInitialized runs receive this type.
            eventAggregator.GetEvent<FeatureProfileTypeEvent>().Publish(typeof(FeatureSettings));
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Do Nothing
        }
    }
}
