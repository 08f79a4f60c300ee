/*
 * Prism pub-sub event types passed through IEventAggregator. Their payloads are: booleans for
 * whole-LED states, a float for CPU usage, NucType for LED errors, and Led, LedPattern and
 * LedProfile for setting changes.
 */
using NucLedMgr.Models;
using Prism.Events;
using SerialDeviceAccessLibrary;

namespace NucLedMgr.WMI.Models
{
    class AllLedsEnabledEvent : PubSubEvent<bool>
    {
    }

    class AllLedsUpdatedEvent : PubSubEvent<bool>
    {
    }

    class CpuUsageEvent : PubSubEvent<float>
    {
    }

    class LedErrorEvent : PubSubEvent<NucType>
    {

    }

    class LedsDisabledEvent : PubSubEvent<bool>
    {
    }

    class LedColorBehaviorChangeEvent : PubSubEvent<Led>
    {

    }

    class LedSettingChangeEvent : PubSubEvent<LedPattern>
    {

    }

    namespace Events
    {
        /// <summary>
        /// Sits in the nested Events namespace, so its full name is
        /// NucLedMgr.WMI.Models.Events.ProfileChangedEvent.
        /// </summary>
        class ProfileChangedEvent : PubSubEvent<LedProfile>
        {
        }

    }
}
