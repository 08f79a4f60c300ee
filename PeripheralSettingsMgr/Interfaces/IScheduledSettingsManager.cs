using PeripheralSettingsMgr.Models;
using System.Collections.ObjectModel;

namespace PeripheralSettingsMgr.Interfaces
{
    /// <summary>
    /// Defines the interface for a manager that handles scheduled settings.
    /// </summary>
    public interface IScheduledSettingsManager
    {
        /// <summary>
        /// Gets or sets the collection of scheduled settings.
        /// </summary>
        ObservableCollection<ScheduledSettingsData> ScheduledSettings { get; set; }
    }
}
