/*
 * Holds one monitor's AC and DC display settings under its name. A profile comes from a live
 * monitor, with both sets copied from one reading and writing through its SetDisplaySetting; from
 * another profile, copied afresh; or from JSON, taken as given.
 */
using Newtonsoft.Json;

namespace PeripheralSettingsMgr.Models.DisplayModes
{
    /// <summary>
    /// One monitor's part of a display profile: its AC (mains) and DC (battery) settings, matched to
    /// the live monitor by name.
    /// </summary>
    public class MonitorDisplayModeProfile
    {
        public delegate bool MonitorSetDisplayDelegate(DisplaySetting setting);

        public string MonitorName { get; }

        public DisplaySetting AcSettings { get; }

        public DisplaySetting DcSettings { get; }

        /// <summary>
        /// Both sets start from the monitor's current values and write to it through its
        /// SetDisplaySetting.
        /// </summary>
        public MonitorDisplayModeProfile(MonitorSetting monitor)
        {
            MonitorName = monitor.Name;
            DisplaySetting current = monitor.GetDisplaySetting();
            // Each set is its own DisplaySetting, so AC and DC start equal, but editing one leaves
            // the other as it was.
            AcSettings = Copy(current, monitor.Capabilities, monitor.SetDisplaySetting);
            DcSettings = Copy(current, monitor.Capabilities, monitor.SetDisplaySetting);
        }

        /// <summary>
        /// Builds new DisplaySetting objects, so editing this profile leaves the base profile's
        /// sets unchanged.
        /// </summary>
        public MonitorDisplayModeProfile(MonitorDisplayModeProfile baseProfile)
            : this(baseProfile.MonitorName, Copy(baseProfile.AcSettings), Copy(baseProfile.DcSettings))
        {
        }

        /// <summary>
        /// Newtonsoft calls this when reading JSON, matching parameters to properties by name; the
        /// sets are kept as read, not copied.
        /// </summary>
        [JsonConstructor]
        public MonitorDisplayModeProfile(string monitorName, DisplaySetting acSettings, DisplaySetting dcSettings)
        {
            MonitorName = monitorName;
            AcSettings = acSettings;
            DcSettings = dcSettings;
        }

        /// <summary>
        /// With no live monitor, capabilities are rebuilt from the setting's own supported flags,
        /// and its SetDisplay delegate is kept, so the copy writes where the original did.
        /// </summary>
        private static DisplaySetting Copy(DisplaySetting setting)
        {
            return Copy(setting, new MonitorCapabilities
            {
                BrightnessSupported = setting.BrightnessSupported,
                ContrastSupported = setting.ContrastSupported,
                ColorTemperatureSupported = setting.ColorTemperatureSupported,
                GammaRampSupported = setting.GammaRampSupported
            }, setting.SetDisplay);
        }

        private static DisplaySetting Copy(DisplaySetting setting, MonitorCapabilities capabilities, MonitorSetDisplayDelegate setDisplay)
        {
            return new DisplaySetting(capabilities, setting.Brightness, setting.Contrast, setting.ColorTempType,
                setting.Red, setting.Green, setting.Blue, setDisplay);
        }
    }
}
