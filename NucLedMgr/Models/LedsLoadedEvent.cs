/*
 * Prism event-aggregator event whose payload is a single boolean.
 */
using Prism.Events;

namespace NucLedMgr.Models
{
    class LedsLoadedEvent : PubSubEvent<bool>
    {
    }
}
