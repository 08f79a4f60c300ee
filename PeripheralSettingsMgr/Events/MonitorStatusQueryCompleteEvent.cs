using PeripheralSettingsMgr.Models.DisplayModes;
using Prism.Events;

namespace PeripheralSettingsMgr.Events
{
    /// <summary>
    /// Published by a MonitorGroup once it has enumerated the monitors.
    /// </summary>
    public class MonitorStatusQueryCompleteEvent : PubSubEvent<MonitorGroup> { }
}
