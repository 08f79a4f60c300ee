/*
 * Payloadless Prism event, published each time the manager assigns its current power mode.
 */
using Prism.Events;

namespace SystemPerformanceMgr.Models.Events
{
    class PowerModeChangedEvent : PubSubEvent
    {
    }
}
