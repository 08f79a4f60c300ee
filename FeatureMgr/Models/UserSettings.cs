/*
 * Feature list and current profile name written to the XML settings file; the parameterless
 * constructor leaves both null.
 */
using System.Collections.Generic;
using Infrastructure.Models;

namespace FeatureMgr.Models
{
    public class UserSettings
    {
        public List<Feature> Features { get; set; }
        public string CurrentProfile { get; set; }

        public UserSettings() { }

        public UserSettings(string profile)
        {
            CurrentProfile = profile;
        }
    }
}
