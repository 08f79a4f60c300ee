using System.Collections.ObjectModel;
using System.IO;
using Infrastructure.Models;
using PeripheralSettingsMgr.Interfaces;

namespace PeripheralSettingsMgr.Models
{
    /// <summary>
    /// Keeps the scheduled sleep/wake entries in a JSON file in the profile folder: read when the
    /// manager is built, written whenever the list changes.
    /// </summary>
    public class ScheduledSettingsManager : IScheduledSettingsManager
    {
        private const string SCHEDULED_SETTINGS_FILENAME = "ScheduledSettings.json";

        private readonly string _path = Path.Combine(ApplicationConstants.GetProfileFolderPath(), SCHEDULED_SETTINGS_FILENAME);

        public ObservableCollection<ScheduledSettingsData> ScheduledSettings { get; set; }

        public ScheduledSettingsManager()
        {
            // A missing or unreadable file gives an empty list.
            ScheduledSettings = SeltezaJsonSerializer.Deserialize<ObservableCollection<ScheduledSettingsData>>(_path, null)
                ?? new ObservableCollection<ScheduledSettingsData>();
            ScheduledSettings.CollectionChanged += (sender, e) => SeltezaJsonSerializer.Serialize(ScheduledSettings, _path);
        }
    }
}
