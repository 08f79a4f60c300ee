/*
 * Payloadless Prism pub-sub event; subscribers receive a bare signal with no data.
 */
using Prism.Events;

namespace SystemPerformanceMgr.Models.Events
{
    public class SystemMonitorDataChangeEvent : PubSubEvent
    {
    }
}
