/*
 * Prism pub-sub event whose payload is a single Int32 value.
 */
using System;
using Prism.Events;

namespace SystemPerformanceMgr.Models.Events
{
    public class BatteryStatusEvent : PubSubEvent<Int32>
    {
    }
}
