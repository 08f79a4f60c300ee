/*
 * Named profile holding one settings entry per feature type, marked with data contract attributes
 * for serialization; the parameterless constructor leaves ProfileName unset.
 */
using Infrastructure.Models;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace FeatureMgr.Models
{
    [DataContract]
    public class ProfileFeatureList
    {

        [DataMember]
        public string ProfileName { get; set; }
        [DataMember]
        public List<FeatureSettings> FeatureSettings = new List<FeatureSettings>();

        public ProfileFeatureList() { }

        public ProfileFeatureList(string profileName)
        {
            ProfileName = profileName;
        }

        /// <summary>
        /// An entry with the same Type is replaced in place, keeping its position; otherwise the
        /// setting is appended. Entries added through here therefore stay one per type.
        /// </summary>
        public void AddFeatureSettings(FeatureSettings settings)
        {
            int foundElement = FeatureSettings.FindIndex(f => f.Type == settings.Type);

            if (foundElement == -1)
            {
                FeatureSettings.Add(settings);
            }
            else
            {
                FeatureSettings[foundElement] = settings;
            }
        }

    }
}
