using PeripheralSettingsMgr.Models.DisplayModes;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace PeripheralSettingsMgr.Interfaces
{
    /// <summary>
    /// Defines the interface for display settings manager.
    /// </summary>
    public interface IDisplaySettingsManager
    {
        /// <summary>
        /// Gets the list of profiles.
        /// </summary>
        ObservableCollection<DisplayModeProfile> Profiles { get; }

        /// <summary>
        /// Gets or sets the current profile.
        /// </summary>
        DisplayModeProfile CurrentProfile { get; set; }

        /// <summary>
        /// Gets a value indicating whether the AC only mode is enabled.
        /// </summary>
        bool AcOnly { get; }

        /// <summary>
        /// Updates the name of the profile.
        /// </summary>
        /// <param name="OldName">The old name of the profile.</param>
        /// <param name="NewName">The new name of the profile.</param>
        /// <returns>True if the profile name is updated successfully; otherwise, false.</returns>
        bool UpdateProfileName(string OldName, string NewName);

        /// <summary>
        /// Gets the default profile.
        /// </summary>
        /// <returns>The default profile.</returns>
        DisplayModeProfile GetDefaultProfile();

        /// <summary>
        /// Updates the current profile with the specified mode.
        /// </summary>
        /// <param name="mode">The mode to update the current profile with.</param>
        /// <returns>The updated current profile.</returns>
        DisplayModeProfile UpdateCurrentProfile(DisplayModeProfile mode);

        /// <summary>
        /// Removes the profiles with the specified names.
        /// </summary>
        /// <param name="Name">The list of profile names to remove.</param>
        void RemoveProfiles(List<string> Name);

        /// <summary>
        /// Adds a new profile with the specified name and base mode.
        /// </summary>
        /// <param name="Name">The name of the new profile.</param>
        /// <param name="BaseMode">The base mode of the new profile.</param>
        void AddProfile(string Name, DisplayModeProfile BaseMode);

        /// <summary>
        /// Resets the settings to the default profile.
        /// </summary>
        /// <returns>The default profile.</returns>
        DisplayModeProfile ResetSettings();

        /// <summary>
        /// Resets the settings to the factory default profile.
        /// </summary>
        /// <returns>The factory default profile.</returns>
        DisplayModeProfile ResetDefaultSettings();

        /// <summary>
        /// Updates the profiles with the specified new profile.
        /// </summary>
        /// <param name="newProfile">The new profile to update the profiles with.</param>
        /// <returns>The updated profile.</returns>
        DisplayModeProfile UpdateProfiles(DisplayModeProfile newProfile);
    }
}
