/*
 * Prism pub-sub event whose payload is a list of FanData values.
 */
using System.Collections.Generic;
using Prism.Events;

namespace SystemPerformanceMgr.Models.Events
{
    public class FanStatusEvent : PubSubEvent<List<FanData>>
    {
    }
}
