/*
 * Prism pub-sub event carrying one UsageData instance (device type, usage, temperature).
 */
using Prism.Events;

namespace SystemPerformanceMgr.Models.Events
{
    public class UsageDataEvent : PubSubEvent<UsageData>
    {
    }
}
