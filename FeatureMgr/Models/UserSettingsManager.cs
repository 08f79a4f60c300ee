/*
 * Persists the feature list and the selected profile name as XML in the profile folder. The
 * constructor reads the file once into _userSettings. Getters return values from that copy, and
 * each setter changes one field and rewrites the whole file. Read and write errors are logged at
 * Info level and swallowed, so a failed read leaves empty settings and a failed write leaves only
 * the in-memory change.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Prism.Logging;
using Infrastructure.Models;
using FeatureMgr.Interfaces;

namespace FeatureMgr.Models
{
    public class UserSettingsManager : IUserSettingsManager
    {
        private const string SERIALIZED_SETTINGS_FILE = "NucSoftwareStudio.settings.xml";
        private UserSettings _userSettings;
        private readonly ILoggerFacade _logger;

        public UserSettingsManager(ILoggerFacade logger)
        {
            _logger = logger;
            _userSettings = DeserializeUserSettings(logger);
        }

        /// <summary>
        /// Returns null when nothing was saved, since a fresh UserSettings has no feature list.
        /// </summary>
        public List<Feature> GetUserFeatures()
        {
            if (_userSettings == null)
            {
               _userSettings = new UserSettings();
            }

            return _userSettings.Features;
        }

        public string GetSelectedProfileName()
        {
            if (_userSettings == null)
            {
                _userSettings = new UserSettings();
            }

            return _userSettings.CurrentProfile;
        }

        public void SetUserFeatures(List<Feature> features)
        {
            _userSettings.Features = features;
            SerializeUserSettings(_userSettings, _logger);
        }

        public void SetSelectedProfileName(string selectedProfile)
        {
            _userSettings.CurrentProfile = selectedProfile;
            SerializeUserSettings(_userSettings, _logger);
        }

        /// <summary>
        /// Falls back to an empty string when the folder lookup throws, so Path.Combine yields the
        /// bare file name, which resolves against the current directory.
        /// </summary>
        private static string GetPath(ILoggerFacade logger)
        {
            try
            {
                return ApplicationConstants.GetProfileFolderPath();
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public static void SerializeUserSettings(UserSettings settings, ILoggerFacade logger)
        {
            try
            {
                // FileMode.Create truncates any existing file, so the whole settings object is
                // written anew each time.
                using (FileStream fileStream = new FileStream(Path.Combine(GetPath(logger), SERIALIZED_SETTINGS_FILE), FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                    using (var streamReader = new StreamReader(fileStream))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(UserSettings));
                        serializer.Serialize(fileStream, settings);
                        fileStream.Close();
                    }
                }
            }
            catch (Exception)
            {
                logger.Log("Error serializing data.", Category.Info, Priority.None);
            }
        }

        /// <summary>
        /// A missing file, or a read that throws, gives a new UserSettings with both fields null.
        /// </summary>
        public static UserSettings DeserializeUserSettings(ILoggerFacade logger)
        {
            UserSettings settings = new UserSettings();
                      
            // Check if file even exists
            string settingsFilePath = Path.Combine(GetPath(logger), SERIALIZED_SETTINGS_FILE);
            if (!File.Exists(settingsFilePath))
            {
                return settings;
            }

            try
            {
                using (Stream stream = new FileStream(settingsFilePath, FileMode.Open, FileAccess.Read))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(UserSettings));
                    settings = (UserSettings)serializer.Deserialize(stream);
                    stream.Close();

                    return settings;
                }
            }
            catch (Exception)
            {
                logger.Log("Error deserializing data.", Category.Info, Priority.None);
                return settings;
            }
        }
    }
}
