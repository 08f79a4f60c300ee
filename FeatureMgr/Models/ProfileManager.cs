/*
 * Keeps the set of named settings profiles, each stored as its own JSON file in the Profiles
 * folder, and tracks which one is selected. Feature modules feed it through two events.
 * FeatureProfileTypeEvent adds a settings type to the list handed to the serializer on every read
 * and write. SaveFeatureSettingsEvent merges a setting into the selected profile, rewrites its
 * file and republishes all its settings. Selecting a profile stores its name through
 * IUserSettingsManager and publishes each of its settings through ApplyFeatureSettingsEvent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Prism.Events;
using Prism.Logging;
using Newtonsoft.Json;
using Infrastructure.Models;
using Infrastructure.Events;
using FeatureMgr.Interfaces;

namespace FeatureMgr.Models
{
    public class ProfileManager : IProfileManager
    {
        /// <summary>
        /// Built once, when the type is first used, from the shared profile folder path.
        /// </summary>
        private static readonly string _profilesDirectory = Path.Combine(ApplicationConstants.GetProfileFolderPath(), "Profiles\\");

        private readonly ILoggerFacade _logger;
        private readonly IUserSettingsManager _userSettings;
        private readonly IEventAggregator _events;

        /// <summary>
        /// Types the serializer may bind. The list starts with the profile type and grows as
        /// modules publish their settings types, so a file read before a type is added cannot use
        /// that type.
        /// </summary>
        private readonly List<Type> types = new List<Type> { typeof(ProfileFeatureList) };
        private readonly List<ProfileFeatureList> _profiles = new List<ProfileFeatureList>();
        /// <summary>
        /// Set before the read, so any later LoadSavedProfiles call, whether from the module or
        /// from AddSettings, returns at once.
        /// </summary>
        private bool _savedProfilesLoaded;

        public ProfileFeatureList SelectedProfile { get; private set; }

        public ProfileManager(IEventAggregator events, ILoggerFacade logger, IUserSettingsManager userSettings)
        {
            _logger = logger;
            _userSettings = userSettings;
            _events = events;

            // Create if doesn't exist.
            Directory.CreateDirectory(_profilesDirectory);

            _events.GetEvent<FeatureProfileTypeEvent>().Subscribe(AddKnownTypes);
            _events.GetEvent<SaveFeatureSettingsEvent>().Subscribe(AddSettings);
        }

        /// <summary>
        /// Names come in list order; loaded profiles follow the order in which Directory.GetFiles
        /// returned their files.
        /// </summary>
        public List<string> GetProfileNames()
        {
            List<string> names = new List<string>();
            foreach (ProfileFeatureList p in _profiles)
            {
                names.Add(p.ProfileName);
            }
            return names;
        }

        /// <summary>
        /// An existing name is ignored and its file is left untouched; a new profile is written at
        /// once, with no settings, as Name.json.
        /// </summary>
        public void AddNewProfile(string Name)
        {
            if (GetProfileByName(Name) != null) {
                return;
            }

            ProfileFeatureList p = new ProfileFeatureList(Name);
            _profiles.Add(p);
            SeltezaJsonSerializer.SerializeWithBinding(p, Path.Combine(_profilesDirectory, Name + ".json"), types);
        }

        /// <summary>
        /// An unknown name returns false and leaves the selection unchanged.
        /// </summary>
        public bool SelectProfileByName(string Name)
        {
            ProfileFeatureList p = GetProfileByName(Name);
            if (p != null) {
                SelectedProfileChanged(p);
                return true;
            }

            return false;
        }

        public void LoadSavedProfiles()
        {
            // Read once: a save that arrives first has read them already.
            if (_savedProfilesLoaded)
            {
                return;
            }
            _savedProfilesLoaded = true;

            GetSavedProfiles();

            // With no files found, a profile named from the resource string is created and
            // selected. Otherwise the stored selected name is restored, and if no loaded profile
            // has that name, SelectedProfile stays null.
            if (_profiles.Count == 0)
            {
                string profileName = ResourceDictionaryConverter.GetString("DefaultProfileName");
                AddNewProfile(profileName);
                SelectProfileByName(profileName);
            }            
            else
            {
                GetSelectedProfile();
            }
        }

        private void GetSelectedProfile()
        {
           string selectedProfileName = _userSettings.GetSelectedProfileName();

            ProfileFeatureList profile = GetProfileByName(selectedProfileName);
            if (profile != null)
            {
                SelectedProfileChanged(profile);
            }
        }

        /// <summary>
        /// Stores the name so the next start restores it, then publishes each stored setting as its
        /// own ApplyFeatureSettingsEvent.
        /// </summary>
        private void SelectedProfileChanged(ProfileFeatureList NewSelectedProfile)
        {
            SelectedProfile = NewSelectedProfile;
            _userSettings.SetSelectedProfileName(SelectedProfile.ProfileName);

            //Apply settings
            foreach (FeatureSettings setting in SelectedProfile.FeatureSettings)
            {
                _events.GetEvent<ApplyFeatureSettingsEvent>().Publish(setting);
            }
        }

        private void RemoveProfile(string Name)
        {
            int removeProfile = _profiles.FindIndex(f => f.ProfileName == Name);
            if (removeProfile != -1) {
                _profiles.RemoveAt(removeProfile);
                File.Delete(Path.Combine(_profilesDirectory, Name + ".json"));
                return;
            }
        }

        /// <summary>
        /// Exact, case-sensitive match on ProfileName; returns the first match or null.
        /// </summary>
        private ProfileFeatureList GetProfileByName(string Name)
        {
            int index = _profiles.FindIndex(f => f.ProfileName == Name);
            if (index != -1)
            {
                return _profiles[index];
            }
            return null;
        }

        /// <summary>
        /// Reads every file in the folder, whatever its extension. The duplicate check uses the
        /// file name, while the added profile keeps the name stored inside the file.
        /// </summary>
        private void GetSavedProfiles()
        {
            string[] files = Directory.GetFiles(_profilesDirectory);
            foreach(string fullPath in files) {
                string file = Path.GetFileNameWithoutExtension(fullPath);

                if (GetProfileByName(file) == null) {
                    ProfileFeatureList p = SeltezaJsonSerializer.DeserializeWithBinding<ProfileFeatureList>(fullPath, types, null);
                    _profiles.Add(p);
                }
            }
        }

        private void AddKnownTypes(Type t)
        {
            types.Add(t);
        }

        /// <summary>
        /// Loads saved profiles first, so a save that arrives before the module's own call still
        /// merges into the restored selection. With nothing selected, a profile named default is
        /// created and becomes the selection. The whole profile is then rewritten, and every
        /// setting it holds, not just the new one, is republished.
        /// </summary>
        private void AddSettings(FeatureSettings settings)
        {
            LoadSavedProfiles();

            if (SelectedProfile != null) { 
                SelectedProfile.AddFeatureSettings(settings);
            } else {
                SelectedProfile = new ProfileFeatureList("default");
                SelectedProfile.AddFeatureSettings(settings);
            }

            SeltezaJsonSerializer.SerializeWithBinding(SelectedProfile, Path.Combine(_profilesDirectory, SelectedProfile.ProfileName + ".json"), types);

            //Apply settings
            foreach (FeatureSettings setting in SelectedProfile.FeatureSettings)
            {
                _events.GetEvent<ApplyFeatureSettingsEvent>().Publish(setting);
            }
        }

    }
}
