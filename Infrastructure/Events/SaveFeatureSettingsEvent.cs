/*
 * Prism pub-sub event whose subscribers receive a FeatureSettings payload to save.
 */
using Infrastructure.Models;
using Prism.Events;

namespace Infrastructure.Events
{
    public class SaveFeatureSettingsEvent : PubSubEvent<FeatureSettings>
    {
    }
}
