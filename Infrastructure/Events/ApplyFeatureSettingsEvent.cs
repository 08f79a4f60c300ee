/*
 * Prism pub-sub event whose subscribers receive a FeatureSettings payload to apply.
 */
using Infrastructure.Models;
using Prism.Events;

namespace Infrastructure.Events
{
    public class ApplyFeatureSettingsEvent : PubSubEvent<FeatureSettings>
    {
    }
}
