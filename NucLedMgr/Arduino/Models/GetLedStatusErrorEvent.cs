/*
 * Prism event with no payload, published to signal a failure condition.
 */
using Prism.Events;

namespace NucLedMgr.Arduino.Models
{
    public class GetLedStatusErrorEvent : PubSubEvent
    {
    }
}
