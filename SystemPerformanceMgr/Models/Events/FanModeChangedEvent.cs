/*
 * Payloadless Prism event, published each time the manager assigns its current fan mode.
 */
using Prism.Events;

namespace SystemPerformanceMgr.Models.Events
{
    class FanModeChangedEvent : PubSubEvent
    {
    }
}
