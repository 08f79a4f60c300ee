/*
 * Manages CPU power profiles and fan modes through the tuning library, publishing
 * PowerModeChangedEvent or FanModeChangedEvent whenever a current mode is assigned. The
 * constructor first reads the last saved profile and fan-mode name from a JSON file, then starts
 * hardware access; if that fails, both features stay unsupported and their lists remain null. For
 * each supported feature it loads the list the library reports and picks the current entry,
 * preferring the saved name and otherwise matching what the BIOS reports. The finalizer writes the
 * current choices back to the same file and keeps the saved values of unsupported features.
 */
using Infrastructure.Models;
using Newtonsoft.Json;
using Prism.Events;
using Prism.Logging;
using SystemPerformanceMgr.Interfaces;
using PerformanceTuningLibrary;
using SystemPerformanceMgr.Models.Events;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System;

namespace SystemPerformanceMgr.Models
{
    public class SeltezaPerformanceModeManager : INucPerformanceModeManager
    {
        /// <summary>
        /// Shared by load and save; the file holds one tuple of power profile and fan-mode name.
        /// </summary>
        private static readonly string PROFILES_PATH = Path.Combine(ApplicationConstants.GetProfileFolderPath(), "PerformanceTuningProfile.json");
        private readonly IEventAggregator _events;
        private readonly ILoggerFacade _logger;

        private PowerProfile _currentPowerMode;
        private string _currentFanMode;

        public PowerProfile CurrentPowerMode
        {
            get => _currentPowerMode;
            private set
            {
                _currentPowerMode = value;
                // Published on every assignment, including those made during startup detection and
                // those that do not change the value.
                _events.GetEvent<PowerModeChangedEvent>().Publish();
            }
        }

        public List<PowerProfile> SupportedCpuModes { get; private set; }
        public PowerSetting CurrentBiosPowerSetting { get; private set; }

        public string CurrentFanMode
        {
            get => _currentFanMode;
            private set
            {
                _currentFanMode = value;
                _events.GetEvent<FanModeChangedEvent>().Publish();
            }
        }

        public List<string> SupportedFanModes { get; private set; }
        public bool PowerModesSupported { get; private set; }
        public bool FanModesSupported { get; private set; }

        public SeltezaPerformanceModeManager(IEventAggregator events, ILoggerFacade logger)
        {
            _events = events;
            _logger = logger;

            // Null values mean no saved file was read; detection then falls back to the values the
            // BIOS reports.
            PowerProfile? savedPowerProfile = null;
            string savedFanMode = null;

            var savedSettings = GetSavedSettings();
            if (savedSettings != null)
            {
                savedPowerProfile = savedSettings.Item1;
                savedFanMode = savedSettings.Item2;
            }


            // If hardware access cannot start, both features are marked unsupported, and the
            // supported lists and current modes stay unset.
            if (!ReadWriteControl.Start()) {
                PowerModesSupported = false;
                FanModesSupported = false;
                return;
            }

            if (PowerLevelControl.PowerLevelControlSupported == true) {
                PowerModesSupported = true;
                GetSupportedPowerModes(savedPowerProfile);
            }
            else {
                PowerModesSupported = false;
            }

            // Fan modes need both FanEcSupported and FanProfilesSupported to be true.
            if (FanControl.FanEcSupported == true && FanControl.FanProfilesSupported == true) {
                FanModesSupported = true;
                GetSupportedFanModes(savedFanMode);
            }
            else {
                FanModesSupported = false;
            }
        }

        /// <summary>
        /// Retrieves the current power limit settings from the BIOS.
        /// </summary>
        private void GetCurrentBiosPowerSetting()
        {
            CurrentBiosPowerSetting = PowerLevelControl.GetCurrentPowerSettings();
        }

        private void GetSupportedPowerModes(PowerProfile? savedSetting)
        {
            // Detection runs only once; later calls keep the existing list and current mode.
            if (SupportedCpuModes == null) {
                GetCurrentBiosPowerSetting();
                SupportedCpuModes = PowerLevelControl.GetSupportedPowerProfiles();
                var currentModeFound = false;

                // The loop does not stop at a match, so when several profiles match, the last one
                // becomes current, and each match publishes PowerModeChangedEvent.
                foreach (var mode in SupportedCpuModes) {
                    if (!savedSetting.HasValue) {
                        // Prior to saving settings, we do not know which profile is active.
                        // This algorithm is used to determine which profile is active.
                        if (mode.PL1 == CurrentBiosPowerSetting.PL1 && mode.PL2 == CurrentBiosPowerSetting.PL2 && mode.Tau == CurrentBiosPowerSetting.Tau) {
                            CurrentPowerMode = mode;
                            currentModeFound = true;
                        }
                    }
                    else {
                        // Use the saved setting to determine the active profile
                        // we use only the name as the actual power settings may have changed due to another application overriding the CPU Power level.
                        // it is also much faster.
                        if (mode.Name == savedSetting.Value.Name) {
                            CurrentPowerMode = mode;
                            currentModeFound = true;
                        }
                    }
                }

                // If current mode is not in supported modes set a custom mode with current setting and add it to the supported modes.
                if (!currentModeFound) {
                    // When nothing matched, a profile named "Current BIOS Settings" holding the
                    // BIOS limits is made current and appended, so the list always contains the
                    // current mode.
                    PowerProfile customMode = new PowerProfile();
                    customMode.Name = "Current BIOS Settings";
                    customMode.PL1 = (byte)CurrentBiosPowerSetting.PL1;
                    customMode.PL2 = (byte)CurrentBiosPowerSetting.PL2;
                    customMode.Tau = (byte)CurrentBiosPowerSetting.Tau;
                    CurrentPowerMode = customMode;
                    SupportedCpuModes.Add(customMode);
                }
            }
        }

        public bool SetPowerMode(PowerProfile NewMode)
        {
            // The mode is assigned and published before the library call, whatever that call
            // returns; the method returns the library's result.
            CurrentPowerMode = NewMode;
            // Only the exact name "Custom" sends explicit PL1, PL2 and Tau limits; any other name
            // is applied as a BIOS profile by name.
            if (NewMode.Name == "Custom") {
                return PowerLevelControl.SetCustomPowerSetting(new PowerSetting{PL1 = NewMode.PL1, PL2 = NewMode.PL2, Tau = NewMode.Tau});
            }
            else {
                return PowerLevelControl.ApplyBiosPowerProfile(NewMode.Name);
            }
        }

        public List<string> GetSupportedFanModes(string savedSetting)
        {
            // On the first call the list comes from the library and the current mode is reset to
            // empty, which publishes FanModeChangedEvent once before the real mode is chosen.
            if (SupportedFanModes == null) {
                SupportedFanModes = FanControl.SupportedFanModes;
                CurrentFanMode = string.Empty;
            }

            // Set CurrentFanMode
            // Use the saved setting if provided.
            if (string.IsNullOrEmpty(savedSetting)) {
                var currentMode = FanControl.GetCurrentBiosFanModeName();
                // FirstOrDefault yields null when the name is not in the list, so CurrentFanMode
                // can end up null.
                CurrentFanMode = SupportedFanModes.FirstOrDefault(x => x == currentMode);
            }
            else {
                // The saved name must equal a list entry exactly, compared with case-sensitive
                // string equality.
                CurrentFanMode = SupportedFanModes.FirstOrDefault(x => x == savedSetting);
            }

            return SupportedFanModes;
        }

        /// <summary>
        /// Sets Fan Mode.
        /// </summary>
        /// <param name="NewMode">New Fan Mode name.</param>
        /// <returns>true if success false if function errors.</returns>
        public bool SetFanMode(string NewMode)
        {
            // Assigned and published before the library call, so CurrentFanMode holds the name
            // even if setting it fails; the name is not checked against SupportedFanModes.
            CurrentFanMode = NewMode;
            return FanControl.SetFanMode(NewMode);
        }

        private Tuple<PowerProfile, string> GetSavedSettings()
        {

            // The tuple type is passed as the known type for deserialization; the constructor
            // treats a null result as no saved settings.
            return SeltezaJsonSerializer.Deserialize<Tuple<PowerProfile, string>>(
                PROFILES_PATH,
                new List<Type>()
                {
                        typeof(Tuple<PowerProfile, string>)
                },
                null);
        }

        private void SaveCurrentSettings()
        {
            // A feature that is not supported here was never read, so its saved value is kept.
            var savedSettings = GetSavedSettings();
            // Example: with power supported, fans unsupported and a saved pair (A, "Quiet"), the
            // result is (CurrentPowerMode, "Quiet"). With no saved file, the current values are
            // written as they stand, even for unsupported features.
            var currentSettings = new Tuple<PowerProfile, string>(PowerModesSupported || savedSettings == null ? CurrentPowerMode : savedSettings.Item1,
                                                                  FanModesSupported || savedSettings == null ? CurrentFanMode : savedSettings.Item2);

            SeltezaJsonSerializer.Serialize(currentSettings, PROFILES_PATH);

        }

        /// <summary>
        /// Settings are saved only here, so the file is written when the garbage collector
        /// finalizes this instance, not when a mode changes.
        /// </summary>
        ~SeltezaPerformanceModeManager()
        {
            SaveCurrentSettings();
        }
    }
}
