using System;

namespace PeripheralSettingsMgr.Models
{
    /// <summary>
    /// One scheduled entry: put the system to sleep or wake it at a time, once or repeated.
    /// </summary>
    public class ScheduledSettingsData
    {
        public SleepWakeType SleepWake { get; set; }

        public DateTime Time { get; set; }

        public RepeatType Repeat { get; set; }
    }
}
