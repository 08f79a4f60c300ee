using Prism.Events;
using PeripheralSettingsMgr.Models.HumanPresence;
using System;

namespace PeripheralSettingsMgr.Events
{
    /// <summary>
    /// Event for updating the state of human presence related features.
    /// </summary>
    public class HumanPresenceSettingEnableEvent : PubSubEvent<Tuple<ContextSensingClient.FeatureType, bool>> { }

    /// <summary>
    /// Event to update custom Human Presence setting data structs.
    /// </summary>
    public class HumanPresenceSettingUpdateEvent : PubSubEvent<SetOptionData> { }

    /// <summary>
    /// Event to dispatch proximity detection data.
    /// </summary>
    public class HumanPresenceProximityEvent : PubSubEvent<float> { }

    /// <summary>
    /// The payload is the feature type whose settings changed. The simple summary card re-reads the
    /// lock time only for Lock.
    /// </summary>
    public class UserPresenceSettingsUpdateEvent : PubSubEvent<ContextSensingClient.FeatureType> { }
}
